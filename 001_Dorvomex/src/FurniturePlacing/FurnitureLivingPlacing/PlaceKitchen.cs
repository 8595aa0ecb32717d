/*
 * Proposes kitchen runs along the walls of a living room and turns each one into a furniture set.
 * Compute works geometrically: KitchenPolylines cuts the boundary edges around doors and virtual
 * entrances, and DearbornPreference removes the zone around the seating point. Short and shallow
 * stretches are then dropped, the rest are ranked by facade and seating distance, and
 * FilterCandidates trims long lines or joins short ones into corners before PlaceKitchenFurniture
 * places items. ComputeNN instead scores sample points on the boundary with a neural network held
 * in a static field, picks two end points and takes the boundary between them. Both paths wrap
 * each result in a FurnitureSet with kitchen lines and no corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using ML.NeuralNetwork;
using Utils;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.DrawingPlan;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Dorvomex.Furnishing.FurniturePlacing.FurnitureLivingPlacing;
using Dorvomex.Settings;
using Common = Utils.Common;
using Matrix = Utils.Matrix;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing
{
    public static class PlaceKitchen
    {
        /// <summary>
        /// Deserialized once, when the class is first used, and shared by every ComputeNN call. It
        /// is fed an "image" and a "meta" matrix, and the first value of its first output is read
        /// as a score.
        /// </summary>
        private static NeuralNetwork nn = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + "living_furnisher.json", true);

        /// <summary>
        /// Returns one furniture set per surviving candidate, in the order FilterCandidates keeps
        /// them; an empty list means no wall stretch passed the filters. The room at livingIndex
        /// must be a LivingRoom, otherwise living is null and the first member access throws.
        /// </summary>
        public static List<FurnitureSet> Compute(Plan plan, int livingIndex, FurniturePoint seatingPoint)
        {
            var living = plan.Rooms[livingIndex] as LivingRoom;
            var doors = plan.DoorsOnRoom(livingIndex);
            var allVirtualEntrances = living.LivingRepresentation.VirtualEntrances;
            var virtualEntrances = KitchenPolylines(living.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls, doors.ToList(), allVirtualEntrances);
            // The order matters: the seating zone is cut away first, then KeepLongLines applies
            // its 1400 threshold, then FilterLines checks depth, and the sort fixes the order in
            // which candidates are furnished.
            var candidates = SortByFacadeAndSeatingDistance(FilterLines(Geo.KeepLongLines(
                DearbornPreference(plan, livingIndex, virtualEntrances, seatingPoint), 1400), living), living, seatingPoint.Point.ToIntPoint());
            var kitchenCandidates = FilterCandidates(candidates, plan.Rooms[livingIndex],
                living.FurnitureDesigner.Estimator);
            List<FurnitureSet> sets = new List<FurnitureSet>();
            foreach (List<PFPolyline> candidate in kitchenCandidates)
            {
                // Each candidate list holds exactly one polyline, either a straight run or a
                // two-segment corner.
                List<FurniturePoint> points = PlaceKitchenFurniture.Compute(plan.Boundary, living, candidate);
                List<FurnitureLine> lines = new List<FurnitureLine>();
                foreach (PFPolyline poly in candidate)
                {
                    lines.Add(new FurnitureLine(poly, FurnitureType.Kitchen));
                }
                sets.Add(new FurnitureSet(points, lines, new List<FurnitureCorner>()));
            }
            return sets;
        }

        public static List<FurnitureSet> ComputeNN(Plan plan, int livingIndex, FurniturePoint seatingPoint)
        {
            // Six slots give the 12 by 8 feature matrix built below.
            int NN_FURNITURE_LENGTH = 6;
            LivingRoom living = plan.Rooms[livingIndex] as LivingRoom;
            List<Tuple<int, int, IntPoint>> topLines = new List<Tuple<int, int, IntPoint>>();
            List<EnrichedPoint> allpoints = PlaceFurnitureLiving.GetEnrichedPoints(plan, living, livingIndex);
            // Two passes pick the two ends of the kitchen, pass 0 with meta 0 and pass 1 with meta
            // 1. topLines is handed to CreateCore, so the second pass sees the point chosen by the
            // first.
            for (int idx = 0; idx < 2; idx++)
            {
                int meta;
                if (idx == 1) meta = 1;
                else meta = 0;
                List<Tuple<int, int, IntPoint, double>> probabilities = new List<Tuple<int, int, IntPoint, double>>();
                for (int line = 0; line < allpoints.Count; line++)
                {
                    // Takes the boundary edge from point line to the next one, wrapping to the
                    // first for the last, divided by a length of 800, and scores every sample
                    // point on it.
                    List<IntPoint> pts = new PFLine(allpoints[line].Point, Common.Next(allpoints, line).Point).DivideByLength(800).ToList();
                    for (int pos = 0; pos < pts.Count; pos++)
                    {
                        IntPoint pt = pts[pos];
                        var features = PlaceFurnitureLiving.CreateCore(living, NN_FURNITURE_LENGTH, pt, line, topLines, allpoints, true);
                        Matrix input = new Matrix(features, new int[] { NN_FURNITURE_LENGTH * 2, 8 });
                        Matrix metaInput = new Matrix(new double[] { meta }, new int[] { 1 });
                        var output = nn.PassForward(new Dictionary<string, Matrix>() { { "image", input }, { "meta", metaInput } });
                        double prob = output.First().Value.Values[0];
                        probabilities.Add(Tuple.Create(line, pos, pt, prob));
                    }
                }
                // First throws on an empty list, so the room needs at least one sample point.
                Tuple<int, int, IntPoint, double> best = probabilities.OrderByDescending(sample => sample.Item4).First(); // (line, position, point, probability)
                topLines.Add(Tuple.Create(best.Item1, best.Item2, best.Item3));
            }
            Tuple<int, int, IntPoint> first = topLines[0];
            Tuple<int, int, IntPoint> second = topLines[1];
            List<IntPoint> newKitchen = new List<IntPoint>() { first.Item3 };
            // Walks the boundary vertices from after the first pick's edge up to the start of the
            // second pick's edge, wrapping past the end when the first index is larger. With 6
            // points, first on edge 4 and second on edge 1 gives vertices 5, 0, 1, while first on
            // 1 and second on 4 gives 2, 3, 4; equal indices add no vertex.
            if (first.Item1 > second.Item1)
            {
                for (int z = first.Item1 + 1; z < allpoints.Count; z++)
                {
                    newKitchen.Add(allpoints[z].Point);
                }
                for (int z = 0; z <= second.Item1; z++)
                {
                    newKitchen.Add(allpoints[z].Point);
                }
            }
            else
            {
                for (int z = first.Item1 + 1; z <= second.Item1; z++)
                {
                    newKitchen.Add(allpoints[z].Point);
                }
            }
            newKitchen.Add(second.Item3);
            PFPolyline candidate = new PFPolyline(newKitchen);
            candidate.Simplify();
            // A single hypothesis, so the loop below runs once and the result holds one set.
            List<List<PFPolyline>> hypotheses = new List<List<PFPolyline>>() { new List<PFPolyline>() { candidate } };
            List<FurnitureSet> finalHypothesis = new List<FurnitureSet>();
            foreach (List<PFPolyline> candidate2 in hypotheses)
            {
                List<FurniturePoint> points = PlaceKitchenFurniture.Compute(plan.Boundary, living, candidate2);
                List<FurnitureLine> lines = new List<FurnitureLine>();
                foreach (PFPolyline poly in candidate2)
                {
                    lines.Add(new FurnitureLine(poly, FurnitureType.Kitchen));
                }
                finalHypothesis.Add(new FurnitureSet(points, lines, new List<FurnitureCorner>()));
            }
            return finalHypothesis;
        }

        /// <summary>
        /// Keeps a line only if the room is deep enough in front of it. InternalRayDist is taken
        /// from the points at 25% and 75% of its length; the smaller must exceed 1600 and the
        /// larger 2000, or 2400 when the area divided by 1e6 is 50 or more. Depths of 1800 and 2100
        /// pass in a room with area 40e6 but fail in one with area 60e6.
        /// </summary>
        private static IEnumerable<PFLine> FilterLines(IEnumerable<PFLine> lines, LivingRoom living)
        {
            double area = living.Boundary.Area();
            double minThreshold = 1600;
            double maxThreshold = area / 1e6 < 50 ? 2000 : 2400;
            foreach (PFLine poly in lines)
            {
                IntPoint test1 = poly.PointOnRelativeLength(0.25);
                IntPoint test2 = poly.PointOnRelativeLength(0.75);
                double dist1 = living.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.InternalRayDist(test1);
                double dist2 = living.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.InternalRayDist(test2);
                double minDist = Math.Min(dist1, dist2);
                double maxDist = Math.Max(dist1, dist2);
                // Negated greater-than comparisons, so a NaN distance also rejects the line.
                if (!(minDist > minThreshold) || !(maxDist > maxThreshold))
                {
                    continue;
                }
                yield return poly;
            }
        }

        /// <summary>
        /// Each candidate gives at most one polyline in its own list. Lines of at least
        /// FilterLength(KitchenLength) are kept, and they are trimmed when longer than
        /// KitchenLength + 1300 capped at 5500. Shorter lines survive only if they join a later
        /// line into a corner longer than KitchenLengthCorner - 1200, with the joined length capped
        /// at KitchenLengthCorner. Every kept polyline is then oriented by
        /// AlignWithBoundaryKitchen.
        /// </summary>
        private static List<List<PFPolyline>> FilterCandidates(List<PFLine> candidates, Room living, Estimator estimator)
        {
            double kitchenLength = estimator.KitchenLength;
            double minimumLength = FilterLength(kitchenLength);

            List<List<PFPolyline>> returnList = new List<List<PFPolyline>>();
            for (int i = 0; i < candidates.Count; i++)
            {
                double length = candidates[i].Length();
                List<PFPolyline> currentPair = new List<PFPolyline>();
                if (length >= minimumLength)
                {
                    // With KitchenLength 3600, the minimum is 2700 and the trim threshold is 4900.
                    // A 5200 line is cut to 3600, while a 4000 line is kept as it is.
                    if (length > Math.Min(kitchenLength + 1300, 5500))
                    {
                        // This overload changes candidates[i] itself and returns it.
                        PFLine newLine = ConnectAllowedLine(living, candidates[i], kitchenLength);
                        currentPair.Add(new PFPolyline(newLine.Points));
                    }
                    else
                    {
                        currentPair.Add(new PFPolyline(candidates[i].Points));
                    }
                }
                else
                {
                    var connection = ConnectAllowedLine(living, candidates, i,
                        estimator.KitchenLengthCorner,
                        estimator.KitchenLengthCorner - 600 - 600);
                    if (connection.Item3)
                    {
                        currentPair.Add(connection.Item1);
                    }
                }
                if (currentPair.Count > 0)
                {
                    returnList.Add(currentPair);
                }
            }

            for (int j = 0; j < returnList.Count; j++)
            {
                List<PFPolyline> pol = returnList[j];
                for (int i = 0; i < pol.Count; i++)
                {
                    AlignWithBoundaryKitchen(pol[i], living.Boundary);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Orients the polyline by its first segment whose points at lengths 2 and 5 both touch the
        /// boundary. If the boundary's Evaluate value falls from the first probe to the second, the
        /// whole polyline is reversed. Later segments are not examined, and a polyline with no such
        /// segment is left unchanged.
        /// </summary>
        private static void AlignWithBoundaryKitchen(PFPolyline poly, PFPolygon boundary)
        {
            PFLine[] lines = poly.ExplodeToLines();
            foreach (PFLine line in lines)
            {
                IntPoint r1 = line.PointOnAbsoluteLength(2);
                IntPoint r2 = line.PointOnAbsoluteLength(5);
                if (!boundary.Touches(r1) || !boundary.Touches(r2))
                {
                    continue;
                }
                double dist1 = boundary.Evaluate(r1);
                double dist2 = boundary.Evaluate(r2);
                if (dist2 < dist1)
                {
                    poly.Reverse();
                }
                break;
            }
        }

        /// <summary>
        /// Gives the minimum length a straight line needs for a requested kitchen length: 2800
        /// gives 2500, 2200 gives the floor of 2000, 3200 gives 2600, 4000 gives 3100 and 5000
        /// gives 3600.
        /// </summary>
        private static double FilterLength(double length)
        {
            if (length < 3000)
            {
                return Math.Max(2000, length - 300);
            }
            if (length < 3500)
            {
                return length - 600;
            }
            if (length < 4500)
            {
                return length - 600 - 300;
            }
            return length - 600 - 800;
        }

        /// <summary>
        /// Tries to join the line at start with each later line it connects to into a corner; lines
        /// before start are never tried. When no pair qualifies it returns the start line, index 0
        /// and false. Otherwise it returns the joined polyline whose partner lies nearest the back
        /// wall, with that partner's index and true.
        /// </summary>
        private static Tuple<PFPolyline, int, bool> ConnectAllowedLine(Room living, List<PFLine> lines, int start, double maxLength, double minLength)
        {
            PFLine startLine = lines[start];
            List<Tuple<PFPolyline, int, bool>> connectionResults = new List<Tuple<PFPolyline, int, bool>>();
            if (lines.Count > 1)
            {
                for (int end = start + 1; end < lines.Count; end++)
                {
                    Tuple<bool, int, int> touches = startLine.ConnectsToOtherLine(lines[end]);
                    double totalLength = startLine.Length() + lines[end].Length();
                    if (!touches.Item1 || !(totalLength > minLength))
                    {
                        continue;
                    }
                    // Pairs are skipped if they meet at an outer corner of the room boundary, or
                    // if the angle between their directions is a multiple of pi, which means
                    // parallel or opposite.
                    if (living.Boundary
                            .OuterCorner(living.Boundary.IndexClosestPoint(startLine.Points[touches.Item2])) ||
                        Common.EqualDoubles(
                            (Geo.AngleBetween(startLine.ToVector(), lines[end].ToVector()) % Math.PI), 0))
                    {
                        continue;
                    }
                    PFLine joinedLine = lines[end].DeepCopy();
                    // Two 3000 lines with maxLength 5000 give a total of 6000 against a max of
                    // 5000, so 1000 is cut from the partner copy.
                    double max = Math.Min(maxLength, 5500);
                    if (totalLength > max)
                    {
                        // Shortens a copy of the joined line at its far end so the two together
                        // reach at most the allowed length; the candidate itself stays whole.
                        joinedLine.ExtendOneSide(-Convert.ToInt64(Math.Round(totalLength - max)), touches.Item3 == 1);
                    }
                    var joined = Geo.RandomlyJoinLines(new List<PFLine>() { startLine, joinedLine });
                    var poly = joined[0];
                    poly.AlignWithPolygon(living.Boundary);
                    connectionResults.Add(Tuple.Create(poly, end, true));
                }
            }
            if (connectionResults.Count == 0)
            {
                return Tuple.Create(new PFPolyline(startLine.Points), 0, false);
            }

            // Ranks by the distance of the partner line's centroid to the back wall, not the
            // distance of the joined polyline.
            return connectionResults.OrderBy(c =>
                Geo.CPDistancePolylines(living.BackWall, lines[c.Item2].Centroid())).FirstOrDefault();
        }
        
        /// <summary>
        /// Cuts a too-long straight line in place down to min(maxLength, 5000). The caller only
        /// uses it when the length exceeds min(maxLength + 1300, 5500), which is always above this
        /// cap, so the amount is a cut and never a lengthening. With length 5200 and maxLength
        /// 3600, 1600 is removed.
        /// </summary>
        private static PFLine ConnectAllowedLine(Room living, PFLine line, double maxLength)
        {
            double max = Math.Min(maxLength, 5000);
            bool validStart = line.Start().ToPFPoint().Same(living.Boundary.Points[
                living.Boundary.IndexClosestPoint(line.Start())].ToPFPoint());
            bool validEnd = line.End().ToPFPoint().Same(living.Boundary.Points[
                living.Boundary.IndexClosestPoint(line.End())].ToPFPoint());
            // When exactly one end coincides with its closest boundary vertex, only the other
            // end's Extend parameter gets the cut. When both or neither coincide, the side is
            // chosen by comparing the facade distances of the two ends.
            if (validStart && !validEnd)
            {
                line.Extend(0, -Convert.ToInt64(Math.Round(line.Length() - max)));
            }
            else if (!validStart && validEnd)
            {
                line.Extend(-Convert.ToInt64(Math.Round(line.Length() - max)), 0);
            }
            else
            {
                double dist1 = Geo.CPDistanceLines(Geo.PolylinesToLines(living.Facade), line.Start());
                double dist2 = Geo.CPDistanceLines(Geo.PolylinesToLines(living.Facade), line.End());

                line.ExtendOneSide(-Convert.ToInt64(Math.Round(line.Length() - max)), dist1 <= dist2);
            }
            return line;
        }

        /// <summary>
        /// Weight is facade distance / 10000 plus 2.2 times seating distance / 10000, both measured
        /// from the line centroid. Distances of 3000 to the facade and 5000 to the seat give 0.3 +
        /// 1.1 = 1.4.
        /// </summary>
        private static List<PFLine> SortByFacadeAndSeatingDistance(IEnumerable<PFLine> candidates, Room living, IntPoint seatingPoint)
        {
            PFLine[] lines = candidates.ToArray();
            double[] weights = new double[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                weights[i] = 0;
                double distToFacade = Geo.CPDistanceLines(Geo.PolylinesToLines(living.Facade), lines[i].Centroid());
                weights[i] += distToFacade / 10000;
                double distToSeating = Geo.Distance(lines[i].Centroid(), seatingPoint);
                weights[i] += (distToSeating / 10000) * 2.2;
            }
            return Common.SortListByOtherList(lines, weights, true);
        }

        /// <summary>
        /// Lines that do not pass through the seating point lose the part inside the Dearborn
        /// polygon. Lines that do pass through it are split at the point instead, and the polygon
        /// is not applied to them.
        /// </summary>
        private static List<PFLine> DearbornPreference(Plan plan, int roomIndex, List<PFLine> lines, FurniturePoint seatingPoint)
        {
            PFPolygon exclusion = Dearborn(plan, roomIndex, seatingPoint);
            // The clearance is the seating furniture's width plus 2000, and half of it is kept
            // free on each side of the point.
            long clearance = FurnitureWidthLong(seatingPoint) + 2000;
            List<PFLine> result = new List<PFLine>();
            foreach (PFLine line in lines)
            {
                if (!line.Touches(seatingPoint.Point.ToIntPoint()))
                {
                    List<PFLine> remaining = line.Difference(exclusion);
                    result.AddRange(remaining);
                    continue;
                }
                // With a width of 2000 the half clearance is 2000. On a 5000 line with the seat
                // 3000 from its start, the part before is cut to 1000, and the 2000 part after is
                // dropped because it is not longer than 2000.
                PFLine before = new PFLine(line.Start(), seatingPoint.Point.ToIntPoint());
                if (before.Length() > clearance / 2)
                {
                    before.Extend(0, -clearance / 2);
                    result.Add(before);
                }
                PFLine after = new PFLine(seatingPoint.Point.ToIntPoint(), line.End());
                if (!(after.Length() > clearance / 2))
                {
                    continue;
                }
                after.Extend(-clearance / 2, 0);
                result.Add(after);
            }
            return result;
        }

        /// <summary>
        /// Width is the X extent of the bounding box of the library polylines for this furniture
        /// type.
        /// </summary>
        private static long FurnitureWidthLong(FurniturePoint point)
        {
            var polylines = FurnitureLibrary.GetFurniture(point.FurnitureType).Polylines;
            return new PFBoundingBox(polylines).DiffX();
        }

        /// <summary>
        /// Builds the seating furniture's bounding box, mirrored when the point is mirrored, and
        /// shifts it in Y by half a wall width. The interior wall width is used when the point is
        /// off the plan boundary, and the exterior width when it is on it. The box is then grown by
        /// 1300 on the far Y side and on both X sides, placed at the point and turned perpendicular
        /// to the room boundary there.
        /// </summary>
        private static PFPolygon Dearborn(Plan plan, int roomIndex, FurniturePoint seatingPoint)
        {
            Room room = plan.Rooms[roomIndex];
            PFBoundingBox box = new PFBoundingBox(FurnitureLibrary.GetFurniture(seatingPoint.FurnitureType).Polylines);
            if (seatingPoint.Mirrored)
            {
                box.MirrorYZ();
            }
            long wallOffset = ((!plan.Boundary.Touches(seatingPoint.Point.ToIntPoint()))
                ? CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior()
                : CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
            box.Y.Va += wallOffset;
            box.Y.Vb += wallOffset;
            long clearance = 1300L;
            box.Y.Vb += clearance;
            box.X.Va -= clearance;
            box.X.Vb += clearance;
            PFPolygon polygon = box.ToPolygon();
            polygon.Translate(seatingPoint.Point.ToIntPoint());
            polygon.Rotate(seatingPoint.Point.ToIntPoint(), room.Boundary.FindRotationPerpVector(seatingPoint.Point.ToIntPoint()));
            return polygon;
        }

        /// <summary>
        /// The boundary is put in counter-clockwise order first, so edge directions are consistent
        /// for the same-direction test at the end. Each edge minus the virtual entrances is then
        /// cut around the doors it touches, and the pieces lose the door and entrance exclusion
        /// zones.
        /// </summary>
        private static List<PFLine> KitchenPolylines(PFPolygon kitchenBoundary, List<DoorPoint> doors,
            List<PFLine> virtualEntrances)
        {
            kitchenBoundary.MakeCCW();
            List<DoorPoint> validDoors = doors.Where(i => i != null).ToList();
            PFLine[] lines = kitchenBoundary.ExplodeToLines();
            List<PFLine> normalKitchen = new List<PFLine>();
            foreach (PFLine line in lines)
            {
                normalKitchen.AddRange(line.AxisAlignedDifference(virtualEntrances));
            }
            List<PFLine> linesBetweenDoors = new List<PFLine>();
            // Gap left free on each side of a door along the wall: half the door width plus 300.
            long space = Furniture.doorWidths[FurnitureType.Door] / 2 + 300;
            for (int i = 0; i < normalKitchen.Count; i++)
            {
                List<double> dists = new List<double>();
                List<int> doorLine = new List<int>();
                for (int j = 0; j < validDoors.Count; j++)
                {
                    if (validDoors[j] != null && normalKitchen[i].Touches(validDoors[j].Point.ToIntPoint()))
                    {
                        doorLine.Add(j);
                        dists.Add(Geo.Distance(normalKitchen[i].Start(), validDoors[j].Point.ToIntPoint()));
                    }
                }

                // Sorting by distance from the edge start processes the doors in order along the
                // edge. The piece before the first door, the pieces between doors and the piece
                // after the last door each lose the space gap at their door ends. A piece is kept
                // only if it is longer than that gap, or twice the gap between two doors.
                doorLine = Common.SortListByOtherList(doorLine, dists);
                if (doorLine.Count > 0)
                {
                    // Example with a space of 750: on a 6000 edge with one door at 2000, the first
                    // piece becomes 1250 and the last becomes 3250.
                    PFLine first = new PFLine(normalKitchen[i].Start(), validDoors[doorLine.First()].Point.ToIntPoint());
                    if (first.Length() > space)
                    {
                        first.Extend(0, -space);
                        linesBetweenDoors.Add(first);
                    }

                    for (int j = 0; j < doorLine.Count - 1; j++)
                    {
                        PFLine intermediate = new PFLine(validDoors[doorLine[j]].Point.ToIntPoint(),
                            validDoors[doorLine[j + 1]].Point.ToIntPoint());
                        if (intermediate.Length() > space * 2)
                        {
                            intermediate.Extend(-space, -space);
                            linesBetweenDoors.Add(intermediate);
                        }
                    }

                    PFLine last = new PFLine(validDoors[doorLine.Last()].Point.ToIntPoint(),
                        normalKitchen[i].End());
                    if (last.Length() > space)
                    {
                        last.Extend(-space, 0);
                        linesBetweenDoors.Add(last);
                    }
                }
                else
                {
                    linesBetweenDoors.Add(normalKitchen[i]);
                }
            }

            // Each door gets a rectangle widthDoorCutterKitchen wide, reaching from 10 to 1210
            // into the room and turned perpendicular to the boundary. It is tagged with every
            // boundary edge the door touches, so a door on a vertex adds two entries.
            List<Tuple<PFPolygon, int>> doorExclusions = new List<Tuple<PFPolygon, int>>();
            foreach (DoorPoint door in validDoors)
            {
                PFPolygon exclusionZone = Geo.RectangleTwoPoint(
                    new IntPoint(-Furnish.widthDoorCutterKitchen / 2, 10),
                    new IntPoint(Furnish.widthDoorCutterKitchen / 2, 1200 + 10));
                exclusionZone.Translate(door.Point.ToIntPoint());
                exclusionZone.Rotate(door.Point.ToIntPoint(),
                    kitchenBoundary.FindRotationPerpVector(door.Point.ToIntPoint()));
                exclusionZone.MakeCCW();
                for (int k = 0; k < lines.Length; k++)
                {
                    if (lines[k].Touches(door.Point.ToIntPoint()))
                    {
                        doorExclusions.Add(Tuple.Create(exclusionZone, k));
                    }
                }
            }

            // Each virtual entrance gets a quadrilateral built from an offset of 10, stretched by
            // 690 at both ends, and a second offset 1210 further in. It is tagged with the
            // boundary segment closest to the entrance centroid.
            foreach (PFLine entrance in virtualEntrances)
            {
                entrance.AlignWithPolygon(kitchenBoundary);
                PFLine k1 = entrance.Offset(10); // 10 can be any number small enough not to be relevant but larger than 4.
                k1.Extend(700 - 10, 700 - 10);
                PFLine k2 = k1.Offset(1200 + 10);
                PFPolygon exclusionZone2 = new PFPolygon(new List<IntPoint>
                {
                    k1.Start(), k1.End(), k2.End(), k2.Start()
                });
                exclusionZone2.MakeCCW();
                int borderingWall = kitchenBoundary.ClosestSegmentIndex(entrance.Centroid());
                doorExclusions.Add(Tuple.Create(exclusionZone2, borderingWall));
            }

            List<PFLine> finalKitchen = new List<PFLine>();
            foreach (PFLine finalCandidate in linesBetweenDoors)
            {
                List<PFPolygon> exclusionsInLine = new List<PFPolygon>();
                IntPoint direction = finalCandidate.ToVector();
                foreach (Tuple<PFPolygon, int> exclusion in doorExclusions)
                {
                    IntPoint doorDirection = lines[exclusion.Item2].ToVector();
                    // A zone is not applied to lines running in the same direction as its tagged
                    // wall, so it does not cut the runs along the wall it belongs to.
                    if (!Common.EqualDoubles(Geo.AngleBetween(direction, doorDirection), 0))
                    {
                        exclusionsInLine.Add(exclusion.Item1);
                    }
                }

                List<PFLine> difference = finalCandidate.Difference(exclusionsInLine);
                finalKitchen.AddRange(difference);
            }

            return finalKitchen;
        }
    }
}
