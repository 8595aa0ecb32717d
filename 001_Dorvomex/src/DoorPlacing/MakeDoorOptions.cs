using ClipperLib;
using Geometry;
using Dorvomex.Entities;
using Dorvomex.Settings;

namespace Dorvomex.DoorPlacing;

public static class MakeDoorOptions
{

    /// <summary>
    /// Create door lines per plan for a specific room
    /// </summary>
    internal static IEnumerable<DoorLine> CreateDoorLines(Plan plan, Room room, int roomIndex)
    {
        // A fuse box only needs room for a mini door; every other room needs the width of a full
        // door.
        int minlength = room.RoomFunction != "FuseBox" ? Settings.Furniture.doorWidths[Dorvomex.Furnishing.FurnitureType.Door] : Settings.Furniture.doorWidths[Dorvomex.Furnishing.FurnitureType.MiniDoor];
        // Interior walls are cut where they meet non-room walls, and pieces shorter than one door
        // width are dropped before any neighbour check.
        IEnumerable<PFLine> doorWalls = Geo.PolylinesToLines(room.InternalWall).SelectMany(j => j.SplitWithLines(plan.NonRoomWall)).Where(j => j.Length() >= minlength).ToList();
        foreach (DoorLine doorLine in from j in DoorLinesForWalls(doorWalls, plan, roomIndex)
                                      let startOffset = WallOffset(plan.Boundary, j.Line.Start())
                                      let endOffset = WallOffset(plan.Boundary, j.Line.End())
                                      where j.Line.Length() >= minlength + startOffset + endOffset //Assert that the line is larger than the wall width required at either side of the wall
                                      select j)
        {
            // Shrinking each end by half a door plus the wall offset leaves the range of door
            // centre points, so a door centred anywhere on the result stays clear of both walls.
            doorLine.Line.Extend(-(minlength / 2 + WallOffset(plan.Boundary, doorLine.Line.Start())), -(minlength / 2 + WallOffset(plan.Boundary, doorLine.Line.End())));
            yield return doorLine;
        }
    }

    /// <summary>
    /// Returns the distance to keep from the wall towards nonwall, so that the wall has the correct width given the such as the 
    /// exterior and interior wall width 
    /// </summary>
    private static int WallOffset(PFPolygon boundary, IntPoint point)
    {
        // An end point touching the plan boundary meets an exterior wall and gets the exterior
        // half width; any other end point gets the interior half width.
        if (!boundary.Touches(point))
        {
            return CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
        }
        return CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
    }

    private static IEnumerable<DoorLine> DoorLinesForWalls(IEnumerable<PFLine> walls, Plan plan, int roomIndex)
    {
        // A room function with no entry in the table gets an empty set, and DoorLinesForWall then
        // allows it to connect to any room.
        HashSet<string> allowedRooms = (Furnish.allowedDoorConnections.ContainsKey(plan.Rooms[roomIndex].RoomFunction) ? Furnish.allowedDoorConnections[plan.Rooms[roomIndex].RoomFunction] : new HashSet<string>());
        foreach (PFLine wall in walls)
        {
            foreach (DoorLine doorLine in DoorLinesForWall(plan, allowedRooms, roomIndex, wall))
            {
                //Assert that the linesegment has some size
                if (doorLine.Line.Length() > (plan.Rooms[roomIndex].RoomFunction != "FuseBox" ? Furniture.doorWidths[Dorvomex.Furnishing.FurnitureType.Door] : Furniture.doorWidths[Dorvomex.Furnishing.FurnitureType.MiniDoor]))
                {
                    // Only overlaps longer than a door width are kept; a fuse box needs only the
                    // mini door width.
                    yield return doorLine;
                }
            }
        }
    }

    /// <summary>
    /// Create a door combination for a specific wall
    /// </summary>
    private static IEnumerable<DoorLine> DoorLinesForWall(Plan plan, HashSet<string> allowedRooms, int roomIndex, PFLine wall)
    {
        for (int j = 0; j < plan.Rooms.Length; j++)
        {
            if (j == roomIndex)
            {
                continue;
            }
            
            Room otherRoom = plan.Rooms[j];
            
            //Skip rooms to which no door may be connected from this room
            if (Furnish.allowedDoorConnections.ContainsKey(plan.Rooms[roomIndex].RoomFunction)
                && Furnish.allowedDoorConnections.ContainsKey(otherRoom.RoomFunction)
                && !allowedRooms.Contains(plan.Rooms[j].RoomFunction))
            {
                continue;
            }
            
            // Each part of this wall lying on the other room's boundary is a shared segment, and
            // each becomes its own door candidate.
            foreach (PFLine sharedSegment in plan.Rooms[j].Boundary.IntersectLineLevel(wall))
            {
                yield return new DoorLine(sharedSegment, plan.Rooms[j].RoomFunction, j);
            }
        }
    }
}
