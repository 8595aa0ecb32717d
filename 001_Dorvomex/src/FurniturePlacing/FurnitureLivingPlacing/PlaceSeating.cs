/*
 * Places seating furniture along the walls of one living room. Points from
 * GenerateSeatingPotentialPoints are used twice: to split the candidate walls and as obstacles
 * during checks. Wall lines that touch a plan facade become placing points 2000 from each end that
 * touches a room facade. Up to four seat choices are tried per placing point, and the first one
 * that fits is kept. If nothing is placed, the midpoint of each room boundary edge is tried
 * instead.
 */
using ClipperLib;
using Geometry;
using Utils;
using Dorvomex.DrawingPlan;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing;

public static class PlaceSeating
{
    public static List<FurniturePoint> Compute(Plan plan, int livingRoomIndex)
    {
        var potentialPoints = plan.GenerateSeatingPotentialPoints(livingRoomIndex);
        var placedSeatingPoints = PlaceSeatingPoints(
            GeneratePlacingPointsAtWalls(GetPotentialPlacingLines(plan, livingRoomIndex, potentialPoints), plan,
                livingRoomIndex),
            plan, livingRoomIndex, potentialPoints);

        return placedSeatingPoints;
    }
    

    /// <summary>
    /// Each candidate gives at most one seat. The index i is passed on as indexLength, which opens
    /// different size rules in the type choice, and the loop stops at the first seat that fits.
    /// </summary>
    private static List<FurniturePoint> PlaceSeatingPoints(IEnumerable<Tuple<IntPoint, PFLine, int>> potentials,
        Plan plan, int livingRoomIndex, IEnumerable<IntPoint> conflictingPoints)
    {
        var placedSeating = new List<FurniturePoint>();
        var firstFurnitureType = FurnitureType.SeatingS;
        var firstFurniture = true;

        foreach (var potential in potentials)
        {
            for (var i = 0; i < 4; i++)
            {
                var furniturePoint = GetSeatingFurniturePoint(potential, plan, livingRoomIndex, i);
                if (furniturePoint == null)
                {
                    continue;
                }

                // The first candidate whose i == 0 choice is non-null sets the type used by the
                // fallback; if none does, it stays SeatingS.
                if (firstFurniture && i == 0)
                {
                    firstFurnitureType = furniturePoint.FurnitureType;
                    firstFurniture = false;
                }

                var placingLine = potential.Item2;
                if (FurnitureFitsAtPoint(plan, livingRoomIndex, conflictingPoints, furniturePoint, placingLine))
                {
                    placedSeating.Add(furniturePoint);
                    break;
                }
            }
        }

        // Fallback: every boundary edge is tried at its centroid, unmirrored, and each edge that
        // fits keeps a seat, so several can be placed here.
        if (placedSeating.Count == 0)
        {
            foreach (var wall in plan.Rooms[livingRoomIndex].Boundary.ExplodeToLines())
            {
                var cp = wall.Centroid();
                var furniturePoint = new FurniturePoint(new PFPoint(cp), firstFurnitureType, false);
                if (FurnitureFitsAtPoint(plan, livingRoomIndex, conflictingPoints, furniturePoint, wall))
                {
                    placedSeating.Add(furniturePoint);
                }
            }
        }
        

        return placedSeating;
    }
    

