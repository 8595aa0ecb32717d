using System;
using ClipperLib;
using System.Collections.Generic;
using System.Linq;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Geometry;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.FurniturePlacing;
using Dorvomex.FurniturePlacing.FurnitureLivingPlacing;
using Dorvomex.Library;
using Dorvomex.PlanLibrary;
using Dorvomex.RevitAsset.Asset;
using Dorvomex.Settings;
using Dorvomex.DrawingPlan;

namespace Dorvomex.Entities
{
    
    /// <summary>
    /// Floorplan defined by its plan geometry. Objects of this class require a rectangular and closed boundary, and at least one of its walls must be aligned with the main axis.
    /// </summary>
    /// This class stores all geometric relevant for furnishing.
    /// There are two different ways to create a new Plan: 
    ///     - The first one using the constructor with its geometry in order to design an editable Plan.
    ///     - The second one using the constructor with an AssetPlan in order to come from the Revit project, this is to create a non editable Plan. 
    ///     
    public partial class Plan : PlanBase
    {
        #region Private fields

        /// <summary>
        /// Rectangles defining the boundaries of the backside walls of the housing.
        /// </summary>
        private PFPolyline[] backWall;
        /// <summary>
        /// Spaces of the housing.
        /// </summary>
        private Room[] rooms = null;
        /// <summary>
        /// Index of the room corresponding with the entrance.
        /// </summary>
        private int entranceRoomIndex = 0;
        /// <summary>
        /// Wall segments inside the housing.
        /// </summary>
        private List<PFLine> nonRoomWall;
        /// <summary>
        /// Wall segments of the housing.
        /// </summary>
        private List<PFLine> interiorWall;
        /// <summary>
        /// Line segments dividing areas on the housing, without any building connotations. Used in Open Floorplans.
        /// </summary>
        private List<PFLine> virtualDividers;
        #endregion Private fields

        #region Properties
        /// <inheritdoc/>
        public PFPolyline[] BackWall { get => backWall; set => backWall = value; }
        /// <inheritdoc/>
        public Room[] Rooms { get => rooms; set => rooms = value; }
        /// <inheritdoc/>
        public int EntranceRoomIndex { get => entranceRoomIndex; set => entranceRoomIndex = value; }
        /// <inheritdoc/>
        public List<PFLine> NonRoomWall { get => nonRoomWall; set => nonRoomWall = value; }
        /// <inheritdoc/>
        public List<PFLine> InteriorWall { get => interiorWall; set => interiorWall = value; }
        /// <inheritdoc/>
        public List<PFLine> VirtualDividers { get => virtualDividers; set => virtualDividers = value; }
        /// <summary>
        /// Information related to the Drawing of the plan. To create a drawing, first build an editable Plan and then call the <see cref="MakeDrawing"/> method.
        /// </summary>
        public Dorvomex.DrawingPlan.Drawing Drawing { get; set; }
        /// <summary>
        /// Additional information such as the time elapsed to design or the status of the plan.
        /// </summary>
        public PlanMeta Meta { get; }

        private bool loadingFromLibrary;
        internal bool LoadingFromLibrary { get => loadingFromLibrary; set => loadingFromLibrary = value; }

        /// <summary>
        /// Representation of the plan as a rasterized image.
        /// </summary>
        private PlanRaster raster = null;
        /// <inheritdoc/>
        public PlanRaster Raster { get { if (raster == null) raster = new PlanRaster(this); return raster; } set => raster = value; }


        /// <summary>
        /// Extra info coming from the Revit project.
        /// </summary>
        private AssetPlan assetPlan = null;
        /// <inheritdoc/>
        public AssetPlan AssetPlan { get => assetPlan; set => assetPlan = value; }
        #endregion Properties

