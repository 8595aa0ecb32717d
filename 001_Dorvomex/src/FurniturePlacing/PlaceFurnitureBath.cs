/*
 * Proposes bathroom furnishing layouts for one room using two neural networks. A set classifier
 * reads a raster of the room and picks up to three likely component sets. For each set, components
 * are placed one by one: positions along candidate wall lines are scored by a second network,
 * which is fed features of the boundary points around each position plus a vector for set
 * membership and the current component. The best-scoring position that passes a bounding-box check
 * against walls, the door clearance and earlier pieces is kept. A set is yielded only when every
 * component is placed, and earlier placements feed the features of later ones, so component order
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Geometry;
using Utils;
using ClipperLib;
using ML.NeuralNetwork;
using Dorvomex.DoorPlacing;
using Dorvomex.DrawingPlan;
using Dorvomex.Furnishing.Entities;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing
{
    public static class PlaceFurnitureBath
    {
        /// <summary>
        /// Both networks are loaded once, when the class is first used, from the model directory
        /// given by HP.
        /// </summary>
        private static readonly NeuralNetwork NN =
            IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + "bath_furnisher.json", true);

        private static readonly NeuralNetwork SetClassifier =
            IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + "bath_set_classifier.json", true);

        /// <summary>
        /// Spacing of the positions tried along a wall line for components that can rotate.
        /// </summary>
        private const int step = 300;

        /// <summary>
        /// Links each candidate to all points in this room, then classifies each matching set and produces a list
        /// of the 5 candidates that have the highest predictions for each set.
        /// </summary>
        public static List<FurnitureSet> Compute(Plan plan, int roomIndex)
        {
            var room = plan.Rooms[roomIndex];
            // The entrance point is read later in IsAcceptable, so a room without one yields an
            // empty list instead of being searched.
            if (room.Entrance == null)
                return new List<FurnitureSet>();
            // ToList forces the lazy EnumerateSets, so every set is computed before returning.
            return EnumerateSets(plan, room, roomIndex).ToList();
        }

        /// <summary>
        /// Greedy search per feature set: component i is placed at the best acceptable position
        /// before component i+1 is tried, and a set is abandoned as soon as one component cannot be
        /// placed.
        /// </summary>
        private static IEnumerable<FurnitureSet> EnumerateSets(Plan plan, Room room, int roomIndex)
        {
            // Shifts used to re-score the three best positions of components at index 2 and later,
            // 100 units to either side along the same line.
            var steps = new[] { -100, 100 };
            // Number of neighbouring boundary points taken on each side of the candidate, which
            // makes the network image 12 features by 12 points.
            const int candidateCount = 6;
            var doorPoints = plan.FindEntrancePointsOnRoom(roomIndex);
            var candidates = CreateLineCandidates(plan, room, roomIndex);
            var featureSet = CreateFeatureSet(plan, room);
            foreach (var currentSet in featureSet)
            {
                // Placements chosen so far, as pairs of component index and point; these become
                // features for later components and are rebuilt into a set for every acceptability
                // check.
                var previousPoints = new List<Tuple<int, IntPoint>>();
                for (var i = 0; i < currentSet.Count; i++)
                {
                    var componentIndex = currentSet[i];
                    // Components at index 2 and later are tried at many offsets along a line;
                    // indices 0 and 1 are tried only 100 units from each end.
                    var possibleRotation = componentIndex >= 2;
                    var componentLength = (int) FurnitureLibrary.GetFurnitureWidth(FurnitureGroups.bathroomComponentOrder[componentIndex]);
                    var neuralNetInput = CreateNeuralNetInput(currentSet, i);

                    // Each entry holds the point, its score, the index of its candidate line and
                    // its offset along that line.
                    var candidatePoints = new List<Tuple<IntPoint, double, int, int>>();
                    for (var candidateIndex = 0; candidateIndex < candidates.Count; candidateIndex++)
                    {
                        var candidate = candidates[candidateIndex];
                        // A line is skipped only when it is more than 600 shorter than the
                        // component width; e.g. width 1700 rejects lines shorter than 1100.
                        if (candidate.Length() + 600d < componentLength) continue;
                        // Offsets come from Common.Steps between 100 and the line length with
                        // spacing step. For the other components, a 2000-long line gives just the
                        // offsets 100 and 1900.
                        var iterateOver = possibleRotation
                            ? Common.Steps(100, (int) candidate.Length(), step)
                            : new[] { 100, (int) Math.Round(candidate.Length()) - 100 };
                        foreach (var offset in iterateOver)
                        {
                            var candidatePoint = candidate.PointOnAbsoluteLength(offset);
                            var score = ComputeNeuralNetValue(plan, room, roomIndex, candidatePoint, previousPoints,
                                doorPoints, candidateCount, currentSet, i, neuralNetInput);
                            candidatePoints.Add(Tuple.Create(candidatePoint, score, candidateIndex, offset));
                        }
                    }

                    // No line was long enough for this component, so the set cannot be completed.
                    if (candidatePoints.None())
                        break;
                    if (possibleRotation)
                    {
                        // Only the three best coarse positions are refined, which limits the extra
                        // network passes to six.
                        var truncatedCandidates = candidatePoints.OrderByDescending(item => item.Item2).Take(3).ToList();
                        foreach (var item in truncatedCandidates)
                        {
                            foreach (var shift in steps)
                            {
                                var newCandidatePoint = candidates[item.Item3]
                                    .PointOnAbsoluteLength(item.Item4 + shift);
                                var shiftedScore = ComputeNeuralNetValue(plan, room, roomIndex, newCandidatePoint, previousPoints,
                                    doorPoints, candidateCount,
                                    currentSet, i, neuralNetInput);
                                // Shifted positions join the same pool, so they compete with the
                                // coarse ones in the final ranking.
                                candidatePoints.Add(Tuple.Create(
                                    newCandidatePoint,
                                    shiftedScore, item.Item3, item.Item4));
                            }
                        }
                    }
                    // Up to five positions are tried in descending score. Each one is appended
                    // tentatively, and the whole partial set is rebuilt so the new piece is tested
                    // against all earlier ones.
                    foreach (var pair in candidatePoints.OrderByDescending(a => a.Item2).Take(5))
                    {
                        previousPoints.Add(Tuple.Create(currentSet[i], pair.Item1));
                        var candidateSet = CreateFurnitureSet(room, previousPoints);
                        if (IsAcceptable(plan.Boundary, room, candidateSet))
                        {
                            // Both branches stop at the first acceptable position; only the last
                            // component also yields the finished set.
                            if (i == currentSet.Count - 1)
                            {
                                yield return candidateSet;
                                break;
                            }

                            break;
                        }

                        // Undoes the tentative append, so the next position is checked against the
                        // same earlier placements.
                        previousPoints.RemoveLast();
                    }

                    // There are exactly i+1 placements only when component i found an acceptable
                    // position; otherwise all five failed and the set is dropped.
                    if (previousPoints.Count != i + 1)
                        break;
                }
            }
        }

        /// <summary>
        /// Showers and baths become corner items built on a line to the nearest convex room corner;
        /// other components become points oriented by the boundary perpendicular at their position.
        /// No line items are produced.
        /// </summary>
        private static FurnitureSet CreateFurnitureSet(Room room, List<Tuple<int, IntPoint>> previouslyPlaced)
        {
            List<FurnitureCorner> corners = new List<FurnitureCorner>();
            List<FurniturePoint> points = new List<FurniturePoint>();
            foreach (var point in previouslyPlaced)
            {
                var furnitureType = FurnitureGroups.bathroomComponentOrder[point.Item1];
                if (furnitureType == FurnitureType.Shower || furnitureType == FurnitureType.Bath)
                {
                    var line = CreateLineToClosest(room, point.Item2);
                    // The flag is true when the line does not start on a boundary vertex. This
                    // happens when CreateLineToClosest made it start at the placed point, unless
                    // that point is itself a vertex.
                    corners.Add(new FurnitureCorner(line, furnitureType, !Geo.PointInCollection(room.Boundary.Points, line.Start())));
                }
                else
                {
                    points.Add(new FurniturePoint(point.Item2.ToPFPoint(),
                        furnitureType, false, room.Boundary.FindRotationPerpVector(point.Item2), true));
                }
            }
            return new FurnitureSet(points, new List<FurnitureLine>(), corners);
        }

        /// <summary>
        /// Meta input: seven flags for which component indices 0 to 6 occur in the set, then a
        /// one-hot of the current component over the whole component order. E.g. set [0,2,4] at i=1
        /// gives 1,0,1,0,1,0,0 followed by a one-hot at index 2.
        /// </summary>
        private static Matrix CreateNeuralNetInput(List<int> currentSet, int currentIndex)
        {
            var features = new List<double>();
            for (var component = 0; component < 7; component++)
                features.Add(currentSet.Any(i => i == component) ? 1 : 0);
            features.AddRange(Common.OneHot(currentSet[currentIndex],
                Enumerable.Range(0, FurnitureGroups.bathroomComponentOrder.Length).ToArray()));
            return new Matrix(features.ToArray(), new[] { features.Count });
        }

        /// <summary>
        /// Orients the line between the point and its nearest convex corner. Evaluate is sampled 5
        /// and 10 units from the point toward the corner; if the nearer sample is higher, the line
        /// runs from the corner to the point, otherwise from the point to the corner.
        /// </summary>
        private static PFLine CreateLineToClosest(Room room, IntPoint point)
        {
            var closest = Geo.ClosestPoint(point, room.Boundary.ConvexCorners().ToList());
            var direction = Geo.VectorTwoPoint(point, closest);
            var nearOffset = Geo.ScaleVectorToAbsoluteLength(direction, 5d);
            var farOffset = Geo.ScaleVectorToAbsoluteLength(direction, 10d);
            if (room.Boundary.Evaluate(Geo.TranslatePoint(point, nearOffset)) >
                room.Boundary.Evaluate(Geo.TranslatePoint(point, farOffset)))
                return new PFLine(closest, point);
            return new PFLine(point, closest);
        }

        /// <summary>
        /// Classifies if a given set of furniture are acceptable given
        /// that there are no problematic placement. For each poins,
        /// determine the rectangular area that may be occupied. Check
        /// whether the bounding boxes intersect each other or the walls.
        /// </summary>
        private static bool IsAcceptable(PFPolygon boundary, Room room, FurnitureSet furnitureSet)
        {
            // One box per placed item, followed by the door box, is collected so a single overlap
            // test covers every pair.
            var boundingBoxes = new List<PFBoundingBox>();
            foreach (var point in furnitureSet.Points)
            {
                var pointIntPoint = point.Point.ToIntPoint();
                var furnitureType = point.FurnitureType;
                var boundingBox = CreateBoundingBox(boundary, room, furnitureType, pointIntPoint);
                boundingBoxes.Add(boundingBox);
            }
            foreach (var point in furnitureSet.Corners)
            {
                // Corner items are turned into point items first, so they get boxes in the same
                // way as the other pieces.
                var conversion = DrawingPlan.Drawing.FurnitureCornerToFurniturePoint(room, point);
                var point2 = conversion.Point.ToIntPoint();
                var boundingBox2 = CreateBoundingBox(boundary, room, conversion.FurnitureType, point2);
                boundingBoxes.Add(boundingBox2);
            }
            var intersectsWalls = IntersectsWalls(boundingBoxes, room, boundary);
            var entrance = room.Entrance.Point.ToIntPoint();
            // The door clearance reaches 850 into the room when doors open inward for this room
            // function, otherwise half an interior wall plus 500; its half width is half the
            // standard door width.
            var doorBox = new PFBoundingBox(CustomSettingsPresenter.CustomSettings.InwardFacingDoor(room.RoomFunction)
                ? room.Boundary.PerpRectangleFromCenterline(entrance, 0, 850, Furniture.doorWidths[FurnitureType.Door] / 2)
                : room.Boundary.PerpRectangleFromCenterline(entrance, 0,
                    CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior() + 500,
                    Furniture.doorWidths[FurnitureType.Door] / 2));
            boundingBoxes.Add(doorBox);
            var boxesOverlap = Geo.BBIntersection(boundingBoxes);
            // Only point items must lie on the room boundary; corner items are checked through
            // their boxes alone.
            var pointsOnBoundary = furnitureSet.Points.All(i => room.Boundary.Touches(i.Point.ToIntPoint()));

            return !intersectsWalls && !boxesOverlap && pointsOnBoundary;
        }

        /// <summary>
        /// Builds the furniture shape at the origin and adds clearance polylines for toilets and
        /// sinks. It then moves the shape to the point, rotates it to the boundary perpendicular
        /// there, and pushes it off the wall by half a wall width, so the box covers the piece plus
        /// its use space.
        /// </summary>
        private static PFBoundingBox CreateBoundingBox(PFPolygon boundary, Room room, FurnitureType furnitureType, IntPoint point)
        {
            var furniture = FurnitureLibrary.GetFurniture(furnitureType, null);
            var width = (int) FurnitureLibrary.GetFurnitureWidth(furnitureType);
            var depth = (int) FurnitureLibrary.GetFurnitureDepth(furnitureType);
            if (furnitureType == FurnitureType.Toilet)
            {
                // Toilet clearance: a segment 130 past the front and a base segment widened by 140
                // on each side. E.g. width 400 and depth 700 give a box from x -340 to 340 and y 0
                // to 830 before it is moved.
                var i1 = new IntPoint(-width / 2, depth + 130);
                var i2 = new IntPoint(width / 2, depth + 130);
                var i3 = new IntPoint(-width / 2 - 140, 0);
                var i4 = new IntPoint(width / 2 + 140, 0);
                var hatch = new PFPolyline(new List<IntPoint> { i1, i2, i3, i4 });
                furniture.Polylines.Add(hatch);
            }
            else if (furnitureType == FurnitureType.Sink || furnitureType == FurnitureType.DoubleSink)
            {
                // Sinks get a clearance segment 250 past their depth across their full width.
                var i1 = new IntPoint(-width / 2, depth + 250);
                var i2 = new IntPoint(width / 2, depth + 250);
                var hatch = new PFPolyline(new List<IntPoint> { i1, i2 });
                furniture.Polylines.Add(hatch);
            }
            furniture.Translate(point);
            var rotationRef = room.Boundary.FindPerpVector(point);
            // Angle at the point between the +Y direction and the boundary perpendicular there;
            // the shape is rotated about its base point by this angle.
            var angle = Geo.Angle(point,
                new IntPoint(point.X, point.Y + 10),
                new IntPoint(point.X + rotationRef.X, point.Y + rotationRef.Y));
            furniture.Rotate(furniture.BasePoint.ToIntPoint(), angle);
            // Points on the plan's outer boundary sit against an exterior wall, so they shift by
            // half its width; all other points shift by half an interior wall.
            double translation = boundary.Touches(point) ?
                CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior() : 
                CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
            rotationRef = Geo.ScaleVectorToAbsoluteLength(rotationRef, translation);
            furniture.Translate(rotationRef);
            return new PFBoundingBox(furniture.Polylines);
        }

        /// <summary>
        /// Each box is offset by -10, taking the first resulting polygon, before testing against
        /// the room's internal space. Boxes that merely touch its edge are not counted as
        /// intersecting.
        /// </summary>
        private static bool IntersectsWalls(List<PFBoundingBox> polygons, Room room, PFPolygon boundary)
        {
            var innerBoundary = room.GetInternalSpacePolygon(boundary);
            foreach (var pf in polygons)
            {
                var polygonFromPfPoints = pf.ToPolygon().Offset(-10)[0];
                if (innerBoundary.Intersects(polygonFromPfPoints))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Classifies the raster of the room and returns the three most likely bath furnishing sets,
        /// each given as the indices of its components in the bathroom component order.
        /// </summary>
        /// <param name="plan">The plan containing the room</param>
        /// <param name="room">The room used to generate the raster</param>
        /// <returns>The list of all possible sets to place in the bath, each being an indexed object</returns>
        private static List<List<int>> CreateFeatureSet(Plan plan, Room room)
        {
            // The room raster is reshaped to 16 by 16 by 6 before it is passed to the classifier.
            var image = plan.Raster.CreateRoomRaster(room.Boundary, 1);
            image.Dimensions = new[] { 16, 16, 6 };
            var data = SetClassifier.PassForward(new Dictionary<string, Matrix> { { "image", image } }).Values.First().Values;
            // Output index i of the classifier refers to entry i of this set list. Unlike the
            // networks, the list is read from file on every call.
            var bathroomSetTypes =
                IO.DeserializedObjectFromFilePath<List<HashSet<FurnitureType>>>(
                    HP.modelDirectory + "bath_furnishing_sets.json", false);
            const int cutOff = 3;
            var indexedPredictions = data.Select((r, i) => Tuple.Create(r, i));
            // When the plan has no WC room, only sets containing a toilet are kept; the three
            // highest-scoring remaining sets are then taken.
            var wcPredictions =
                (plan.Rooms.Any(j => j.RoomFunction == "WC")
                    ? indexedPredictions
                    : indexedPredictions.Where(i => bathroomSetTypes[i.Item2].Contains(FurnitureType.Toilet)))
                    .OrderByDescending(i => i.Item1).Take(cutOff).Select(j => bathroomSetTypes[j.Item2]);

            List<List<int>> orderedFeatures = new List<List<int>>();
            foreach (var prediction in wcPredictions)
            {
                // Each set becomes ascending indices in the bathroom component order, which fixes
                // the order of placement. Sets holding a type absent from that order get index -1
                // and are dropped, so fewer than three sets may come back.
                var orderedPrediction = prediction.ToList()
                    .OrderBy(item => Common.FindIndex(FurnitureGroups.bathroomComponentOrder, i => i == item))
                    .Select(item => Common.FindIndex(FurnitureGroups.bathroomComponentOrder, i => i == item)).ToList();
                if (orderedPrediction.Contains(-1))
                    continue;
                orderedFeatures.Add(orderedPrediction);
            }
            return orderedFeatures;
        }

        private static double ComputeNeuralNetValue(Plan plan, Room room, int roomIndex,
            IntPoint candidatePoint, List<Tuple<int, IntPoint>> previouslyPlacePoints,
            IEnumerable<DoorPlacing.PlacePoint.DoorPoint> doorPoints, int candidateCount, List<int> componentOrder,
            int currentIndex, Matrix meta)
        {
            // Scores one position: the ordered boundary points including the candidate are built,
            // each gets 12 features, a window around the candidate is cut out, and the output for
            // the current component is returned.
            var points = CreatePointsOfInterest(plan, room, roomIndex, candidatePoint, previouslyPlacePoints);

            var pointFeatures = new CircularArray<double[]>();
            for (var i = 0; i < points.Count; i++)
            {
                var pointFeature = CreatePointFeatures(room, doorPoints,
                    previouslyPlacePoints, points, i, true);
                pointFeatures.Add(pointFeature);
            }

            // IndexOf takes the first point equal to the candidate, and the feature window is
            // centred there.
            var indexedPoint = points.IndexOf(candidatePoint);
            var image = FlattenFeatures(candidateCount, pointFeatures, indexedPoint);
            var inputs = new Dictionary<string, Matrix>
            {
                {"image", image},
                {"meta", meta}
            };
            return NN.PassForward(inputs).First().Value.Values[componentOrder[currentIndex]];
        }

        /// <summary>
        /// Walks the boundary vertices in order. After each vertex it inserts the door points, the
        /// non-room-wall points on the boundary, the candidate and the earlier placements that
        /// touch the edge with the same index, sorted by distance from that vertex.
        /// </summary>
        public static List<IntPoint> CreatePointsOfInterest(Plan plan, Room room, int roomIndex,
            IntPoint candidate, IEnumerable<Tuple<int, IntPoint>> prevPoints)
        {
            var points = new List<IntPoint>();
            var boundaryPoints = room.Boundary.Points;
            var pointsToTest =
                plan.FindEntrancePointsOnRoom(roomIndex).Select(i => i.Point.ToIntPoint()).ToList();
            pointsToTest.AddRange(
                room.NonRoomWall.SelectMany(j => j.Points).Where(k => room.Boundary.Touches(k)));
            pointsToTest.Add(candidate);
            pointsToTest.AddRange(prevPoints.Select(i => i.Item2));
            var boundaryLines = room.Boundary.ExplodeToLines();

            for (var i = 0; i < boundaryPoints.Length; i++)
            {
                points.Add(boundaryPoints[i]);
                var innerPoints = pointsToTest
                    .Where(j => boundaryLines[i].Touches(j))
                    .OrderBy(j => Geo.Distance(j, boundaryPoints[i]));
                points.AddRange(innerPoints);

            }

            return points;
        }

        public static double[] CreatePointFeatures(Room room,
            IEnumerable<DoorPlacing.PlacePoint.DoorPoint> doorPoints,
            IEnumerable<Tuple<int, IntPoint>> previouslyPlacePoints,
            List<IntPoint> points, int pointIndex, bool normalize)
        {
            var point = points[pointIndex];
            // Features 0 to 4 flag a convex corner (only when the point is a vertex), facade, back
            // wall, non-room wall and door. Features 5 to 9 flag an earlier placement of
            // components 0 to 4 at this point. Features 10 and 11 hold the distances to the
            // previous and next points.
            var pointFeatures = new double[12];
            var closestIndex = room.Boundary.IndexClosestPoint(point);
            if (room.Boundary.Points[closestIndex].Distance(point) < 0.00001)
                pointFeatures[0] = room.Boundary.ConvexCorner(closestIndex) ? 1 : 0;
            pointFeatures[1] = room.Facade.Any(a => a.Touches(point)) ? 1 : 0;
            pointFeatures[2] = room.BackWall.Any(a => a.Touches(point)) ? 1 : 0;
            pointFeatures[3] = room.NonRoomWall.Any(a => a.Touches(point)) ? 1 : 0;
            pointFeatures[4] = doorPoints.Any(a => a.Point.ToIntPoint().Distance(point) < 0.00001) ? 1 : 0;
            pointFeatures[5] = previouslyPlacePoints.Where(i => i.Item1 == 0)
                .Any(j => j.Item2.Distance(point) < 0.00001) ? 1 : 0;
            pointFeatures[6] = previouslyPlacePoints.Where(i => i.Item1 == 1)
                .Any(j => j.Item2.Distance(point) < 0.00001) ? 1 : 0;
            pointFeatures[7] = previouslyPlacePoints.Where(i => i.Item1 == 2)
                .Any(j => j.Item2.Distance(point) < 0.00001) ? 1 : 0;
            pointFeatures[8] = previouslyPlacePoints.Where(i => i.Item1 == 3)
                .Any(j => j.Item2.Distance(point) < 0.00001) ? 1 : 0;
            pointFeatures[9] = previouslyPlacePoints.Where(i => i.Item1 == 4)
                .Any(j => j.Item2.Distance(point) < 0.00001) ? 1 : 0;
            // Distances are capped at 4800 and scaled to 0 to 255. E.g. 2400 gives 127.5, which
            // rounds to 128, or about 0.502 after normalizing.
            pointFeatures[10] = Math.Round(Math.Min(point.Distance(points.Prev(pointIndex)), 4800) / 4800 * 255);
            pointFeatures[11] = Math.Round(Math.Min(point.Distance(points.Next(pointIndex)), 4800) / 4800 * 255);
            if (normalize)
            {
                pointFeatures[10] /= 255;
                pointFeatures[11] /= 255;
            }
            return pointFeatures;
        }

        /// <summary>
        /// Cuts the window from indexedPoint-6 to indexedPoint+6 out of the circular feature array
        /// and lays it out feature-major. Row j holds feature j of every point, at index j*12+i.
        /// </summary>
        private static Matrix FlattenFeatures(int candidateCount, CircularArray<double[]> pointFeatures, int indexedPoint)
        {
            var aggregatedMask = pointFeatures.GetSubArray(indexedPoint - candidateCount, indexedPoint + candidateCount)
                .ToArray();
            double[] blobMask = new double[aggregatedMask.Length * aggregatedMask[0].Length];
            for (int j = 0; j < 12; j++)
            {
                for (var i = 0; i < aggregatedMask.Length; i++)
                {
                    blobMask[j * candidateCount * 2 + i] = aggregatedMask[i][j];
                }
            }
            return new Matrix(blobMask, new[] { 12, candidateCount * 2 });
        }

        /// <summary>
        /// Each wall, shortened by 300 at both ends, loses the parts lying in 890-deep strips along
        /// walls facing the opposite way and in squares around the doors. The pieces that remain
        /// are the candidate lines.
        /// </summary>
        public static List<PFLine> CreateLineCandidates(Plan plan, Room room, int roomIndex)
        {
            const int minDist = 890;
            var wallRectangles = room.Boundary.ExplodeToLines().Select(i => i.RectangleByOffset(minDist)).ToList();
            var doorPolies = plan.FindEntrancePointsOnRoom(roomIndex).Select(i => Geo.RectangleFromCenter(i.Point.ToIntPoint(), Furniture.doorWidth / 2)).ToList();
            var lines = room.Boundary.ExplodeToLines();
            var candidateLines = new List<PFLine>();
            for (var i = 0; i < lines.Length; i++)
            {
                var angle = lines[i].Angle();
                var intersectingPolygons = new List<PFPolygon>();
                for (int j = 0; j < wallRectangles.Count; j++)
                    if (Common.EqualDoubles(Math.Abs(lines[j].Angle() - angle), Math.PI))
                        intersectingPolygons.Add(wallRectangles[j]);
                intersectingPolygons.AddRange(doorPolies);
                // Extend changes lines[i] in place, so a copy keeps the original angle for the
                // check below.
                var original = lines[i].DeepCopy();
                lines[i].Extend(-300,- 300);
                // Walls whose angle changes after shortening are skipped, so only lines that kept
                // their direction yield candidates.
                if (!Common.EqualDoubles(lines[i].Angle(), original.Angle())) continue;
                var difference = lines[i].Difference(intersectingPolygons);
                candidateLines.AddRange(difference);
            }
            return candidateLines;
        }
    }
}