    /// <summary>
    /// Offsets the seat's box by 500, subtracts it from the room boundary and inspects the leftover
    /// pieces. A piece away from the entrance counts when its bounding box MinSize is at least
    /// 1000. A piece touching the entrance counts when any conflicting point does not touch it.
    /// With no counting piece, or no pieces at all, it returns false.
    /// </summary>
    private static bool RoomHasFreeSpaceAroundFurniturePoint(Plan plan, FurniturePoint furniturePoint, Room room,
        IEnumerable<IntPoint> conflictingPoints)
    {
        var offsettedFurniture = GetSeatingFurnitureBoundingBoxAtPlacingPoint(furniturePoint, plan, room).Offset(500)[0];

        //Check at least on side there is some more space
        var freePieces = room.Boundary.ClipDifference(offsettedFurniture);
        foreach (var piece in freePieces)
        {
            if (!piece.Touches(room.Entrance.Point.ToIntPoint()))
            {
                if (new PFBoundingBox(piece).MinSize() >= 1000) return true;
                continue;
            }

            foreach (var iP in conflictingPoints)
            {
                if (!piece.Touches(iP)) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each end i (0 or 1) of a line that touches a facade of this room yields the point 2000 along
    /// the line from that end, the line, and i. A line with both ends on a facade gives two
    /// candidates; one with neither gives none.
    /// </summary>
    private static IEnumerable<Tuple<IntPoint, PFLine, int>> GeneratePlacingPointsAtWalls(
        IEnumerable<PFLine> lines, Plan plan, int roomIndex)
    {
        foreach (var line in lines)
        {
            for (var i = 0; i < 2; i += 1)
            {
                if (!plan.Rooms[roomIndex].Facade.Any(fc => fc.Touches(line.Points[i]))) continue;
                yield return Tuple.Create(line.PointOnAbsoluteLength(2000, i), line, i);
            }
        }
    }

    /// <summary>
    /// Only conflicting points on the placing line matter. On that line, a point 1000 from the seat
    /// is a conflict, but a point 1000 away off the line is not.
    /// </summary>
    private static bool ConflictsWithAnotherFurniture(PFLine phl, FurniturePoint furniturePoint,
        IEnumerable<IntPoint> conflictingPoints)
    {
        //Look if the furniture Point conflicts with another furniture
        foreach (var iP in conflictingPoints)
        {
            if (!phl.Touches(iP)) continue;
            if (furniturePoint.Point.Distance(iP) >= 1200) continue;
            return true;
        }
        return false;
    }

    private static bool FurnitureFitsAtPoint(Plan plan, int roomIndex, IEnumerable<IntPoint> conflictingPoints,
        FurniturePoint furniturePoint, PFLine phl)
    {
        var isInRoom = FurnitureIsInRoom(plan, furniturePoint, plan.Rooms[roomIndex]);
        var isConflictingFurniture =
            ConflictsWithAnotherFurniture(phl, furniturePoint, conflictingPoints);
        var hasFreeSpace= RoomHasFreeSpaceAroundFurniturePoint(plan, furniturePoint, plan.Rooms[roomIndex],
            conflictingPoints);
        // All three checks run every time, so a box that lies outside the room still pays for the
        // clipping in the free-space check. Free space here is space the seat cuts off from the
        // entrance, so a seat is placed only where it leaves none.
        return isInRoom && !isConflictingFurniture && !hasFreeSpace;
    }

    /// <summary>
    /// The box must neither cross nor contain an end of any non-room wall, and its overlap with the
    /// room's internal space must equal the whole box area.
    /// </summary>
    private static bool FurnitureIsInRoom(Plan plan, FurniturePoint p, Room room)
    {
        var box = GetSeatingFurnitureBoundingBoxAtPlacingPoint(p, plan, room);

        foreach (var wall in room.NonRoomWall)
        {
            var wallLine = new PFLine(wall.Start(), wall.End());
            if (box.IntersectsLine(wallLine).Any() || box.Contains(wall.Points.First()) || box.Contains(wall.Points.Last()))
            {
                return false;
            }
        }

        var isInRoom = false;
        var insidePieces = room.GetInternalSpacePolygon(plan.Boundary).ClipIntersection(box);
        if (insidePieces.Any())
        {
            // Only the first clipped piece is measured, so a box that is cut into several pieces
            // passes only if that one piece matches the full box area.
            var insideArea = insidePieces.First().Area();
            var boxArea = box.Area();
            isInRoom = insideArea.EqualDoubles(boxArea);
        }

        return isInRoom;
    }

    private static PFPolygon GetSeatingFurnitureBoundingBoxAtPlacingPoint(FurniturePoint fp, Plan plan, Room room)
    {
        var angle = room.Boundary.FindRotationPerpVector(fp.Point.ToIntPoint());

        var furnitureType = fp.FurnitureType;
        var furniturePart = FurnitureLibrary.GetFurniture(furnitureType);
        var box = new PFBoundingBox(furniturePart.Polylines);
        var pFacadeOffset = 2;
        box.Y.Va = pFacadeOffset;
        var rect = new PFPolygon(box.Corners());

        if (fp.Mirrored)
        {
            // Mirroring reverses the vertex order, so Reverse restores the polygon's winding.
            rect.MirrorYZ();
            rect.Reverse();
        }

        rect.Translate(fp.Point.ToIntPoint());
        // A point within 0.1 of the plan boundary gets half the exterior wall width; any other
        // point gets half the interior width. The shift is applied before the rotation about the
        // point, so it ends up along the rotated Y axis.
        if (plan.Boundary.Distance(fp.Point.ToIntPoint()) < 0.1)
        {
            rect.Translate(
                new IntPoint(0, CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior()));
        }
        else
        {
            rect.Translate(
                new IntPoint(0, CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior()));
        }

        rect.Rotate(fp.Point.ToIntPoint(), angle);

        return rect;
    }

    /// <summary>
    /// The rule blocks are checked in order, and the first rule that matches returns a seat type
    /// and its distance from the facade end. Areas are divided by 1e6; distances and lengths are
    /// not. Example: internalHallwayDist 2500 on a 3000 line gives SeatingXSWide at 2100 when
    /// planArea is 60, and SeatingXS at 1500 when planArea is 40.
    /// </summary>
    private static FurniturePoint? GetSeatingFurniturePoint(Tuple<IntPoint, PFLine, int> point, Plan plan,
        int roomIndex, int indexLength)
    {
        var room = plan.Rooms[roomIndex] as LivingRoom;

        var roomArea = room.LivingRepresentation
                                   .BoundaryWithoutHallwayWithNonRoomWalls.Area()
                               / 1e6;
        var internalRoomArea = room.Boundary.Area() / 1e6;
        var planArea = plan.Boundary.Area() / 1e6;
        var internalHallwayDist = room.Boundary.InternalRayDist(point.Item1);
        var lineLength = point.Item2.Length();

        // try to place really small furniture
        if (internalHallwayDist < 3000)
        {
            if (planArea > 50
                && lineLength > 2100)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingXSWide, 2100);
            }
            
            if (lineLength > 1500)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingXS, 1500);
            }
        }