        #region Public methods
        /// <inheritdoc/>
        public void Rotate(IntPoint anchor, double angle)
        {
            // A plan built from an AssetPlan is rotated only through the asset. Its own geometry
            // fields are not touched in that case.
            if (AssetPlan != null)
            {
                AssetPlan.Transform(anchor.ToPoint2D(), angle);
            }
            else
            {
                Boundary.Rotate(anchor, angle);

                for (int i = 0; i < Facades.Length; i++)
                {
                    Facades[i].Rotate(anchor, angle);
                }

                Entrance.Rotate(anchor, angle);

                for (int i = 0; i < BackWall.Length; i++)
                {
                    BackWall[i].Rotate(anchor, angle);
                }

                for (int i = 0; i < Rooms.Length; i++)
                {
                    Rooms[i].Rotate(anchor, angle);
                }

                for (int i = 0; i < NonRoomWall.Count; i++)
                {
                    NonRoomWall[i].Rotate(anchor, angle);
                }

                for (int i = 0; i < InteriorWall.Count; i++)
                {
                    InteriorWall[i].Rotate(anchor, angle);
                }

                for (int i = 0; i < VirtualDividers.Count; i++)
                {
                    VirtualDividers[i].Rotate(anchor, angle);
                }

                // Drawing exists only after MakeDrawing, so it is rotated only when present.
                Drawing?.Rotate(anchor, angle);
            }
        }

        /// <inheritdoc/>
        public void Translate(IntPoint vector)
        {
            // A plan built from an AssetPlan is moved only through the asset, as in Rotate.
            if (AssetPlan != null)
            {
                AssetPlan.Translate(vector.ToPoint2D());
                return;
            }

            Boundary.Translate(vector);

            for (int i = 0; i < Facades.Length; i++)
            {
                Facades[i].Translate(vector);
            }

            Entrance.Point.Translate(vector);

            for (int i = 0; i < BackWall.Length; i++)
            {
                BackWall[i].Translate(vector);
            }

            for (int i = 0; i < Rooms.Length; i++)
            {
                Rooms[i].Translate(vector);
            }

            for (int i = 0; i < NonRoomWall.Count; i++)
            {
                NonRoomWall[i].Translate(vector);
            }

            for (int i = 0; i < InteriorWall.Count; i++)
            {
                InteriorWall[i].Translate(vector);
            }

            for (int i = 0; i < VirtualDividers.Count; i++)
            {
                VirtualDividers[i].Translate(vector);
            }

            // Drawing is null until MakeDrawing has been called.
            Drawing?.Translate(vector);
        }

        #endregion Public methods

        #region Constructors
        /// <summary>
        /// Constructor of a Plan using its geometry. This is used to create an editable plan.
        /// </summary>
        /// <param name="boundary">Façades polygonal line.</param>
        /// <param name="entrance">Boundary including the main entrance door in the housing, which is in contact or inside the housing. </param>
        /// <param name="facades">Rectangles defining the boundaries of the facade walls of the housing. These rectangles don't have a specific orientation.</param>
        /// <param name="nonRoomWall">Wall segments inside the housing.</param>
        /// <param name="interiorWall">Wall segments of the housing.</param>
        /// <param name="virtualDividers">Line segments dividing areas on the housing, without any building connotations. Used in Open Floorplans.</param>
        /// <param name="roomBoundaries">Boundaries of spaces or rooms in the housing.</param>
        /// <param name="fromLibrary">Whether the plan comes from the library.</param>
        public Plan(PFPolygon boundary, FurniturePoint entrance, PFPolyline[] facades, List<PFLine> nonRoomWall, List<PFLine> interiorWall, List<PFLine> virtualDividers, List<PFPolygon> roomBoundaries, bool fromLibrary)
        {
            Boundary = boundary;
            Facades = facades;
            // Back walls are the parts of the boundary not covered by the facades, so Boundary and
            // Facades must be assigned before this line.
            BackWall = boundary.AxisAlignedDifferenceLineLevel(Facades).ToArray();
            Entrance = entrance;
            NonRoomWall = nonRoomWall;
            InteriorWall = interiorWall;
            VirtualDividers = virtualDividers;
            // Rooms are built from Facades, BackWall and NonRoomWall, so those three must be
            // assigned before this call. Otherwise each Room receives nulls.
            LoadRooms(roomBoundaries);
            // Entrance must be set before this call because the lookup measures distances to
            // Entrance.Point.
            EntranceRoomIndex = GetEntranceRoomIndex(roomBoundaries);

            Meta = new PlanMeta(fromLibrary);
        }


        /// <summary>
        /// Constructor of a Plan using its asset project plan. This is used to create a non editable plan coming from the Revit project.
        /// </summary>
        public Plan(AssetPlan assetPlan)
        {
            AssetPlan = assetPlan;
        }

