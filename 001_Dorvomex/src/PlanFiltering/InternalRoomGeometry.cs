/*
 * Derives each room's usable interior by removing wall footprints from its outline. Thickened
 * exterior boundary edges, thickened interior walls, and squares at interior wall points are
 * unioned once per plan. Each split room's boundary is then clipped by that union. Only the
 * largest remaining piece is kept, simplified, and made counterclockwise. Wall widths are read
 * from the global custom settings at call time.
 */
using Geometry;
using Dorvomex.Entities;
using Dorvomex.PlanLibrary;
using Dorvomex.Settings;
using ClipperLib;

namespace Dorvomex.PlanFiltering;

public class InternalRoom
{
    public InternalRoom(PFPolygon boundary, PFPolygon internalBoundary, string roomFunction)
    {
        Boundary = boundary;
        InternalBoundary = internalBoundary;
        RoomFunction = roomFunction;
    }

    public PFPolygon Boundary { get; }
    public PFPolygon InternalBoundary { get; }
    public string RoomFunction { get; }
    /// <summary>
    /// Pieces of 1e-5 or less count as degenerate, the same cutoff BuildInternalBoundary uses when
    /// it discards clipped pieces.
    /// </summary>
    public bool HasInternalBoundary => InternalBoundary != null && InternalBoundary.Area() > 1e-5;
}

public static class InternalRoomGeometry
{
    public static IReadOnlyList<InternalRoom> GetInternalRooms(Plan plan)
    {
        var rooms = new List<InternalRoom>();

        // Without a plan boundary the list is empty, so every dimensional filter passes the plan.
        if (plan?.Boundary == null)
        {
            return rooms;
        }

        var interiorWallShapes = BuildInteriorWallShapes(plan).ToList();
        // The wall union is built once and reused for every room. It is empty when there are no
        // wall shapes.
        var interiorWallRegions = interiorWallShapes.Any()
            ? Geo.Union(interiorWallShapes).ToList()
            : new List<PFPolygon>();

        foreach (var room in plan.GetSplittedRooms())
        {
            var internalBoundary = BuildInternalBoundary(room.Boundary, interiorWallRegions);
            rooms.Add(new InternalRoom(room.Boundary, internalBoundary, room.RoomFunction));
        }

        return rooms;
    }

    private static IEnumerable<PFPolygon> BuildInteriorWallShapes(Plan plan)
    {
        foreach (var wall in plan.Boundary.ExplodeToLines())
        {
            yield return wall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior);
        }

        var interiorWalls = plan.GetAllInteriorWalls();

        foreach (var interiorWall in interiorWalls)
        {
            yield return interiorWall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior);
        }

        // Adds squares sized from half the interior wall width at every point of each interior
        // wall.
        foreach (var square in interiorWalls.SelectMany(wall => Geo.CreateSquares(wall.Points, CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior())))
        {
            yield return square;
        }
    }

    private static PFPolygon BuildInternalBoundary(PFPolygon roomBoundary, IEnumerable<PFPolygon> interiorWallRegions)
    {
        if (roomBoundary == null)
        {
            return null;
        }

        // When walls split a room into several pieces, only the largest is kept; for example,
        // pieces of 8 and 0.5 m² leave 8 m².
        var internalBoundary = roomBoundary
            .ClipDifference(interiorWallRegions)
            .Where(part => part != null && part.Area() > 1e-5)
            .OrderByDescending(part => part.Area())
            .FirstOrDefault();

        if (internalBoundary == null)
        {
            // When walls cover the whole room, the InternalRoom gets a null internal boundary and
            // HasInternalBoundary is false.
            return null;
        }

        internalBoundary.Simplify();
        internalBoundary.MakeCCW();
        return internalBoundary;
    }
}
