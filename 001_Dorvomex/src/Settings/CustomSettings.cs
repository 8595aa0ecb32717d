/*
 * Holds the plugin's adjustable options (Revit wall and door choices, wall sizes, door swing per
 * room function, baking toggles, and plan-search filters for room areas, room sides, bed and bath
 * counts and countries) and reports changes through PropertyChanged. Most setters raise the event
 * both before and after storing the value, and the area, dimension and fit setters first restore
 * the matching Old... value. BakeRooms and RoomBoundingWallsRevit keep each other consistent. The
 * wall and door index setters read SettingSupportRevit only while Revit is on, and one of them
 * writes the static Furniture.doorWidth. The reset and Set... methods write fields directly
 * without events, except SetCountry, which sets the shared CustomSettingsPresenter instance.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Dorvomex.Furnishing;
using Dorvomex.PlanLibrary.Meta;
using static Utils.Common;

namespace Dorvomex.Settings
{
    /// <summary>
    /// This class contains all the setting that make this plugin very flexible and future proof.
    /// </summary>
    public class CustomSettings : INotifyPropertyChanged
    {
        #region Fields – Definition

        /// <summary>
        /// Supplies the Revit wall and door name lists that the index setters read; the constructor
        /// creates one, and the property can replace it.
        /// </summary>
        private SettingSupportRevit _settingSupportRevit;

        /// <summary>
        /// Gates the Revit lookups in SelectedWallInteriorIndex, SelectedWallExteriorIndex and
        /// SelectedInteriorDoorIndex; it starts false, so until Revit is set those setters only
        /// store the index.
        /// </summary>
        private bool _revit;
        private bool _refurnishConnectingRoom = true;
        private bool _3DBake;

        /// <summary>
        /// Starts true together with _bakeRooms, so the rule that baking rooms needs room-bounding
        /// walls already holds before any setter runs.
        /// </summary>
        private bool _roomBoundingWallsRevit = true;

        private bool _overrideDoorDirectionsFit;

        /// <summary>
        /// Inward swing defaults: circulation, living, bed and bath rooms start true, while toilet
        /// and storage start false; InwardFacingDoor reads these through their properties.
        /// </summary>
        private bool _doorOpensInsideCirculation = true;
        private bool _doorOpensInsideLiving = true;
        private bool _doorOpensInsideBed = true;
        private bool _doorOpensInsideBath = true;
        private bool _doorOpensInsideToilet;
        private bool _doorOpensInsideStorage;

        private bool _bakeRooms = true;

        private bool _bakeFurniture = true;

        private bool _linkAssetInFutureProject = true;

        private bool _joinInteriorWallsToExterior = true;

        /// <summary>
        /// Combo box positions, all starting at 0; _selectedWallExteriorDIndex is the field behind
        /// SelectedWallExteriorIndex.
        /// </summary>
        int _selectedWallInteriorIndex, _selectedWallExteriorDIndex, _selectedInteriorDoorIndex, _selectedExteriorDoorIndex;

        /// <summary>
        /// Initial widths come from Drawing (100 interior, 200 exterior) and the height starts at
        /// 3000. These initializers skip the setters, so CapValue is not applied to them, though
        /// each value lies inside the 10 to 500 and 100 to 6000 bounds the setters pass.
        /// </summary>
        int _selectedWallWidthInterior = Drawing.defaultWallWidthInterior, _selectedWallWidthExterior = Drawing.defaultWallWidthExterior, _selectedWallHeight = 3000;

        /// <summary>
        /// All three start at 0 and are stored by their setters with no range check.
        /// </summary>
        int _closetStyle, _wcInBathRoom, _maximizeDoubleBeds;

        string _filePathCustomLibrary, _folderPathRevitLibrary;

        /// <summary>
        /// Minimum areas start at 0.0, the value that FilterOnDimensions reads as no filter and
        /// that ResetFilterDimensions restores.
        /// </summary>
        double _minimalAreaLivingRoom, _minimalAreaBedroom, _minimalAreaBathroom, _minimalAreaWC, _minimalAreaStorage;

        /// <summary>
        /// Minimum sides follow the same rule: 0.0 means unfiltered.
        /// </summary>
        double _minimalDimensionLivingRoom, _minimalDimensionBedroom, _minimalDimensionBathroom, _minimalDimensionWC, _minimalDimensionStorage;

        /// <summary>
        /// _minScalingTooSmall backs MinimalScalingFit and _maxScalingTooBig backs
        /// MaximalScalingFit; both start from the HP fit bounds, the same values the matching
        /// Old... properties start from.
        /// </summary>
        double _minScalingTooSmall = HP.minimalScalingFit, _maxScalingTooBig = HP.maximalScalingFit;

        /// <summary>
        /// Backs AmountPlansFit and starts from HP.AmountPlansFit.
        /// </summary>
        int _amountPlansTooSmall = HP.AmountPlansFit;

        private bool _filterOnPrivateLibrary;

        /// <summary>
        /// Bed-count filter flags, all false at first; AllowBeds returns them with studio first,
        /// and SetBeds and ResetFitFilters write them directly.
        /// </summary>
        private bool _selectedBedStudio, _selectedBedOne, _selectedBedTwo, _selectedBedThree;

        /// <summary>
        /// Bath-count flags, false at first; AllowBaths returns them in order from one to three.
        /// </summary>
        private bool _selectedBathOne, _selectedBathTwo, _selectedBathThree;

        /// <summary>
        /// Country flags, false at first; SetCountry sets the first three through the shared
        /// instance, and ResetFitFilters clears all four.
        /// </summary>
        private bool _selectedCountryNL, _selectedCountryDE, _selectedCountryUK, _selectedCountryOther;

        private bool _bakeRevitAssetAsGroup;

        #endregion

        #region Fields – Generate

        /// <summary>
        /// Starts at 1, not 0; only the SelectedCountryIndexGenerate property reads and writes it.
        /// </summary>
        int selectedCountryIndexGenerate = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the SettingSupportRevit holder so the index setters have an object to read once
        /// Revit is enabled.
        /// </summary>
        public CustomSettings()
        {
            SettingSupportRevit = new SettingSupportRevit();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Plain get and set with no event; assigning another object changes which wall and door
        /// lists the index setters read next.
        /// </summary>
        public SettingSupportRevit SettingSupportRevit
        {
            get { return _settingSupportRevit; }
            set { _settingSupportRevit = value; }
        }

        /// <summary>
        /// Generate Revit-families is enabled.
        /// </summary>
        public bool Revit
        {
            // Set this before the index properties, because they consult SettingSupportRevit only
            // while _revit is true. Unlike most setters here, it raises no PropertyChanged.
            get { return _revit; }
            set { _revit = value; }
        }

        public bool RefurnishConnectingRoom
        {
            get { return _refurnishConnectingRoom; }
            set
            {
                // The event is raised both before and after the field is stored, so a listener
                // gets two notifications for one assignment, and during the first the getter still
                // returns the old value; most setters below follow this order.
                OnPropertyChanged(nameof(RefurnishConnectingRoom));
                _refurnishConnectingRoom = value;
                OnPropertyChanged(nameof(RefurnishConnectingRoom));
            }
        }

        /// <summary>
        /// 3D-view is being baked.
        /// </summary>
        public bool Bake3D
        {
            get { return _3DBake; }
            set
            {
                OnPropertyChanged(nameof(Bake3D));
                _3DBake = value;
                OnPropertyChanged(nameof(Bake3D));
            }
        }

        /// <summary>
        /// When IFC-walls are created, Revit-walls with the right dimensions are created on the same location to bound the room.
        /// </summary>
        public bool RoomBoundingWallsRevit
        {
            get { return _roomBoundingWallsRevit; }
            set
            {
                OnPropertyChanged(nameof(RoomBoundingWallsRevit));
                _roomBoundingWallsRevit = value;
                // Turning bounding walls off also turns off BakeRooms through its property, so
                // both properties raise events; BakeRooms then sees its own value as false and
                // does not call back, which ends the chain.
                if (!_roomBoundingWallsRevit && _bakeRooms)
                    BakeRooms = false;
                OnPropertyChanged(nameof(RoomBoundingWallsRevit));
            }
        }

        public bool OverrideDoorDirectionsFit
        {
            get { return _overrideDoorDirectionsFit; }
            set
            {
                OnPropertyChanged(nameof(OverrideDoorDirectionsFit));
                _overrideDoorDirectionsFit = value;
                OnPropertyChanged(nameof(OverrideDoorDirectionsFit));
            }
        }

        /// <summary>
        /// Answers whether a door of the given room function opens into that room, reading the six
        /// configurable flags through their properties and returning fixed answers for the other
        /// functions.
        /// </summary>
        public bool InwardFacingDoor(string roomFunction)
        {
            // Names are matched exactly, so case matters: "bath" falls to the default and returns
            // true rather than DoorOpensInsideBath.
            switch (roomFunction)
            {
                case "Circulation":
                    return DoorOpensInsideCirculation;
                case "Living":
                    return DoorOpensInsideLiving;
                case "Bed":
                    return DoorOpensInsideBed;
                case "Bath":
                    return DoorOpensInsideBath;
                case "WC":
                    return DoorOpensInsideToilet;
                case "Storage":
                    return DoorOpensInsideStorage;
                case "Kitchen":
                    // Kitchen and walk-in closet doors always open inward and fuse box doors never
                    // do; none of these three has a setting.
                    return true;
                case "WalkInCloset":
                    return true;
                case "FuseBox":
                    return false;
                default:
                    // Any other function, including null, which a string switch sends here, opens
                    // inward; for example, "Shaft" returns true.
                    return true;
            }
        }

        /// <summary>
        /// Circulation doors open into their rooms.
        /// </summary>
        public bool DoorOpensInsideCirculation
        {
            get { return _doorOpensInsideCirculation; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideCirculation));
                _doorOpensInsideCirculation = value;
                OnPropertyChanged(nameof(DoorOpensInsideCirculation));
            }
        }

        /// <summary>
        /// Living room doors open into their rooms.
        /// </summary>
        public bool DoorOpensInsideLiving
        {
            get { return _doorOpensInsideLiving; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideLiving));
                _doorOpensInsideLiving = value;
                OnPropertyChanged(nameof(DoorOpensInsideLiving));
            }
        }

        /// <summary>
        /// Bedroom doors open into the rooms. When disabled, bedroom doors will open towards the corridor.
        /// </summary>
        public bool DoorOpensInsideBed
        {
            get { return _doorOpensInsideBed; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideBed));
                _doorOpensInsideBed = value;
                OnPropertyChanged(nameof(DoorOpensInsideBed));
            }
        }

        /// <summary>
        /// Bathroom doors open into their rooms. When disabled, bathroom doors will open towards the corridor.
        /// </summary>
        public bool DoorOpensInsideBath
        {
            get { return _doorOpensInsideBath; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideBath));
                _doorOpensInsideBath = value;
                OnPropertyChanged(nameof(DoorOpensInsideBath));
            }
        }

        /// <summary>
        /// Toilet doors open into their rooms. When disabled, toilet doors will open towards the corridor.
        /// </summary>
        public bool DoorOpensInsideToilet
        {
            get { return _doorOpensInsideToilet; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideToilet));
                _doorOpensInsideToilet = value;
                OnPropertyChanged(nameof(DoorOpensInsideToilet));
            }
        }

        /// <summary>
        /// Storage doors open into their rooms. When disabled, storage doors will open towards the corridor.
        /// </summary>
        public bool DoorOpensInsideStorage
        {
            get { return _doorOpensInsideStorage; }
            set
            {
                OnPropertyChanged(nameof(DoorOpensInsideStorage));
                _doorOpensInsideStorage = value;
                OnPropertyChanged(nameof(DoorOpensInsideStorage));
            }
        }

        /// <summary>
        /// When IFC-walls are created, room boundaries are going to be created.
        /// </summary>
        public bool BakeRooms
        {
            get { return _bakeRooms; }
            set
            {
                OnPropertyChanged(nameof(BakeRooms));
                _bakeRooms = value;
                // Baking rooms forces room-bounding walls on, and the call into
                // RoomBoundingWallsRevit does not come back here because its check only acts on
                // false. Example: setting BakeRooms to true while bounding walls are off leaves
                // both true and raises four events across the two properties.
                if (_bakeRooms && !RoomBoundingWallsRevit)
                    RoomBoundingWallsRevit = true;

                OnPropertyChanged(nameof(BakeRooms));
            }
        }

        /// <summary>
        /// When IFC-walls are created, furniture is going to be created as well.
        /// </summary>
        public bool BakeFurniture
        {
            get { return _bakeFurniture; }
            set
            {
                OnPropertyChanged(nameof(BakeFurniture));
                _bakeFurniture = value;
                OnPropertyChanged(nameof(BakeFurniture));
            }
        }

        public bool LinkAssetInFutureProject
        {
            get { return _linkAssetInFutureProject; }
            set
            {
                OnPropertyChanged(nameof(LinkAssetInFutureProject));
                _linkAssetInFutureProject = value;
                OnPropertyChanged(nameof(LinkAssetInFutureProject));
            }
        }

        public bool JoinInteriorWallsToExterior
        {
            get { return _joinInteriorWallsToExterior; }
            set
            {
                OnPropertyChanged(nameof(JoinInteriorWallsToExterior));
                _joinInteriorWallsToExterior = value;
                OnPropertyChanged(nameof(JoinInteriorWallsToExterior));
            }
        }

        /// <summary>
        /// Chosen index of Revit Interior Wall from the combo box.
        /// </summary>
        public int SelectedWallInteriorIndex
        {
            get
            {
                return _selectedWallInteriorIndex;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedWallInteriorIndex));
                _selectedWallInteriorIndex = value;
                // In the Revit branch the same index picks both the wall name from WallNames and
                // the width from RevitWallNames, so both lists are read at one position.
                if (_revit)
                {
                    SettingSupportRevit.RevitInteriorWallName = SettingSupportRevit.WallNames[value];
                    // The width goes straight into the field, so the CapValue check and the events
                    // of SelectedWallWidthInterior do not run for this change.
                    _selectedWallWidthInterior = SettingSupportRevit.RevitWallNames[value].Item2;
                }
                OnPropertyChanged(nameof(SelectedWallInteriorIndex));

            }
        }

        /// <summary>
        /// Chosen index of Revit Exterior Wall from the combo box.
        /// </summary>
        public int SelectedWallExteriorIndex
        {
            get
            {
                return _selectedWallExteriorDIndex;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedWallExteriorIndex));
                _selectedWallExteriorDIndex = value;
                if (_revit)
                    _selectedWallWidthExterior = SettingSupportRevit.RevitWallNames[value].Item2;
                OnPropertyChanged(nameof(SelectedWallExteriorIndex));
            }
        }

        /// <summary>
        /// Chosen index of Revit Interior Door from the combo box.
        /// </summary>
        public int SelectedInteriorDoorIndex
        {
            get
            {
                return _selectedInteriorDoorIndex;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedInteriorDoorIndex));
                _selectedInteriorDoorIndex = value;
                if (_revit)
                {
                    // Stores the door name and sets the static Furniture.doorWidth from the second
                    // item of the doorNames entry, so the width lives on Furniture for all code
                    // that reads it rather than on this instance.
                    SettingSupportRevit.RevitInteriorDoorName = SettingSupportRevit.DoorNames[value];
                    Furniture.doorWidth = SettingSupportRevit.doorNames[value].Item2;
                }
                OnPropertyChanged(nameof(SelectedInteriorDoorIndex));
            }
        }

        /// <summary>
        /// Chosen index of Revit Exterior Door from the combo box.
        /// </summary>
        public int SelectedExteriorDoorIndex
        {
            get
            {
                return _selectedExteriorDoorIndex;
            }
            set
            {
                // Only stores the index; no Revit lookup or door width change follows.
                OnPropertyChanged(nameof(SelectedExteriorDoorIndex));
                _selectedExteriorDoorIndex = value;
                OnPropertyChanged(nameof(SelectedExteriorDoorIndex));
            }
        }

        /// <summary>
        /// The selected wall interior width to be used. Standard chosen is 10 centimeters.
        /// </summary>
        public int SelectedWallWidthInterior
        {
            get
            {
                return _selectedWallWidthInterior;
            }
            set
            {
                // The bounds 10 and 500 go to CapValue, and only its result is compared and
                // stored.
                int cappedWidth = CapValue(value, 10, 500);
                // Events fire only when the capped value differs: if the field holds 100 and
                // CapValue returns 100, the setter does nothing.
                if (_selectedWallWidthInterior != cappedWidth)
                {
                    OnPropertyChanged(nameof(SelectedWallWidthInterior));
                    _selectedWallWidthInterior = cappedWidth;
                    OnPropertyChanged(nameof(SelectedWallWidthInterior));
                }
            }
        }

        /// <summary>
        /// Half of the interior wall chosen.
        /// </summary>
        public int HalfWallWidthInterior()
        {
            // Integer division truncates odd widths: 100 gives 50, and 105 gives 52.
            return SelectedWallWidthInterior / 2;
        }

        /// <summary>
        /// The selected wall exterior width to be used. Standard chosen is 20 centimeters.
        /// </summary>
        public int SelectedWallWidthExterior
        {
            get
            {
                return _selectedWallWidthExterior;
            }
            set
            {
                // Uses the same 10 and 500 bounds as the interior width, and the comparison below
                // skips events when the capped value is unchanged.
                int cappedWidth = CapValue(value, 10, 500);
                if (_selectedWallWidthExterior != cappedWidth)
                {
                    OnPropertyChanged(nameof(SelectedWallWidthExterior));
                    _selectedWallWidthExterior = cappedWidth;
                    OnPropertyChanged(nameof(SelectedWallWidthExterior));
                }
            }
        }
        /// <summary>
        /// Half of the exterior wall chosen.
        /// </summary>
        public int HalfWallWidthExterior()
        {
            // 200 gives 100; an odd width such as 215 gives 107.
            return SelectedWallWidthExterior / 2;
        }

        /// <summary>
        /// Chosen wall standard height. Standard chosen is 3 meters (3000 millimeters).
        /// </summary>
        /// <value>
        /// The selected standard ceiling height.
        /// </value>
        public int SelectedWallHeight
        {
            get
            {
                return _selectedWallHeight;
            }
            set
            {
                // Height uses bounds 100 and 6000; with the starting 3000, setting 3000 again
                // raises no event.
                int cappedHeight = CapValue(value, 100, 6000);
                if (_selectedWallHeight != cappedHeight)
                {
                    OnPropertyChanged(nameof(SelectedWallHeight));
                    _selectedWallHeight = cappedHeight;
                    OnPropertyChanged(nameof(SelectedWallHeight));
                }
            }
        }

        public int ClosetStyle
        {
            get
            {
                return _closetStyle;
            }
            set
            {
                OnPropertyChanged(nameof(ClosetStyle));
                _closetStyle = value;
                OnPropertyChanged(nameof(ClosetStyle));
            }
        }

        public int WcInBathRoom
        {
            get
            {
                return _wcInBathRoom;
            }
            set
            {
                OnPropertyChanged(nameof(WcInBathRoom));
                _wcInBathRoom = value;
                OnPropertyChanged(nameof(WcInBathRoom));
            }
        }

        public int MaximizeDoubleBeds
        {
            get
            {
                return _maximizeDoubleBeds;
            }

            set
            {
                OnPropertyChanged(nameof(MaximizeDoubleBeds));
                _maximizeDoubleBeds = value;
                OnPropertyChanged(nameof(MaximizeDoubleBeds));
            }
        }

        public string FilePathCustomLibrary
        {
            get { return _filePathCustomLibrary; }
            set
            {
                // Unlike the other setters, this raises a single event, after the path is stored;
                // the path itself is not checked.
                _filePathCustomLibrary = value;
                OnPropertyChanged(nameof(FilePathCustomLibrary));
            }
        }

        public string FolderPathRevitLibrary
        {
            get { return _folderPathRevitLibrary; }
            set
            {
                // Same single notification after storing as FilePathCustomLibrary.
                _folderPathRevitLibrary = value;
                OnPropertyChanged(nameof(FolderPathRevitLibrary));
            }
        }

        /// <summary>
        /// Holds the value that the MinimalAreaLivingRoom setter writes into the field before its
        /// first event; it is a plain auto-property with no event of its own.
        /// </summary>
        public double OldMinimalAreaLivingRoom { get; set; }

        /// <summary>
        /// Minimal area for living room.
        /// </summary>
        public double MinimalAreaLivingRoom
        {
            get { return _minimalAreaLivingRoom; }
            set
            {
                // Order matters to listeners: the field first takes OldMinimalAreaLivingRoom, the
                // first event reports that value, and then the new value is stored and reported.
                // Example: with Old at 0 and the current value 12, setting 15 lets listeners read
                // 0 and then 15, so 12 is not seen during the set.
                _minimalAreaLivingRoom = OldMinimalAreaLivingRoom;
                OnPropertyChanged(nameof(MinimalAreaLivingRoom));
                _minimalAreaLivingRoom = value;
                OnPropertyChanged(nameof(MinimalAreaLivingRoom));
            }
        }

        public double OldMinimalAreaBedroom { get; set; }

        /// <summary>
        /// Minimal area for bedrooms.
        /// </summary>
        public double MinimalAreaBedroom
        {
            get { return _minimalAreaBedroom; }
            set
            {
                // Same Old-then-new sequence as the living room area.
                _minimalAreaBedroom = OldMinimalAreaBedroom;
                OnPropertyChanged(nameof(MinimalAreaBedroom));
                _minimalAreaBedroom = value;
                OnPropertyChanged(nameof(MinimalAreaBedroom));
            }
        }

        public double OldMinimalAreaBathroom { get; set; }

        /// <summary>
        /// Minimal area for bathrooms.
        /// </summary>
        public double MinimalAreaBathroom
        {
            get { return _minimalAreaBathroom; }
            set
            {
                _minimalAreaBathroom = OldMinimalAreaBathroom;
                OnPropertyChanged(nameof(MinimalAreaBathroom));
                _minimalAreaBathroom = value;
                OnPropertyChanged(nameof(MinimalAreaBathroom));
            }
        }

        public double OldMinimalAreaWC { get; set; }

        /// <summary>
        /// Minimal area for toilets.
        /// </summary>
        public double MinimalAreaWC
        {
            get { return _minimalAreaWC; }
            set
            {
                // Same Old-then-new sequence; the first event shows OldMinimalAreaWC.
                _minimalAreaWC = OldMinimalAreaWC;
                OnPropertyChanged(nameof(MinimalAreaWC));
                _minimalAreaWC = value;
                OnPropertyChanged(nameof(MinimalAreaWC));
            }
        }

        public double OldMinimalAreaStorage { get; set; }

        /// <summary>
        /// Minimal area for storage rooms.
        /// </summary>
        public double MinimalAreaStorage
        {
            get { return _minimalAreaStorage; }
            set
            {
                _minimalAreaStorage = OldMinimalAreaStorage;
                OnPropertyChanged(nameof(MinimalAreaStorage));
                _minimalAreaStorage = value;
                OnPropertyChanged(nameof(MinimalAreaStorage));
            }
        }

        public double OldMinimalDimensionLivingRoom { get; set; }

        /// <summary>
        /// Minimal dimension (smallest side) for living room.
        /// </summary>
        public double MinimalDimensionLivingRoom
        {
            get { return _minimalDimensionLivingRoom; }
            set
            {
                // The dimension setters repeat the area pattern, restoring the matching Old...
                // value before the first event.
                _minimalDimensionLivingRoom = OldMinimalDimensionLivingRoom;
                OnPropertyChanged(nameof(MinimalDimensionLivingRoom));
                _minimalDimensionLivingRoom = value;
                OnPropertyChanged(nameof(MinimalDimensionLivingRoom));
            }
        }

        public double OldMinimalDimensionBedroom { get; set; }

        /// <summary>
        /// Minimal dimension (smallest side) for bedrooms.
        /// </summary>
        public double MinimalDimensionBedroom
        {
            get { return _minimalDimensionBedroom; }
            set
            {
                _minimalDimensionBedroom = OldMinimalDimensionBedroom;
                OnPropertyChanged(nameof(MinimalDimensionBedroom));
                _minimalDimensionBedroom = value;
                OnPropertyChanged(nameof(MinimalDimensionBedroom));
            }
        }

        public double OldMinimalDimensionBathroom { get; set; }

        /// <summary>
        /// Minimal dimension (smallest side) for bathrooms.
        /// </summary>
        public double MinimalDimensionBathroom
        {
            get { return _minimalDimensionBathroom; }
            set
            {
                _minimalDimensionBathroom = OldMinimalDimensionBathroom;
                OnPropertyChanged(nameof(MinimalDimensionBathroom));
                _minimalDimensionBathroom = value;
                OnPropertyChanged(nameof(MinimalDimensionBathroom));
            }
        }

        public double OldMinimalDimensionWC { get; set; }

        /// <summary>
        /// Minimal dimension (smallest side) for toilets.
        /// </summary>
        public double MinimalDimensionWC
        {
            get { return _minimalDimensionWC; }
            set
            {
                _minimalDimensionWC = OldMinimalDimensionWC;
                OnPropertyChanged(nameof(MinimalDimensionWC));
                _minimalDimensionWC = value;
                OnPropertyChanged(nameof(MinimalDimensionWC));
            }
        }

        public double OldMinimalDimensionStorage { get; set; }

        /// <summary>
        /// Minimal dimension (smallest side) for storage rooms.
        /// </summary>
        public double MinimalDimensionStorage
        {
            get { return _minimalDimensionStorage; }
            set
            {
                _minimalDimensionStorage = OldMinimalDimensionStorage;
                OnPropertyChanged(nameof(MinimalDimensionStorage));
                _minimalDimensionStorage = value;
                OnPropertyChanged(nameof(MinimalDimensionStorage));
            }
        }

        /// <summary>
        /// Starts at HP.minimalScalingFit, the same start as _minScalingTooSmall, so the first set
        /// reports the unchanged value before the new one.
        /// </summary>
        public double OldMinimalScalingFit { get; set; } = HP.minimalScalingFit;

        /// <summary>
        /// The minimum scaling of home after the fit.
        /// Standard value is 0.98.
        /// </summary>
        public double MinimalScalingFit
        {
            get { return _minScalingTooSmall; }
            set
            {
                // No relation to MaximalScalingFit is enforced here; any double is stored.
                _minScalingTooSmall = OldMinimalScalingFit;
                OnPropertyChanged(nameof(MinimalScalingFit));
                _minScalingTooSmall = value;
                OnPropertyChanged(nameof(MinimalScalingFit));
            }
        }

        public double OldMaximalScalingFit { get; set; } = HP.maximalScalingFit;

        /// <summary>
        /// The maximum scaling of home after the fit.
        /// Standard value is 1.05.
        /// </summary>
        public double MaximalScalingFit
        {
            get { return _maxScalingTooBig; }
            set
            {
                _maxScalingTooBig = OldMaximalScalingFit;
                OnPropertyChanged(nameof(MaximalScalingFit));
                _maxScalingTooBig = value;
                OnPropertyChanged(nameof(MaximalScalingFit));
            }
        }

        /// <summary>
        /// Starts at HP.AmountPlansFit, matching the start value of _amountPlansTooSmall.
        /// </summary>
        public int OldAmountPlansFit { get; set; } = HP.AmountPlansFit;

        /// <summary>
        /// The amount of plans that are fitted per category (i.e 1 bed plan, 2 bed plan 3 bath plan).
        /// </summary>
        public int AmountPlansFit
        {
            get { return _amountPlansTooSmall; }
            set
            {
                // No bounds are applied, so zero or negative counts are stored as given.
                _amountPlansTooSmall = OldAmountPlansFit;
                OnPropertyChanged(nameof(AmountPlansFit));
                _amountPlansTooSmall = value;
                OnPropertyChanged(nameof(AmountPlansFit));
            }
        }

        /// <summary>
        /// Indicator if the library search is filtered on the private library.
        /// </summary>
        /// <value>
        /// <c>true</c> if [apply filters]; otherwise, <c>false</c>.
        /// </value>
        public bool FilterOnPrivateLibrary
        {
            get { return _filterOnPrivateLibrary; }
            set
            {
                OnPropertyChanged(nameof(FilterOnPrivateLibrary));
                _filterOnPrivateLibrary = value;
                OnPropertyChanged(nameof(FilterOnPrivateLibrary));
            }
        }

        public bool SelectedBedStudio
        {
            get { return _selectedBedStudio; }
            set
            {
                OnPropertyChanged(nameof(SelectedBedStudio));
                _selectedBedStudio = value;
                OnPropertyChanged(nameof(SelectedBedStudio));
            }
        }

        public bool SelectedBedOne
        {
            get { return _selectedBedOne; }
            set
            {
                OnPropertyChanged(nameof(SelectedBedOne));
                _selectedBedOne = value;
                OnPropertyChanged(nameof(SelectedBedOne));
            }
        }

        public bool SelectedBedTwo
        {
            get { return _selectedBedTwo; }
            set
            {
                OnPropertyChanged(nameof(SelectedBedTwo));
                _selectedBedTwo = value;
                OnPropertyChanged(nameof(SelectedBedTwo));
            }
        }

        public bool SelectedBedThree
        {
            get { return _selectedBedThree; }
            set
            {
                OnPropertyChanged(nameof(SelectedBedThree));
                _selectedBedThree = value;
                OnPropertyChanged(nameof(SelectedBedThree));
            }
        }

        public bool SelectedBathOne
        {
            get { return _selectedBathOne; }
            set
            {
                OnPropertyChanged(nameof(SelectedBathOne));
                _selectedBathOne = value;
                OnPropertyChanged(nameof(SelectedBathOne));
            }
        }

        public bool SelectedBathTwo
        {
            get { return _selectedBathTwo; }
            set
            {
                OnPropertyChanged(nameof(SelectedBathTwo));
                _selectedBathTwo = value;
                OnPropertyChanged(nameof(SelectedBathTwo));
            }
        }

        public bool SelectedBathThree
        {
            get { return _selectedBathThree; }
            set
            {
                OnPropertyChanged(nameof(SelectedBathThree));
                _selectedBathThree = value;
                OnPropertyChanged(nameof(SelectedBathThree));
            }
        }

        public bool SelectedCountryNL
        {
            get { return _selectedCountryNL; }
            set
            {
                OnPropertyChanged(nameof(SelectedCountryNL));
                _selectedCountryNL = value;
                OnPropertyChanged(nameof(SelectedCountryNL));
            }
        }

        public bool SelectedCountryDE
        {
            get { return _selectedCountryDE; }
            set
            {
                OnPropertyChanged(nameof(SelectedCountryDE));
                _selectedCountryDE = value;
                OnPropertyChanged(nameof(SelectedCountryDE));
            }
        }

        public bool SelectedCountryUK
        {
            get { return _selectedCountryUK; }
            set
            {
                OnPropertyChanged(nameof(SelectedCountryUK));
                _selectedCountryUK = value;
                OnPropertyChanged(nameof(SelectedCountryUK));
            }
        }

        public bool SelectedCountryOther
        {
            get { return _selectedCountryOther; }
            set
            {
                OnPropertyChanged(nameof(SelectedCountryOther));
                _selectedCountryOther = value;
                OnPropertyChanged(nameof(SelectedCountryOther));
            }
        }

        public bool BakeRevitAssetAsGroup
        {
            get { return _bakeRevitAssetAsGroup; }
            set
            {
                OnPropertyChanged(nameof(BakeRevitAssetAsGroup));
                _bakeRevitAssetAsGroup = value;
                OnPropertyChanged(nameof(BakeRevitAssetAsGroup));
            }
        }


        #endregion

        #region Methodes - Methodes

        /// <summary>
        /// This method resets all fit filters.
        /// </summary>
        public void ResetFitFilters()
        {
            ResetFilterDimensions();
            // The chained assignments clear the flags through their fields, so none of these
            // properties raise PropertyChanged during a reset.
            _selectedBedStudio = _selectedBedOne = _selectedBedTwo = _selectedBedThree = false;
            _selectedBathOne = _selectedBathTwo = _selectedBathThree = false;
            _selectedCountryNL = _selectedCountryDE = _selectedCountryUK = _selectedCountryOther = false;
            // Scaling bounds, AmountPlansFit and the Old... values are left as they are.
            _filterOnPrivateLibrary = false;
        }

        /// <summary>
        /// Zeroes all ten area and side minimums through their fields, raising no events and
        /// leaving the Old... values unchanged.
        /// </summary>
        private void ResetFilterDimensions()
        {
            _minimalAreaLivingRoom = 0.0;
            _minimalAreaBedroom = 0.0;
            _minimalAreaBathroom = 0.0;
            _minimalAreaWC = 0.0;
            _minimalAreaStorage = 0.0;
            _minimalDimensionLivingRoom = 0.0;
            _minimalDimensionBedroom = 0.0;
            _minimalDimensionBathroom = 0.0;
            _minimalDimensionWC = 0.0;
            _minimalDimensionStorage = 0.0;
        }

        /// <summary>
        /// This method resets the dimension filters.
        /// </summary>
        public void ResetGenerateFilters()
        {
            // Unlike ResetFitFilters, this leaves the bed, bath, country and private-library flags
            // set.
            ResetFilterDimensions();
        }

        /// <summary>
        /// Get indicator if home should be filtered on dimensions.
        /// </summary>
        public bool FilterOnDimensions()
        {
            // Becomes true as soon as any one of the ten minimums fails AlmostEqualsZero, so a
            // single nonzero value, such as only a bedroom area, is enough.
            return (!AlmostEqualsZero(MinimalAreaLivingRoom) ||
                    !AlmostEqualsZero(MinimalAreaBedroom) ||
                    !AlmostEqualsZero(MinimalAreaBathroom) ||
                    !AlmostEqualsZero(MinimalAreaWC) ||
                    !AlmostEqualsZero(MinimalAreaStorage) ||
                    !AlmostEqualsZero(MinimalDimensionLivingRoom) ||
                    !AlmostEqualsZero(MinimalDimensionBedroom) ||
                    !AlmostEqualsZero(MinimalDimensionBathroom) ||
                    !AlmostEqualsZero(MinimalDimensionWC) ||
                    !AlmostEqualsZero(MinimalDimensionStorage));
        }

        public bool[] AllowBaths()
        {
            // The index is the bath count minus one: [0] is one bath and [2] is three baths. Each
            // call builds a new array, so writing to it changes no setting.
            return new[] { SelectedBathOne, SelectedBathTwo, SelectedBathThree };
        }

        public bool[] AllowBeds()
        {
            // The index equals the bed count, with studio at 0, so AllowBeds()[2] is the two-bed
            // flag.
            return new[] { SelectedBedStudio, SelectedBedOne, SelectedBedTwo, SelectedBedThree };
        }

        public void SetBeds(int beds)
        {
            // Only adds a flag: earlier flags stay true, counts outside 0 to 3 are ignored, and no
            // event is raised. Calling SetBeds(2) and then SetBeds(3) leaves both the two-bed and
            // three-bed flags true.
            if (beds == 0)
                _selectedBedStudio = true;
            else if (beds == 1)
                _selectedBedOne = true;
            else if (beds == 2)
                _selectedBedTwo = true;
            else if (beds == 3)
                _selectedBedThree = true;
        }

        public void SetBaths(int baths)
        {
            // Same adding rule for baths 1 to 3, so 0 or 4 changes nothing; the three checks are
            // separate ifs, but only one can match a given value.
            if (baths == 1)
                _selectedBathOne = true;
            if (baths == 2)
                _selectedBathTwo = true;
            if (baths == 3)
                _selectedBathThree = true;
        }

        public void SetCountry(Country country)
        {
            // Writes through CustomSettingsPresenter.CustomSettings rather than this instance, so
            // calling it on another instance leaves that instance unchanged; the property setters
            // there raise events. Countries other than NL, DE and UK set nothing, including
            // SelectedCountryOther.
            if (country == Country.NL)
                CustomSettingsPresenter.CustomSettings.SelectedCountryNL = true;
            else if (country == Country.DE)
                CustomSettingsPresenter.CustomSettings.SelectedCountryDE = true;
            else if (country == Country.UK)
                CustomSettingsPresenter.CustomSettings.SelectedCountryUK = true;
        }

        #endregion

        #region Properties - Generate

        public int SelectedCountryIndexGenerate
        {
            get
            {
                return selectedCountryIndexGenerate;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedCountryIndexGenerate));
                selectedCountryIndexGenerate = value;
                OnPropertyChanged(nameof(SelectedCountryIndexGenerate));
            }
        }

        /// <summary>
        /// Plain auto-properties with no change event.
        /// </summary>
        public string EmailAddress { get; set; }

        public int LicenseType { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would supply the caller's name, but every call in this class passes
        /// nameof explicitly, so the reported name is the property's either way.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising the event with no subscribers do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
