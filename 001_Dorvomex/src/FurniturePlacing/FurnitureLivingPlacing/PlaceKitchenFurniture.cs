/*
 * Places a fridge, sink and stove along one kitchen polyline and returns their points. If the room
 * has any other number of kitchen lines, the result is empty. The polyline is turned so that it
 * starts at the end farther from the room entrance. The fridge goes near that start and the sink
 * near the other end; both are offset by a wall-thickness allowance from CalcDistanceWallFridge.
 * On a straight line the stove sits at 45% of the length. On a bent line the stove is sampled
 * along corner-trimmed segments and then pushed clear of the fridge and sink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Utils;
using Dorvomex.DrawingPlan;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing;

public static class PlaceKitchenFurniture
{
    public static List<FurniturePoint> Compute(PFPolygon planBoundary, Room room, List<PFPolyline> kitchenLines)
    {
        if (kitchenLines.Count == 1)
        {
            // Copied so that Reverse does not change the caller's polyline.
            var kitchenLine = kitchenLines[0].DeepCopy();

            // Afterwards Start is the end farther from the entrance.
            if (kitchenLine.Start().Distance(room.Entrance.Point.ToIntPoint()) < kitchenLine.End().Distance(room.Entrance.Point.ToIntPoint()))
            {
                kitchenLine.Reverse();
            }

            int fridgeWidth = (int)FurnitureLibrary.GetFurnitureWidth(FurnitureType.KitchenFridge);
            // Integer division: a width of 601 gives an offset of 300.
            var fridgePoint = kitchenLine.PointAtAbsoluteLength(fridgeWidth / 2);
            int distanceWallFridge = CalcDistanceWallFridge(fridgePoint, room, planBoundary);
            // Example: width 600 and a 100 wall allowance put the fridge centre 400 along the
            // line.
            fridgePoint = kitchenLine.PointAtAbsoluteLength(fridgeWidth / 2 + distanceWallFridge);
            var fridgeToAssign = new FurniturePoint(new PFPoint(fridgePoint), FurnitureType.KitchenFridge);

            var kitchenSinkPoint = kitchenLine.PointAtAbsoluteLength((int)Math.Round(kitchenLine.Length()) - 300 - 100);
            // Reuses the fridge variable to hold the sink's wall allowance.
            distanceWallFridge = CalcDistanceWallFridge(kitchenSinkPoint, room, planBoundary);
            // Takes the nearer of 84% of the length and length minus 400 minus the allowance.
            // Example: for length 3000 with allowance 0, min(2520, 2600) gives 2520.
            kitchenSinkPoint =
               kitchenLine.PointAtAbsoluteLength(Math.Min( (int)Math.Round(kitchenLine.Length() * 0.84),  (int)Math.Round(kitchenLine.Length()) - 300 -100 - distanceWallFridge));

            if (kitchenLine.Points.Length > 2)
            {
                // Only the first bend, Points[1], is considered; the sink ends up at least 1000
                // from it.
                kitchenSinkPoint = MoveAwayFrom(kitchenLine.Points[1], kitchenSinkPoint, 1000);
            }

            var kitchenSinkToAssign = new FurniturePoint(new PFPoint(kitchenSinkPoint), FurnitureType.KitchenSink);

            // Two points mean a straight segment, so the stove needs no corner avoidance.
            if (kitchenLine.Points.Length == 2)
            {
                var stovePoint = kitchenLine.PointAtAbsoluteLength((int) Math.Round(kitchenLine.Length() * 0.45));
                var stoveToAssign = new FurniturePoint(new PFPoint(stovePoint), FurnitureType.KitchenStove);
                return new List<FurniturePoint> {fridgeToAssign, stoveToAssign, kitchenSinkToAssign};
            }

            var cornerLines = FindCornerLines(kitchenLine);
            double totalLength = cornerLines.Sum(x => x.Length());
            double stovePercentage = 0.45;
            double longestMinDis = 0;

            // Steps 0.05 from 0.1 upward, keeping the fraction whose closer neighbour, sink or
            // fridge, is farthest away. Because the comparison is strict, the earliest of tied
            // fractions wins.
            for (double i = 0.1; i <= 0.9; i += 0.05)
            {
                var candidateStoveLocation = CalcPointOnCornerLines(cornerLines, i * totalLength);
                double minDis = Math.Min(candidateStoveLocation.Distance(kitchenSinkPoint),
                    candidateStoveLocation.Distance(fridgePoint));
                if (minDis > longestMinDis)
                {
                    longestMinDis = minDis;
                    stovePercentage = i;
                }
            }

            var stoveLocation = CalcPointOnCornerLines(cornerLines, stovePercentage * totalLength);
            // The fridge is pushed away first and then the sink, so the sink's 600 clearance is
            // the one applied last.
            stoveLocation = MoveAwayFrom(fridgePoint, stoveLocation, 600);
            stoveLocation = MoveAwayFrom(kitchenSinkPoint, stoveLocation,600);

            var stoveLocationFurniture = new FurniturePoint(new PFPoint(stoveLocation), FurnitureType.KitchenStove);

            return new List<FurniturePoint> { fridgeToAssign, stoveLocationFurniture, kitchenSinkToAssign };

        }
        return new List<FurniturePoint>();
    }

    /// <summary>
    /// Walks the cumulative segment lengths until they reach absoluteLength, then measures the
    /// remainder inside that segment. Example: segments 1000 and 800 with absoluteLength 1500 stop
    /// with length 1800 and i 2, giving 500 along the second segment.
    /// </summary>
    private static IntPoint CalcPointOnCornerLines(List<PFLine> cornerLines, double absoluteLength)
    {
        var i = 0;
        var length = 0.0;
        while (absoluteLength > length)
        { 
            length += cornerLines[i].Length();
            i++;
        }

        var lengthLeft = absoluteLength - (length - cornerLines[i - 1].Length());
        return cornerLines[i - 1].PointOnAbsoluteLength(lengthLeft);
    }
    /// <summary>
    /// Passes negative amounts to Extend at each end: 300 at the polyline's outer ends, and 900
    /// plus half the exterior wall width at every bend. Stove candidates are therefore kept away
    /// from corners. The caller only uses this with more than two points, so the first and last
    /// lines differ.
    /// </summary>
    private static List<PFLine> FindCornerLines(PFPolyline kitchenLine)
    {
        var cornerLines = new List<PFLine>();
        var lines = kitchenLine.ExplodeToLines();

        if (lines.Length == 0)
        {
            var lineToAssign = lines[0];
            lineToAssign.Extend(-300,-300);
            cornerLines.Add(lineToAssign);
            return cornerLines;
        }
        var firstLine = lines[0];
        firstLine.Extend(-300, -900 - CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
        cornerLines.Add(firstLine);

        for (var i = 1; i < lines.Length - 1; i++)
        {
            var line = lines[i];
            line.Extend(-900 - CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior(), -900 - CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
            cornerLines.Add(line);
        }

        var lastLine = lines.Last();
        lastLine.Extend(-900 - CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior(), -300);
        cornerLines.Add(lastLine);

        return cornerLines;
    }


    /// <summary>
    /// If the second point is closer than minDistance to the first, returns it moved along the same
    /// direction to exactly minDistance away; points that coincide leave that direction undefined.
    /// </summary>
    private static IntPoint MoveAwayFrom(IntPoint fixedPoint, IntPoint point, int minDistance)
    {
        // The distance is truncated before the comparison, so 599.7 counts as 599 against a limit
        // of 600.
        if ((int)(fixedPoint.Distance(point)) < minDistance)
        {
            var vector = fixedPoint.VectorTwoPoint(point);
            var newVector = vector.ScaleVectorToAbsoluteLength(minDistance);
            return fixedPoint.TranslatePoint(newVector);
        }
        return point;

    }

    /// <summary>
    /// Returns the half wall width to add beside a point near a room corner. Exterior width is used
    /// when the perpendicular wall at that corner lies on the plan boundary; otherwise interior
    /// width is used, and 0 when no corner is close.
    /// </summary>
    private static int CalcDistanceWallFridge(IntPoint point, Room room, PFPolygon planBoundary)
    {
        var closestIndex = room.Boundary.IndexClosestPoint(point);
        var closestWallCorner = room.Boundary.Points[closestIndex];
        var isCorner = room.Boundary.ConvexCorner(closestIndex);
        var dis = point.Distance(closestWallCorner);

        if (isCorner && dis < 500)
        {
            var nextCorner = room.Boundary.Points.Next(closestIndex);
            var nextWall = new PFLine(closestWallCorner, nextCorner);

            // The point lies on the wall leaving the corner, so the other wall at the corner, the
            // previous one, is tested near that corner at 90%.
            if (nextWall.Touches(point))
            {
                var prevCorner = room.Boundary.Points.Prev(closestIndex);
                var prevWall = new PFLine(prevCorner, closestWallCorner);

                if (planBoundary.Touches(prevWall.PointOnRelativeLength(0.9)))
                {
                    return CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
                }

                return CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
            }

            // Otherwise the next wall is the perpendicular one and is tested near the corner at
            // 10%.
            if (planBoundary.Touches(nextWall.PointOnRelativeLength(0.1)))
            {
                return CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
            }

            return CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
        }

        var livingRM = room as LivingRoom;
        // A second check against the living-room boundary that excludes the hallway. A convex
        // corner within 500 there gives interior width.
        var light = livingRM.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls;

        if (light.Touches(point))
        {
            var lightClosestPoint = light.IndexClosestPoint(point);
            var lightClosestWallCorner = light.Points[lightClosestPoint];
            var isLightCorner = light.ConvexCorner(lightClosestPoint);
            var lightDis = point.Distance(lightClosestWallCorner);

            if (isLightCorner && lightDis < 500)
            {
                return CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
            }
        }

        return 0;

    }
}