        /// <summary>
        /// Builds the drawing of the plan.
        /// </summary>
        public void MakeDrawing()
        {
            Drawing = new Dorvomex.DrawingPlan.Drawing(this);
        }
        #endregion Constructors

        #region Private methods 
        /// <summary>
        /// Finds the index of the existing room that contains the main enterence inside its boundary or a longer segment of the boundary.
        /// </summary>
        /// <param name="roomBoundaries">Boundaries of spaces or rooms in the housing.</param>
        /// <returns>Returns the index of the existing room that contains the main enterence inside its boundary or a longer segment of the boundary.</returns>
        /// If no room is found containig the main enterence inside its boundary or a longer segment of the boundary, then the first room in possible rooms (in roomBoundaries) would be selected as EntranceRoom.
        /// <returns>Returns 0 for a default room.</returns>
        private int GetEntranceRoomIndex(List<PFPolygon> roomBoundaries)
        {
            for (int i = 0; i < roomBoundaries.Count; i++)
            {
                // The first room whose boundary lies within 0.1 units of the main entrance wins.
                // Later rooms that are also close are ignored.
                if (roomBoundaries[i].Distance(Entrance.Point.ToIntPoint()) < 0.1)
                {
                    return i;
                }
            }
            // Falls back to room 0 when no room is close enough. This also happens when the list
            // is empty, so the index does not prove that a room exists.
            return 0;
        }

        /// <summary>
        /// Defines rooms in the Plan based on the given boundaries.
        /// </summary>
        /// <param name="roomBoundaries">Boundaries of spaces or rooms in the housing.</param>
        private void LoadRooms(List<PFPolygon> roomBoundaries)
        {
            Rooms = new Room[roomBoundaries.Count];

            for (int i = 0; i < roomBoundaries.Count; i++)
            {
                PFPolygon currentBoundary = roomBoundaries[i];
                Rooms[i] = new Room(currentBoundary, Facades, BackWall, NonRoomWall);
            }
        }

        /// <summary>
        /// Replaces the RoomFunction property of a room in order to generate its armchair layouts and its doors if necessary.
        /// </summary>
        /// <param name="roomIndex"></param>
        /// <param name="newFunction"></param>
        /// <returns>Returns true if door placing succeeded, false if failed.</returns>
        public bool ReplaceRoomFunction(int roomIndex, string newFunction)
        {
            // The previous room object is kept so it can be restored if no door can be placed for
            // the new function.
            var oldRoom = Rooms[roomIndex];
            if (newFunction == "Living")
                Rooms[roomIndex] = new LivingRoom(Rooms[roomIndex]);
            else
            {
                Rooms[roomIndex] = new Room(Rooms[roomIndex]);
                Rooms[roomIndex].RoomFunction = newFunction;
            }

            // Doors are computed before furniture because the furniture layouts depend on where
            // the doors are.
            if (!DoorPlacing.DoorPlacer.Compute(this, roomIndex))
            {
                // On failure the room reverts to its old object and old function, and no
                // furnishing is run.
                Rooms[roomIndex] = oldRoom;
                return false;
            }

            if (newFunction == "Living")
                Rooms[roomIndex].FurnitureDesigner.FurnitureOptions = PlaceFurnitureLiving.Compute(this, roomIndex);
            else
                UpdateFurniture(roomIndex, newFunction);

            // A door change in one room can alter which door option is best for the rooms it
            // connects to. For that reason every room is refreshed, not only the one that changed.
            for (int k = 0; k < Rooms.Length; k++)
                Rooms[k].UpdateBestDoorOptionIndex();

            return true;
        }

        /// <summary>
        /// Returns the boundary to be used in a DoorDesigner to guide this plan's doors.
        /// </summary>
        /// <param name="roomIndexToReplaceDoors"></param>
        /// <param name="indexConnectingRoom"></param>
        /// <returns></returns>
        public PFPolygon GetBoundaryForDoorGuiding(int roomIndexToReplaceDoors, int indexConnectingRoom)
        {
            Room room = Rooms[roomIndexToReplaceDoors];
            // The main entrance room and rooms whose function faces doors inward guide their door
            // with their own boundary. All other rooms use the boundary of the room they connect
            // to.
            if (roomIndexToReplaceDoors == EntranceRoomIndex)
                return room.Boundary;
            else if (CustomSettingsPresenter.CustomSettings.InwardFacingDoor(room.RoomFunction))
                return room.Boundary;
            else return Rooms[indexConnectingRoom].Boundary;
        }