        // small furniture
        if (internalHallwayDist < 3500)
        {
            if (internalRoomArea > 20 + 20 * HP.ScaleFactor6
                && indexLength == 0
                && lineLength > 2500)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingSWide, 2500);
            }

            if (indexLength == 0
                && lineLength > 1700)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingS, 1700);
            }

            if (lineLength > 1500)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingXS, 1500);
            }
        }
        
        
        // medium area
        if (internalRoomArea > 30)
        {
            if (internalHallwayDist < 4800 || internalRoomArea < 30 + 20 * HP.ScaleFactor7)
            {
                if (indexLength > 0
                    && lineLength > 1700)
                {
                    return GetSeatingFurniturePoint(point, FurnitureType.SeatingS, 1700);
                }

                if (lineLength > 2400)
                {
                    return GetSeatingFurniturePoint(point, FurnitureType.SeatingM, 2400);
                }
            }
        }

        // big place, also big room area
        if (planArea > 70 && roomArea >= 31
                          && internalHallwayDist >= 4800)
        {
            if (indexLength > 1
                && lineLength > 2100)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingMDeep, 2100);
            }

            if (indexLength > 0
                && lineLength > 2400)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingM, 2400);
            }

            if (lineLength > 2400)
            {
                return GetSeatingFurniturePoint(point, FurnitureType.SeatingL, 2400);
            }
        }

        // place normal furniture if nothing else fits
        if (indexLength > 0 && lineLength > 1500)
        {
            return GetSeatingFurniturePoint(point, FurnitureType.SeatingXS, 1500);
        }

        if (lineLength > 1700)
        {
            return GetSeatingFurniturePoint(point, FurnitureType.SeatingS, 1700);
        }

        return null;
    }

    private static FurniturePoint GetSeatingFurniturePoint(Tuple<IntPoint, PFLine, int> potential,
        FurnitureType furnitureType, int distance)
    {
        // distance is measured from the same end the placing point was made from. Seats measured from the
        // start end are mirrored.
        var placingPoint = potential.Item2.PointOnAbsoluteLength(distance, potential.Item3);
        var mirrored = potential.Item3 == 0;
        return new FurniturePoint(placingPoint.ToPFPoint(), furnitureType, mirrored);
    }
    
    
    /// <summary>
    /// Back and internal walls are split at the conflicting points. Only pieces that touch a plan
    /// facade and pass KeepLongLines with 1510 are kept, and these are then aligned with the room
    /// boundary.
    /// </summary>
    private static IEnumerable<PFLine> GetPotentialPlacingLines(Plan plan, int roomIndex,
        IEnumerable<IntPoint> conflictingPoints)
    {
        var backWalls = new List<PFLine>();
        backWalls.AddRange(Geo.PolylinesToLines(plan.Rooms[roomIndex].BackWall));
        backWalls.AddRange(Geo.PolylinesToLines(plan.Rooms[roomIndex].InternalWall));

        backWalls = Geo.SplitLinesWithPoints(backWalls, conflictingPoints);
        var lines = AlignWithBoundary(Geo.KeepLongLines(KeepClosestToFacades(plan.Facades, backWalls), 1510),
            plan.Rooms[roomIndex].Boundary);

        return lines;
    }
    
    /// <summary>
    /// The sequence is lazy, so AlignWithPolygon runs on a line only when the caller walks to it.
    /// </summary>
    private static IEnumerable<PFLine> AlignWithBoundary(IEnumerable<PFLine> plValid, PFPolygon poly)
    {
        foreach (var pl in plValid)
        {
            pl.AlignWithPolygon(poly);
            
            yield return pl;
        }
    }

    /// <summary>
    /// The plan's facades are checked, not the room's, so a wall counts if it touches any facade of
    /// the plan.
    /// </summary>
    private static IEnumerable<PFLine> KeepClosestToFacades(PFPolyline[] facades, IEnumerable<PFLine> linesPotential)
    {
        foreach (var pl in linesPotential)
        {
            if (facades.Any(fc => fc.Touches(pl)))
            {
                yield return pl;
            }
        }
    }
}
