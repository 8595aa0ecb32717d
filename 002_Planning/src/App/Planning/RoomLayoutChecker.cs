/*
 * Validates a floorplan's rooms against minimum areas and dimensions taken from the custom
 * settings. Either constructor reduces its plan to a boundary, interior wall polylines and rooms.
 * Initialize then replaces each room with what remains after the walls are cut out of it.
 * IsLayoutValid runs the area checks and, only if they all pass, the dimension checks.
 */
using Geometry;
using Utils;
using Dorvomex.Entities;
using Dorvomex.Furnishing.Entities;
using Dorvomex.PlanLibrary;

namespace App.Planning;

internal class RoomLayoutChecker
{
    private IList<RoomBase> roomList;

    internal IList<RoomBase> GetRooms()
    {
        return roomList;
    }

    internal void SetRooms(IList<RoomBase> value)
    {
        roomList = value;
    }

    public RoomLayoutChecker(Dorvomex.Library.LibraryFloorplan plan)
    {
        var rooms = plan.AllRooms();
        Initialize(plan.Boundary, plan.InternalWalls, rooms);
    }

    public RoomLayoutChecker(Plan plan)
    {        
        var rooms = plan.Rooms;
        Initialize(plan.Boundary, plan.InteriorWall.Select(line => line.ToPolyline()), rooms);
    }

    /// <summary>
    /// Every boundary and interior wall segment is thickened by the matching exterior or interior
    /// wall width. Each room keeps only the largest piece left after subtracting those wall
    /// polygons, and smaller pieces are dropped. If nothing remains, Last throws.
    /// </summary>
    private void Initialize(PFPolygon boundary, IEnumerable<PFPolyline> interiorWalls, IEnumerable<RoomBase> rooms)
    {
        var walls = new List<PFPolygon>();
        walls.AddRange(boundary.ExplodeToLines().Select(line => line.Thicken(Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior)));
        walls.AddRange(interiorWalls.SelectMany(wall => wall.ExplodeToLines()).Select(line => line.Thicken(Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior)));
        SetRooms(new List<RoomBase>());
        foreach (var room in rooms)
        {
            var clippedRoom = new RoomBase(room.Boundary.ClipDifference(walls).OrderBy(polygon => polygon.Area()).Last(), room.RoomFunction);
            GetRooms().Add(clippedRoom);
        }
    }

    /// <summary>
    /// Rooms whose function string differs from roomType are ignored, and having no match counts as
    /// a pass. requiredArea is multiplied by 1,000,000, so a value of 12 needs an Area() of at
    /// least 12,000,000 in every matching room.
    /// </summary>
    public bool CheckRoomArea(string roomType, double requiredArea)
    {
        var matchingRooms = GetRooms().Where(room => room.RoomFunction == roomType);
        if (matchingRooms.None())
        {
            return true;
        }

        return matchingRooms.All(room => room.Boundary.Area() >= requiredArea * 1000000);
    }

    private bool CheckRoomDimension(string roomType, double dimension)
    {
        var matchingRooms = GetRooms().Where(room => room.RoomFunction == roomType);
        if (matchingRooms.None())
        {
            return true;
        }

        foreach (var item in matchingRooms)
        {
            // The shorter side of the room's largest empty rectangle must reach dimension times
            // 1,000, so 2.4 requires 2,400. The first room that falls short ends the check with
            // false.
            if (item.Boundary.LargestEmptyRectangle(false, new List<PFMultiPoint>()).MinSize() < dimension * 1000)
            {
                return false;
            }
        }

        return true;
    }

    internal bool IsLayoutValid()
    {
        // The && skips the dimension checks when any area check fails.
        return CheckAreas() && CheckDimensions();
    }

    private bool CheckDimensions()
    {
        // All five room types are evaluated before the results are combined. Room functions other
        // than these five exact strings are never checked.
        var livingPasses = CheckRoomDimension("Living", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalDimensionLivingRoom);
        var bedPasses = CheckRoomDimension("Bed", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalDimensionBedroom);
        var bathPasses = CheckRoomDimension("Bath", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalDimensionBathroom);
        var wcPasses = CheckRoomDimension("WC", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalDimensionWC);
        var storagePasses = CheckRoomDimension("Storage", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalDimensionStorage);
        return livingPasses && bedPasses && bathPasses && wcPasses && storagePasses;
    }

    private bool CheckAreas()
    {
        var livingPasses = CheckRoomArea("Living", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalAreaLivingRoom);
        var bedPasses = CheckRoomArea("Bed", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalAreaBedroom);
        var bathPasses = CheckRoomArea("Bath", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalAreaBathroom);
        var wcPasses = CheckRoomArea("WC", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalAreaWC);
        var storagePasses = CheckRoomArea("Storage", Dorvomex.Settings.CustomSettingsPresenter.CustomSettings.MinimalAreaStorage);
        return livingPasses && bedPasses && bathPasses && wcPasses && storagePasses;
    }
}