        /// <summary>
        /// Similar to labeling stage. Asigns functions to the rooms of the plan.
        /// </summary>
        /// <param name="functions"></param>
        internal void UpdateRoomFunctions(string[] functions, PFPolyline[] previousRouting, bool reRouting)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                // The functions array must have at least as many entries as Rooms, matched by
                // index.
                string function = functions[i];
                if (function == "Living")
                {
                    // The LivingRepresentation is built from this plan and index i while Rooms[i]
                    // still holds the previous room object. The new LivingRoom is stored only
                    // afterwards.
                    LivingRoom newLivingRoom = new LivingRoom(Rooms[i]);
                    if (reRouting)
                        newLivingRoom.LivingRepresentation = new LivingRepresentation(this, i, previousRouting);
                    else
                        newLivingRoom.LivingRepresentation = new LivingRepresentation(this, i);
                    Rooms[i] = newLivingRoom;
                }
                else
                {
                    // Non-living rooms are rebuilt as plain Room copies. This also turns a former
                    // LivingRoom back into a Room.
                    Rooms[i] = new Room(Rooms[i]);
                    Rooms[i].RoomFunction = function;

                }

            }
        }

        /// <summary>
        /// Computes the LivingRoom's LivingRepresentation using the given LibraryFloorplan. For calling this method, the "Living" room function should have been properly assigned.
        /// </summary>
        /// <param name="libraryFloorplan">The LibraryFloorplan from which this plan's living rooms should be loaded.</param>
        internal void CopyLivingFromLibraryFloorplan(LibraryFloorplan libraryFloorplan)
        {
            for (int i = 0; i < Rooms.Length; i++)
                if (Rooms[i].RoomFunction == "Living") (Rooms[i] as LivingRoom).LivingRepresentation = new LivingRepresentation(this, i, libraryFloorplan.VirtualEntrances);
        }

        /// <summary>
        /// For each room of this plan, assesses the doordesigner's preferred entrance and checks the inwardness equivalent to inwardness setting. Will drag the doordesigner when mismatch.
        /// </summary>
        public void UpdateDoorDirections(bool furnish)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                // The main entrance room and rooms without a door are skipped.
                if (i == EntranceRoomIndex || Rooms[i].Entrance == null) continue;
                // When furnish is true, every door is rebuilt. Otherwise a door is rebuilt only
                // when its swing direction disagrees with the inward setting for the room's
                // function.
                if (furnish || Rooms[i].Entrance.Inwards != CustomSettingsPresenter.CustomSettings.InwardFacingDoor(Rooms[i].RoomFunction))
                {
                    // The door keeps its point and type. Only the guiding boundary and the inward
                    // flag are recomputed, from the preferred door option.
                    Rooms[i].Entrance = new DoorPoint(Rooms[i].Entrance.Point, GetBoundaryForDoorGuiding(i, Rooms[i].DoorDesigner.PreferredDoorOption().IndexConnectingRoom),
                                        CustomSettingsPresenter.CustomSettings.InwardFacingDoor(Rooms[i].RoomFunction), Rooms[i].Entrance.DoorType);
                }
            }
        }

        /// <summary>
        /// Runs furnishing of the bedrooms of the plan.
        /// </summary>
        public void UpdateBedroomFurnishing(bool furnish)
        {
            // Bedrooms are furnished from the highest index down.
            for (int i = Rooms.Length - 1; i >= 0; i--)
            {
                if (Rooms[i].RoomFunction == "Bed")
                {
                    // The preferred option is reset to 0 so the index stays valid for the new
                    // options list, which may be shorter.
                    Rooms[i].FurnitureDesigner.PreferredFurnitureOption = 0;
                    Rooms[i].FurnitureDesigner.FurnitureOptions = PlaceFurnitureBed.Compute(this, i);
                }
            }
        }

        /// <summary>
        /// Runs furnishing of the bathrooms of the plan.
        /// </summary>
        public void UpdateBathrooms(bool furnish)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                if (Rooms[i].RoomFunction == "Bath")
                {
                    // The preferred option is reset to 0 so the index stays valid for the new
                    // options list.
                    Rooms[i].FurnitureDesigner.PreferredFurnitureOption = 0;
                    Rooms[i].FurnitureDesigner.FurnitureOptions = PlaceFurnitureBath.Compute(this, i);
                }
            }
        }

        /// <summary>
        /// Refurnishes a specific room of the plan.
        /// </summary>
        /// <param name="roomIndex">Reference to the index of the room to refurnish.</param>
        public void ReFurnishRoom(int roomIndex)
        {
            string roomFunction = Rooms[roomIndex].RoomFunction;
            UpdateFurniture(roomIndex, roomFunction);
            // The reset happens after refurnishing, so the first option of the new list becomes
            // the preferred one.
            Rooms[roomIndex].FurnitureDesigner.PreferredFurnitureOption = 0;
        }

        /// <summary>
        /// Places the correct furniture layout based on the associated furnishing function of a given room.
        /// </summary>
        /// <param name="indexRoom">Index of the room on the labels array</param>
        /// <param name="roomFunction">Furnishing function of the room. Function can be "Circulation", "Living", "Bed", "Bath", "WC", "Storage"</param>
        private void UpdateFurniture(int indexRoom, string roomFunction)
        {
            // Circulation rooms get an empty layout list. "Storage" and any unlisted function
            // leave the current options unchanged.
            if (roomFunction == "Circulation")
                Rooms[indexRoom].FurnitureDesigner.FurnitureOptions = new List<FurnitureSet>();
            else if (roomFunction == "Living")
                Rooms[indexRoom].FurnitureDesigner.FurnitureOptions = PlaceFurnitureLiving.Compute(this, indexRoom);
            else if (roomFunction == "Bed")
                Rooms[indexRoom].FurnitureDesigner.FurnitureOptions = PlaceFurnitureBed.Compute(this, indexRoom);
            else if (roomFunction == "Bath")
                Rooms[indexRoom].FurnitureDesigner.FurnitureOptions = PlaceFurnitureBath.Compute(this, indexRoom);
            else if (roomFunction == "WC")
                Rooms[indexRoom].FurnitureDesigner.FurnitureOptions = PlaceFurnitureWC.Compute(Rooms[indexRoom]);
        }
        #endregion Private methods 

        #region Public methods
        /// <summary>
        /// Positions of the doors on the given room, as an IEnumerable collection.
        /// </summary>
        /// <param name="roomIndex">Index of the room.</param>
        internal IEnumerable<IntPoint> EnumerateAllRoomVertices(int roomIndex)
        {
            // DoorsOnRoom can yield a null entrance for rooms without a door, so nulls are skipped
            // here.
            foreach (DoorPoint doorPoint in DoorsOnRoom(roomIndex))
                if (doorPoint != null)
                    yield return doorPoint.Point.ToIntPoint();
        }

        /// <summary>
        /// Doors on the plan that are eligible for computing the rooms split, which are opened doors only.
        /// </summary>
        /// <param name="roomIndex"></param>
        /// <returns></returns>
        public IEnumerable<DoorPoint> DoorsOnRoom(int roomIndex)
        {
            // The room's own entrance comes first and may be null.
            yield return Rooms[roomIndex].Entrance;

            for (int i = 0; i < Rooms.Length; i++)
            {
                // Only rooms whose preferred door connects into roomIndex count. The main entrance
                // room and rooms with no door options are excluded.
                if (i == roomIndex || i == EntranceRoomIndex || Rooms[i].DoorDesigner.DoorOptions.Count == 0 || Rooms[i].DoorDesigner.PreferredDoorOption().IndexConnectingRoom != roomIndex) continue;
                yield return Rooms[i].Entrance;
                // At most one door from another room is yielded, namely the first match in index
                // order.
                break;
            }
        }

        /// <summary>
        /// The largest bedroom is the one that should extend. Which is the sole difference in the larger and the smaller setting.
        /// </summary>
        public bool LargestBedroom(int indexRoom)
        {
            // The bedroom with the highest index is treated as the largest one.
            for (int i = Rooms.Length - 1; i >= 0; i--)
            {
                if (Rooms[i].RoomFunction == "Bed")
                    return i == indexRoom;
            }
            // When there are no bedrooms, any room counts as the largest.
            return true;
        }


        /// <summary>
        /// Collection of boundaries from all the rooms in Plan.
        /// </summary>
        public IEnumerable<PFPolygon> GetRoomPolygons()
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                yield return Rooms[i].Boundary;
            }
        }

        /// <summary>
        /// Collection of boundaries from all the rooms in Plan of the given room function.
        /// </summary>
        /// <param name="function">A furnishing function for the rooms. Eg: “Living”, “Bed”, “Bath”, etc.</param>
        public IEnumerable<PFPolygon> GetRoomPolygonsByFunction(string function)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                if (Rooms[i].RoomFunction == function)
                    yield return Rooms[i].Boundary;
            }
        }

        /// <summary>
        /// Collection of vertices and width of doors of opened entrance doors of all the rooms in Plan.
        /// </summary>
        internal IEnumerable<Tuple<IntPoint, int>> EnumerateAllDoorConnectionVertices()
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                if (i == EntranceRoomIndex || Rooms[i].Entrance == null) continue;
                // DoorType is used as an index into the door width table, so it must be within
                // that table's range.
                yield return Tuple.Create(Rooms[i].Entrance.Point.ToIntPoint(), Settings.Furniture.doorWidths[Rooms[i].Entrance.DoorType]);
            }
        }

        /// <summary>
        /// All interior walls of the plan, including those between rooms.
        /// </summary>
        /// <returns>A list containing all the wall segments of the plan.</returns>
        public List<PFLine> GetAllInteriorWalls()
        {
            // A new list is returned each time, holding interior walls followed by non-room walls.
            // The line objects themselves are shared with the plan.
            List<PFLine> wallSegments = new();
            wallSegments.AddRange(this.interiorWall);
            wallSegments.AddRange(this.nonRoomWall);
            return wallSegments;
        }

        /// <summary>
        /// Points on the room bondaries where there is a door or an access area (not counting the main enterence).
        /// </summary>
        /// <param name="indexRoom"></param>
        /// <returns></returns>
        public IEnumerable<DoorPoint> FindEntrancePointsOnRoom(int indexRoom)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                // The main plan entrance is never reported here, even for the entrance room.
                if (i == EntranceRoomIndex || Rooms[i].Entrance == null) continue;
                // A door counts for this room when its point touches the room boundary, so a door
                // between two rooms is reported for both.
                if (Rooms[indexRoom].Boundary.Touches(Rooms[i].Entrance.Point.ToIntPoint()))
                {
                    yield return Rooms[i].Entrance;
                }
            }
        }

        /// <summary>
        /// Points on the room bondaries where there is a door or an access area.
        /// </summary>
        /// <param name="roomIndex"></param>
        /// <returns></returns>
        public List<PFPoint> FindAllEntrancePointsOnRoom(int roomIndex)
        {
            var entranceDetectedFromDoors = FindEntrancePointsOnRoom(roomIndex).Select(point => point.Point).ToList();
            // Only the entrance room also gets the main plan entrance added to its points.
            if (roomIndex == EntranceRoomIndex)
                entranceDetectedFromDoors.Add(Entrance.Point);
            return entranceDetectedFromDoors;
        }

        /// <summary>
        /// Room polygons in the plan, applying room splitting (where available).
        /// </summary>
        public IEnumerable<RoomBase> GetSplittedRooms()
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                var current = Rooms[i];
                if (current.RoomFunction != "Living")
                {
                    yield return current;
                }
                else
                {
                    // This relies on rooms labelled "Living" being LivingRoom instances. A living
                    // room can yield several split rooms in place of one.
                    var livingRoom = current as LivingRoom;
                    foreach (var splitedRoom in livingRoom.SplitByVirtualEntrances())
                    {
                        yield return splitedRoom;
                    }
                }
            }
        }

        /// <summary>
        /// Collection of boundaries from all the rooms in Plan of the given room function, excluding exterior walls.
        /// </summary>
        public IEnumerable<PFPolygon> GetInternalRoomPolygonsByFunction(string roomFunction)
        {
            foreach (var room in Rooms.Where(i => i.RoomFunction == roomFunction))
            {
                var boundary = room.GetInternalSpacePolygon(Boundary);

                // Rooms without an internal space polygon are left out, so the result may hold
                // fewer polygons than there are matching rooms.
                if (boundary != null)
                {
                    yield return boundary;
                }
            }
        }
        #endregion Public methods


    }
}
