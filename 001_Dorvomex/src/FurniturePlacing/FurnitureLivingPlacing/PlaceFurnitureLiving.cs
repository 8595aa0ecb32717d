/*
 * Builds candidate living-room furniture sets and encodes points on the room outline as numeric
 * features. Compute takes each seating option from PlaceSeating and combines it with a dining
 * point from PlaceDining. When the plan has no kitchen room, it also combines it with each kitchen
 * set from PlaceKitchen. It then scores and sorts the sets, filters them by how their kitchen
 * lines meet the facade, and sets rotations on wall-snapped items. GetEnrichedPoints lists outline
 * vertices with door points between them, CreatePointsOfInterestKitchen inserts a candidate and
 * earlier kitchen starts into that list, and CreateCore flattens a window of CreatePointFeatures
 * vectors around the candidate.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Dorvomex.Furnishing.FurniturePlacing.FurnitureLivingPlacing;
using Utils;
using Dorvomex.Settings;
using static Geometry.Geo;
using static Utils.Common;
using static Dorvomex.Settings.Furniture;
using Furniture = Dorvomex.Settings.Furniture;
using System;


namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing;
public static class PlaceFurnitureLiving
{
    public static List<FurnitureSet> Compute(Plan plan, int livingIndex)
    {

        // Kitchens are placed inside the living room only when no room in the plan already has the
        // "Kitchen" function.
        bool addKitchens = plan.Rooms.None(r => r.RoomFunction.Equals("Kitchen"));
        var livingRoom = plan.Rooms[livingIndex] as LivingRoom;

        // A living room without its own entrance gets a door built from the plan entrance point on
        // its boundary.
        if (livingRoom!.Entrance == null)
            livingRoom.Entrance = new(plan.Entrance.Point.ToIntPoint(), livingRoom.Boundary, true, FurnitureType.Door);

        // The estimator and living representation are assigned before any placement call below
        // runs.
        plan.Rooms[livingIndex].FurnitureDesigner.Estimator = new Estimator(plan);

        livingRoom.LivingRepresentation = new LivingRepresentation(plan, livingIndex);

        var setsSeating = new List<FurnitureSet>();

        foreach (var setSeating in PlaceSeating.Compute(plan, livingIndex))
        {
            if (addKitchens)
            {
                var kitchenSets =
                    PlaceKitchen.Compute(plan, livingIndex, setSeating);

                foreach (var kitchenSet in kitchenSets)
                {
                    var diningPoint =
                        PlaceDining.Compute(plan, livingIndex, setSeating, kitchenSet);
                    // Each kitchen combination gets its own DeepCopy of the seating point, because
                    // rotations are later assigned on points in place and the same setSeating is
                    // reused for every kitchen set.
                    var kitchenPoints =
                        new List<FurniturePoint> { setSeating.DeepCopy() };
                    kitchenPoints.AddRange(kitchenSet.Points);
                    // Only the first dining point returned is kept.
                    if (diningPoint.Count > 0)
                        kitchenPoints.Add(diningPoint[0]);
                        
                    var kitchenPolys = new List<FurnitureLine> ();
                    kitchenPolys.AddRange (kitchenSet.Polys);

                    var set = new FurnitureSet(kitchenPoints, kitchenPolys, new List<FurnitureCorner>());
                    setsSeating.Add(set);
                }
            }
            else
            {
                // Without kitchen placement, dining is computed against an empty set, and each
                // seating option yields exactly one combined set.
                var diningPoint =
                    PlaceDining.Compute(plan, livingIndex, setSeating,
                        new FurnitureSet(new List<FurniturePoint>(),
                            new List<FurnitureLine>(), new List<FurnitureCorner>()));
                var setPoints = new List<FurniturePoint> { setSeating };
                if (diningPoint.Count > 0)
                    setPoints.Add(diningPoint[0]);

                var lines = new List<FurnitureLine> ();
                var set = new FurnitureSet(setPoints, lines, new List<FurnitureCorner>());
                setsSeating.Add(set);
            }
        }

        // Scores only ever decrease, and the ascending sort below puts the most negative score
        // first.
        var distTotal = new double[setsSeating.Count];

        for (var i=0; i<setsSeating.Count; i++)
        {
            distTotal[i] = 0;
            var facadeDistance = KitchenFacadeDistance(livingRoom, setsSeating[i].Polys);
            // Example: kitchen segments whose nearest centroid lies 1500 from the facade subtract
            // 1.5 × ScaleFactor1, so sets with kitchens further from the facade rank earlier.
            distTotal[i] -= facadeDistance / 1000d * HP.ScaleFactor1;

            
            foreach (var p in setsSeating[i].Points)
            {
                // Each seating size subtracts a fixed weight: 0.5, 1 or 1.2 on ScaleFactor2 for
                // the small types, 2 on ScaleFactor3 for every M variant and 3 on ScaleFactor4 for
                // L.
                if (p.FurnitureType == FurnitureType.SeatingXSWide)
                    distTotal[i] -= 0.5 * HP.ScaleFactor2;

                if (p.FurnitureType == FurnitureType.SeatingS)
                    distTotal[i] -= 1 * HP.ScaleFactor2;

                if (p.FurnitureType == FurnitureType.SeatingSWide)
                    distTotal[i] -= 1.2 * HP.ScaleFactor2;

                if (p.FurnitureType == FurnitureType.SeatingM)
                    distTotal[i] -= 2 * HP.ScaleFactor3;

                if (p.FurnitureType == FurnitureType.SeatingMDeep)
                    distTotal[i] -= 2 * HP.ScaleFactor3;

                if (p.FurnitureType == FurnitureType.SeatingMDeepest)
                    distTotal[i] -= 2 * HP.ScaleFactor3;

                if (p.FurnitureType == FurnitureType.SeatingL)
                    distTotal[i] -= 3 * HP.ScaleFactor4;

            }

            if (addKitchens)
            {
                foreach (var p in setsSeating[i].Points)
                {
                    // Each seating point also subtracts its distance to the set's first line,
                    // divided by 5000 and scaled by ScaleFactor5, so seating far from the kitchen
                    // is favoured.
                    if (seatingTypesSizes.Contains(p.FurnitureType))
                        distTotal[i] -= setsSeating[i].Polys[0].Polyline.Distance(p.Point.ToIntPoint()) / 5000d * HP.ScaleFactor5;
                }
            }

        }

        var setsOrdered = setsSeating.ToArray();
        // Array.Sort reorders the sets by their matching scores in ascending order; equal scores
        // have no guaranteed order.
        Array.Sort(distTotal, setsOrdered);
        var setsOrderedList = setsOrdered.ToList();

        var setsSeatingFinal = new List<FurnitureSet>();
        // The best-scoring set is kept whenever at least one set exists.
        if (setsOrderedList.Count > 0)
            setsSeatingFinal.Add(setsOrderedList[0]);

        for (var j=1; j<setsOrderedList.Count; j++)
        {
            var space = setsOrderedList[j].Polys;
            // Sets without lines, as with no added kitchens, never clear allow, so in that case
            // only the best set survives.
            var allow = true;
            foreach (var s in space)
            {
                var segmentPoints1 = s.Polyline.Start();
                var segmentPoints2 = s.Polyline.End();
                // allow is cleared if any line has an endpoint not touching the facade, and only
                // such sets are kept after the first.
                if (livingRoom.Facade.All(f => !f.Touches(segmentPoints1)) ||
                    livingRoom.Facade.All(f => !f.Touches(segmentPoints2)))
                    allow = false;
            }

            if (!allow) setsSeatingFinal.Add(setsOrderedList[j]);

        }

        for (var s=0; s<setsSeatingFinal.Count; s++)
        {
            var set = setsSeatingFinal[s];
            foreach (var furnitureInSet in set.Points)
            {
                // Only wall-snapped points get a rotation; all other points keep the rotation they
                // already have.
                if (furnitureInSet.SnapToWall)
                {
                    // Kitchen furniture takes its angle from the kitchen line it sits on rather
                    // than from the room outline.
                    if (kitchenFurniture.Contains(furnitureInSet.FurnitureType))
                        furnitureInSet.Rotation = SetKitchenRotationDirectly(set, furnitureInSet);
                    else
                    {
                        // Library plans fall back to the plain room boundary when the point is not
                        // on the outline that excludes the hallway.
                        if (!plan.Meta.FromLibrary)
                            furnitureInSet.Rotation = livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.FindRotationPerpVector(furnitureInSet.Point.ToIntPoint());
                        else
                        {
                            if (livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.Touches(furnitureInSet.Point.ToIntPoint()))
                                furnitureInSet.Rotation = livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.FindRotationPerpVector(furnitureInSet.Point.ToIntPoint());
                            else
                                furnitureInSet.Rotation = livingRoom.Boundary.FindRotationPerpVector(furnitureInSet.Point.ToIntPoint());
                        }
                    }
                }
            }
        }
        return setsSeatingFinal;

        // Checks every kitchen line of the set that touches the point, and every segment of it
        // that touches the point. The angle from unitY to that segment is turned by 90 degrees
        // with wrapping. The last match wins, and 0 is returned when nothing touches.
        static double SetKitchenRotationDirectly(FurnitureSet seatingSet, FurniturePoint point)
        {
            double rotation = 0;

            for (var i = 0; i < seatingSet.Polys.Count; i++)
            {
                if (kitchenLines.Contains(seatingSet.Polys[i].FurnitureType))
                    if (seatingSet.Polys[i].Polyline.Touches(point.Point.ToIntPoint()))
                        foreach (var line in seatingSet.Polys[i].Polyline.ExplodeToLines())
                            if (line.Touches(point.Point.ToIntPoint()))
                            {
                                var vector = line.ToVector();
                                rotation = Rotate90Wrap(AngleBetweenPositive(unitY, vector));
                            }
            }
            return rotation;
        }
        // Returns the smallest distance from any segment centroid of the given lines to the facade
        // lines, or 0 for an empty list.
        static double KitchenFacadeDistance(Room room, List<FurnitureLine> poly)
        {
            return poly.Any()
                ? poly
                    .SelectMany(l => l.Polyline.ExplodeToLines())
                    .Min(l => CPDistanceLines(room.Facade.PolylinesToLines(),
                        l.Centroid()))
                : 0;
        }
    }

    /// <summary>
    /// Copies the enriched points in order. After point i it inserts the candidate when i equals
    /// segmentIndex, and each earlier kitchen start whose first tuple item equals i. Inserted
    /// points are sorted by distance from point i so they follow the segment direction. A point
    /// that coincides with point i is not duplicated; instead the existing input object gets its
    /// Candidate or Kitchen flag set, so these flags persist on the caller's list.
    /// </summary>
    public static List<EnrichedPoint> CreatePointsOfInterestKitchen(LivingRoom livingRoom, IntPoint candidate, int segmentIndex,
        IEnumerable<Tuple<int, int, IntPoint>> prevPoints, List<EnrichedPoint> enrichedPoints)
    {
        var enrichedPointsModified = new List<EnrichedPoint>();
        for (var i = 0; i < enrichedPoints.Count; i++)
        {
            enrichedPointsModified.Add(enrichedPoints[i]);

            var insertedPoints = new List<EnrichedPoint>();

            if (i == segmentIndex)
            {
                if (candidate.SamePoint(enrichedPoints[i].Point))
                    enrichedPoints[i].Candidate = true;
                else
                {
                    // The new candidate point gets its wall flags from the room geometry, with the
                    // last three constructor flags false.
                    insertedPoints.Add(new EnrichedPoint(candidate, livingRoom.Facade.Any(f => f.Touches(candidate)),
                        livingRoom.BackWall.Any(f => f.Touches(candidate)), livingRoom.Boundary.Touches(candidate),
                        false, false, false) { Candidate = true });
                }
            }
           
            foreach (var (startIndex, _, startPoint) in prevPoints)
            {
                if (startIndex == i)
                    if (startPoint.SamePoint(enrichedPoints[i].Point))
                        enrichedPoints[i].Kitchen = true;
                    else
                    {
                        // Earlier kitchen starts are created with the last constructor flag true,
                        // matching the Kitchen flag set on a coincident existing point.
                        insertedPoints.Add(new EnrichedPoint(startPoint,
                            livingRoom.Facade.Any(f =>
                                f.Touches(startPoint)),
                            livingRoom.BackWall.Any(f =>
                                f.Touches(startPoint)),
                            livingRoom.Boundary.Touches(startPoint),
                            false, false, true));
                        
                    }              
            }

            var sorted = insertedPoints.OrderBy(f => Distance(f.Point, enrichedPoints[i].Point));
            enrichedPointsModified.AddRange(sorted);
        }

        return enrichedPointsModified;
    }

    /// <summary>
    /// Builds the point list with the candidate and picks the feature vectors in a window from
    /// index - offset1D to index + offset1D around the candidate. It returns them feature-major, so
    /// feature i of window entry j lands at i × 2 × offset1D + j. First throws if no point is
    /// flagged as the candidate.
    /// </summary>
    public static double[] CreateCore(LivingRoom livingRoom, int offset1D, IntPoint candidate, int integratedLineIndex,
        IEnumerable<Tuple<int, int, IntPoint>> prevPoints, List<EnrichedPoint> enrichedPoints, bool normalize,
        Random? random = null)
    {
        var listPoints = CreatePointsOfInterestKitchen(livingRoom, candidate, integratedLineIndex, prevPoints, enrichedPoints);

        var pointFeatures = new CircularArray<double[]>();

        for (var j = 0; j < listPoints.Count; j++)
        {
            var features = CreatePointFeatures(livingRoom, listPoints, j, normalize, random);
            pointFeatures.Add(features);
        }

        var index = listPoints.IndexOf(listPoints.First(p => p.Candidate));
        // The Candidate flag is reset because it may sit on an object from the caller's
        // enrichedPoints, which later calls reuse.
        listPoints[index].Candidate = false;
        var subset = pointFeatures.GetSubArray(index - offset1D, index + offset1D).ToArray();
        var flattened = new double[subset.Length * subset[0].Length];
        // The 8 here matches the feature count produced by CreatePointFeatures.
        for (var i = 0; i < 8; i++)
        {
            for (var j = 0; j < subset.Length; j++)
            {
                flattened[i * offset1D * 2 + j] = subset[j][i];
            }
            
        }

        return flattened;
}

    /// <summary>
    /// For each vertex of BoundaryWithNonRoomWalls, adds the vertex and then any entrance points on
    /// the segment to the next vertex, ordered by distance from that vertex. The list therefore
    /// runs along the outline, including its closing segment via Next.
    /// </summary>
    public static List<EnrichedPoint> GetEnrichedPoints(Plan plan, LivingRoom livingRoom, int roomIndex)
    {
        var livingRoomPoints = plan.FindAllEntrancePointsOnRoom(roomIndex);
        var boundaries = livingRoom.LivingRepresentation!.BoundaryWithNonRoomWalls.Points;

        var allPoints = new List<EnrichedPoint>();

        for (var i = 0; i < boundaries.Length; i++)
        {
            var boundaryPoint = boundaries[i];
            var p = new EnrichedPoint(boundaryPoint, livingRoom.Facade.Any(f => f.Touches(boundaryPoint)),
                livingRoom.BackWall.Any(f => f.Touches(boundaryPoint)),
                livingRoom.Boundary.Touches(boundaryPoint), false,
                livingRoom.LivingRepresentation!.BoundaryWithNonRoomWalls.ConvexCorner(i), false);
            allPoints.Add(p);

            var doorPoints = new List<EnrichedPoint>();
            var segment = new PFLine(boundaries[i], boundaries.Next(i));
            var points = livingRoomPoints.Where(l => segment.Touches(l.ToIntPoint()))
                .OrderBy(x => x.Distance(boundaryPoint))
                .Select(l => l.ToIntPoint());
            foreach (var point in points)
            {
                // Door points are always flagged as on the boundary and never as on the facade;
                // their back-wall flag is checked from the geometry.
                doorPoints.Add(new EnrichedPoint(point, false, livingRoom.BackWall.Any(f => f.Touches(point)), true, true, false, false));
            }

            allPoints.AddRange(doorPoints);
        }

        return allPoints;
    }

    /// <summary>
    /// Produces eight values: convex corner, facade, back wall, touching a non-room wall, door,
    /// boundary, kitchen, and the scaled distance to the previous point in the list.
    /// </summary>
    public static double[] CreatePointFeatures(LivingRoom room, List<EnrichedPoint> points, int pointIndex, bool normalize,
        Random? random)
    {
        var p = points[pointIndex];

        var pointArray = new double[8];

        pointArray[0] = p.ConvexCorner ? 1 : 0;
        pointArray[1] = p.Facade ? 1 : 0;
        pointArray[2] = p.BackWall ? 1 : 0;
        pointArray[3] = room.NonRoomWall.Any(l => l.Touches(p.Point)) ? 1 : 0;
        pointArray[4] = p.Door ? 1 : 0;
        pointArray[5] = p.Boundary ? 1 : 0;
        pointArray[6] = p.Kitchen ? 1 : 0;
        var dist = p.Point.Distance(points.Prev(pointIndex).Point);
        if (!normalize)
        {
            const double rang = 0.1;
            // The jitter factor lies in [0.95, 1.05), since the bracket reduces to rang; random
            // must be supplied whenever normalize is false.
            var jitter = 0.95 + random.NextDouble() * (0.95 + rang - 0.95);
            dist *= jitter;
        }
        // The distance is capped at 8000 and mapped to 0–255. Example: 2000 gives 63.75, which
        // rounds to 64, or about 0.251 after normalizing; with a jitter of 1.02 it becomes 2040
        // and rounds to 65.
        pointArray[7] = Math.Round(Math.Min(dist, 8000) / 8000 * 255);
        if (normalize)
            pointArray[7] /= 255;

        return pointArray;
    }
}
