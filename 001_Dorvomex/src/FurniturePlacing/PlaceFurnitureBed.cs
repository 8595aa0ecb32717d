/*
 * Places beds in a room using a neural network's scores and pairs each chosen bed with closet
 * lines. Compute samples points every 400 units along wall stretches that remain after cutting
 * away opposite-wall strips and door squares. It describes each sample by seven features of itself
 * and its neighbours on the room outline and asks the statically loaded network for a probability.
 * Samples are then tried from highest probability down, and those whose bed footprint clears walls
 * and door zones are snapped to the boundary, up to three beds. For each bed, closet lines come
 * from cutting the walls with bed and door keep-out zones, filtering and ordering them by facade
 * distance, and passing over-long ones to ExtendOneSide.
 */
using ClipperLib;
using Geometry;
using ML.NeuralNetwork;
using ML.Serialization;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Dorvomex.Settings;
using Utils;
using Dorvomex.DrawingPlan;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.DoorPlacing;
using System.Collections.Generic;
using System.Linq;       
using Dorvomex.Entities;
using System;

namespace Dorvomex.FurniturePlacing
{
    public static class PlaceFurnitureBed
    {
        /// <summary>
        /// Loaded once when the class is first used. Compute feeds it an "image" input of shape {8,
        /// 7} (neighbour window by feature) and a two-value "meta" input, and reads the first value
        /// of its first output as the probability.
        /// </summary>
        static readonly NeuralNetwork _neuralNetwork = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + "bed_furnisher.json", warningIfNotFound: true);

        public static List<FurnitureSet> Compute(Plan plan, int indexRoom)
        {
            Room room = plan.Rooms[indexRoom];
            // Rooms without an entrance get no furniture at all, and the network is never called
            // for them.
            if (room.Entrance == null)
                return new List<FurnitureSet>();

            // Half-width of the neighbour window: the image input has windowLength * 2 = 8 rows of
            // the seven point features.
            int windowLength = 4;
            bool isDouble = IsDouble(plan, indexRoom);

            List<PFLine> lineCandidates = CreateBedLineCandidates(plan, room, indexRoom);

            IEnumerable<DoorPoint> doorPoints = plan.FindEntrancePointsOnRoom(indexRoom);
            var probs = new List<Tuple<IntPoint, double>>();//IntPoint - center line of bed or closet, double - prob
            foreach (var lineCandidate in lineCandidates)
            {
                // Samples every 400 units along each candidate: a 1000-long line gives points at
                // lengths 1, 401 and 801, the +1 placing each sample just past position j.
                for (int j = 0; j < lineCandidate.Length(); j += 400)
                {
                    IntPoint point = lineCandidate.PointOnAbsoluteLength(j + 1);
                    // The sample is inserted among the room's vertices and access points, so the
                    // features around it depend on the distances to the outline points before and
                    // after it.
                    var interest = CreatePointsOfInterestBed(plan, room, indexRoom, point);

                    CircularArray<double[]> featuresArray = new CircularArray<double[]>();
                    for (int i = 0; i < interest.Count; i++)
                    {
                        double[] pointFeatures = CreatePointFeatures(room, doorPoints, interest, i, true);
                        featuresArray.Add(pointFeatures);
                    }
                    // IndexOf finds the first equal entry, so if the sample coincides with an
                    // entry listed earlier, the window centres on that entry.
                    int index = interest.IndexOf(point);
                    double[][] nearestNeighbors = featuresArray.GetSubArray(index - windowLength, index + windowLength).ToArray();
                    
                    //transpose
                    double[] transposedNN = new double[nearestNeighbors.Length * nearestNeighbors[0].Length];
                    // Rewrites the window from point-major to feature-major order: value i of
                    // feature f lands at f * 8 + i, so feature 2 of neighbour 3 goes to index 19.
                    // The literal 7 matches the feature count of CreatePointFeatures.
                    for (int featureIndex = 0; featureIndex < 7; featureIndex++)
                    {
                        for (int i = 0; i < nearestNeighbors.Length; i++)
                        {
                            transposedNN[featureIndex * windowLength * 2 + i] = nearestNeighbors[i][featureIndex];
                        }
                    }
                    Matrix image = new Matrix(transposedNN, new[] {windowLength * 2, 7 });

                    // The first meta value is 1 for the plan's largest bedroom. The second is 0
                    // for a double bed and 1 for a single.
                    double[] metaFeatures = new double[] { plan.LargestBedroom(indexRoom) ? 1 : 0, isDouble ? 0 : 1 };
                    Matrix meta = new Matrix(metaFeatures, metaFeatures.Length);
                    double prob = _neuralNetwork.PassForward(new Dictionary<string, Matrix> {{"image", image }, { "meta", meta }}).First().Value.Values[0];
                    
                    probs.Add(Tuple.Create(point, prob));
                }
            }
            if (!probs.Any())
                return new List<FurnitureSet>();
            // Highest probability first, so the beds placed are the best-scoring samples that pass
            // the clearance check.
            var probsSorted = probs.OrderByDescending(prob => prob.Item2).ToList();
            
            var result = new List<FurnitureSet>();
            int maxBeds = 3;
            int placedBedsCounter = 0;

            for (int i = 0; i < probsSorted.Count; i++)
            {
                // stop when there are 3 beds
                if (IsClearOfWallsAndDoors(probsSorted[i].Item1, doorPoints, room, true, isDouble) && placedBedsCounter < maxBeds)
                {
                    IntPoint boundaryPoint = room.Boundary.CPPoint(probsSorted[i].Item1);
                    // Each accepted sample adds one set per closet option, or one set with no
                    // closet, so the result can hold more sets than beds.
                    result.AddRange(CreateBedSets(room, doorPoints, boundaryPoint, isDouble ? FurnitureType.Bed : FurnitureType.BedSingle));
                    placedBedsCounter++;
                }
            }
            return result;
        }

        /// <summary>
        /// A point is accepted only when the bed footprint overlaps no other wall and no door zone.
        /// Compute always passes withSides as true.
        /// </summary>
        private static bool IsClearOfWallsAndDoors(IntPoint point, IEnumerable<DoorPoint> doorPoints, Room room, bool withSides, bool isDouble)
        {
            bool intersectsWalls = IntersectsWalls(point, room, withSides, isDouble);
            bool intersectsDoors = IntersectsDoors(point, room, withSides, isDouble, doorPoints);
            return !intersectsWalls && !intersectsDoors;
        }

        private static bool IntersectsDoors(IntPoint point, Room room, bool withSides, bool isDouble, IEnumerable<DoorPoint> doorPoints)
        {
            // Every door is checked, and result stays true once any door overlaps; there is no
            // early return.
            bool result = false;
            foreach (DoorPoint doorPoint in doorPoints)
            {
                // Door zone: a rectangle 850 high off the wall at the door point, with an offset
                // of half the Door width.
                PFPolygon furnitureDoorRect = room.Boundary.PerpRectangleFromCenterline(doorPoint.Point.ToIntPoint(), depth: -10, height: 850, offset: Furniture.doorWidths[FurnitureType.Door] / 2);

                PFPolygon bedFootprint;
                // One corner of the door zone is moved 200 units. When the entrance is mirrored,
                // corner 2 moves toward corner 0; otherwise corner 1 moves toward corner 3. The
                // zone then stops being a plain rectangle.
                if (room.Entrance.Mirrored)
                {
                    IntPoint vectorBoundaryFurnitureTranslateVector = Geo.ScaleVectorToAbsoluteLength(Geo.VectorTwoPoint(furnitureDoorRect.Points[2], furnitureDoorRect.Points[0]), 200);
                    furnitureDoorRect.Points[2] = Geo.TranslatePoint(furnitureDoorRect.Points[2], vectorBoundaryFurnitureTranslateVector);
                }
                else
                {
                    IntPoint vectorBoundaryFurnitureTranslateVector = Geo.ScaleVectorToAbsoluteLength(Geo.VectorTwoPoint(furnitureDoorRect.Points[1], furnitureDoorRect.Points[3]), 200);
                    furnitureDoorRect.Points[1] = Geo.TranslatePoint(furnitureDoorRect.Points[1], vectorBoundaryFurnitureTranslateVector);
                }

                // Double-bed footprint with offset (bed width - 800) / 2, which is 400 less than
                // half the full width; for a bed width of 1800 the offset is 500 instead of 900.
                bedFootprint = room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: (int)FurnitureLibrary.GetFurnitureDepth(FurnitureType.Bed), offset: (FurnitureLibrary.GetFurnitureWidth(FurnitureType.Bed) - 800) / 2);
                if (withSides)
                {
                    // With sides, a shallower 400-high strip of the full bed width is also tested,
                    // so the wider band next to the wall must clear the door zone too.
                    PFPolygon furnitureLargeQuadrangle = room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: 400, offset: FurnitureLibrary.GetFurnitureWidth(FurnitureType.Bed) / 2);
                    if (bedFootprint.Intersects(furnitureDoorRect) || furnitureLargeQuadrangle.Intersects(furnitureDoorRect))
                    {
                        result = true;
                    }
                }
                else if (!isDouble)
                {
                    // Without sides, a single bed's own footprint replaces the double one. With
                    // sides this branch is not reached, so the double footprint is tested even for
                    // single beds.
                    bedFootprint = room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: (int)FurnitureLibrary.GetFurnitureDepth(FurnitureType.BedSingle), offset: FurnitureLibrary.GetFurnitureWidth(FurnitureType.BedSingle) / 2);
                }
                if (bedFootprint.Intersects(furnitureDoorRect))
                {
                    result = true;
                }
            }
            return result;
        }

        private static bool IntersectsWalls(IntPoint point, Room room, bool withSides, bool isDouble)
        {
            // Width comes from Bed with sides, else from BedWithoutSides. Depth is the Bed depth
            // unless the single-bed override below applies.
            PFPolygon bedFootprint = withSides
                ? room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: (int)FurnitureLibrary.GetFurnitureDepth(FurnitureType.Bed), offset: FurnitureLibrary.GetFurnitureWidth(FurnitureType.Bed) / 2)
                : room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: (int)FurnitureLibrary.GetFurnitureDepth(FurnitureType.Bed), offset: FurnitureLibrary.GetFurnitureWidth(FurnitureType.BedWithoutSides) / 2);

            if (!isDouble)
            {
                bedFootprint = room.Boundary.PerpRectangleFromCenterline(point, depth: -10, height: (int)FurnitureLibrary.GetFurnitureDepth(FurnitureType.BedSingle), offset: FurnitureLibrary.GetFurnitureWidth(FurnitureType.BedSingle) / 2);
            }
            foreach (var wall in room.Boundary.ExplodeToLines())
            {
                // Segments that touch the point itself are skipped, because the bed stands against
                // that wall. Other walls are thickened to exterior width if their midpoint lies on
                // a facade or back wall, otherwise to interior width, and any overlap with the
                // footprint rejects the point.
                if (!wall.Touches(point) &&
                    (room.Facade.Concat(room.BackWall).Any(w => w.Touches(wall.Centroid())) ? wall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior) : wall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior)).Intersects(bedFootprint))
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<FurnitureSet> CreateBedSets(Room room, IEnumerable<DoorPoint> doorPoints, IntPoint boundaryPoint,FurnitureType furnitureType)
        {
            // The bed's rotation is taken from the boundary's perpendicular at the snapped point.
            double direction = room.Boundary.FindRotationPerpVector(boundaryPoint);
            var bed = new FurniturePoint(new PFPoint(boundaryPoint), furnitureType, false, direction);

            // The closet zone size depends only on whether the type is a double bed type;
            // BedSingle gets the smaller zone.
            IEnumerable<FurnitureLine> combinations = CreateClosetBetweenBedAndDoors(
                room,
                bed,
                doorPoints,
                furnitureType == FurnitureType.Bed || furnitureType == FurnitureType.BedWithoutSides);
            // With no closet line found, the bed is still returned alone as one set. Otherwise
            // there is one set per closet line, each with its own copy of the bed.
            if (!combinations.Any())
            {
                yield return new FurnitureSet(new List<FurniturePoint> {bed}, new List<FurnitureLine>(), new List<FurnitureCorner>());
                yield break;
            }
            foreach (var combination in combinations)
            {
                yield return new FurnitureSet(new List<FurniturePoint> {bed.DeepCopy()}, new List<FurnitureLine> {combination }, new List<FurnitureCorner>());
            }
            
        }

        public static double[] CreatePointFeatures(Room room, IEnumerable<DoorPoint> doorPoints,
            List<IntPoint> points, int pointIndex, bool normalize)
        {
            IntPoint point = points[pointIndex];
            // Seven values in the fixed order the network's image input reads: convex corner,
            // facade, back wall, non-room wall, door point, distance to the previous point and
            // distance to the next point.
            double[] result = new double[7];

            //feature 1 & 2: convex corner? & snap to wall boolean
            int index = room.Boundary.IndexClosestPoint(point);
            // result[0] is set only when the point coincides with a boundary vertex within 1E-5;
            // points inside a wall segment keep 0.
            if (room.Boundary.Points[index].Distance(point) < 1E-5)
                result[0] = room.Boundary.ConvexCorner(index) ? 1 : 0;
            result[1] = room.Facade.Any(segment => segment.Touches(point)) ? 1 : 0;
            result[2] = room.BackWall.Any(segment => segment.Touches(point)) ? 1 : 0;
            result[3] = room.NonRoomWall.Any(segment => segment.Touches(point)) ? 1 : 0;
            result[4] = doorPoints.Any(doorPoint => doorPoint.Point.ToIntPoint().Distance(point) < 1E-5) ? 1 : 0;
            // Distances are capped at 6000, scaled to 0..255 and rounded: 1500 gives 1500 / 6000 *
            // 255 = 63.75, rounded to 64, and after normalizing 64 / 255 ≈ 0.251. Prev and Next
            // take the neighbours in the points list.
            result[5] = Math.Round(Math.Min(point.Distance(points.Prev(index: pointIndex)), 6000) / 6000 * 255);
            result[6] = Math.Round(Math.Min(point.Distance(points.Next(index: pointIndex)), 6000) / 6000 * 255);
            if (normalize)
            {
                result[5] /= 255;
                result[6] /= 255;
            }
            return result;
        }

        public static List<IntPoint> CreatePointsOfInterestBed(Plan plan, Room room, int roomIndex, IntPoint candidate)
        {
            IntPoint[] boundaryPoints = room.Boundary.Points;
            List<IntPoint> points = new List<IntPoint>();
            //find all access points ( doors + non room walls(for house plans)) since they have to be on the boundary
            List<IntPoint> allAccessPoints = plan.FindEntrancePointsOnRoom(roomIndex).Select(x => x.Point.ToIntPoint()).ToList();
            // Endpoints of non-room walls count as access points only when they lie on the room
            // boundary.
            allAccessPoints.AddRange(room.NonRoomWall.SelectMany(x => x.Points).Where(y => room.Boundary.Touches(y)));
            // The sample is added the same way as the access points, so Compute can find it again
            // with IndexOf.
            allAccessPoints.Add(candidate);
            PFLine[] lines = room.Boundary.ExplodeToLines();
            //for each line of boundary find points on access points on this line and sort them by distance from the line "start", add result to points of interest
            for (int j = 0; j < boundaryPoints.Length; j++)
            {
                // Each vertex j is followed by the access points touching line j, nearest to
                // vertex j first, which keeps the list in outline order.
                points.Add(boundaryPoints[j]);
                points.AddRange(allAccessPoints.Where(m => lines[j].Touches(m)).OrderBy(m => Geo.Distance(m, boundaryPoints[j])));
            }
            return points;
        }

        /// <summary>
        /// Creates the wall segments where a bed may stand, clipped away from the opposite walls and from the entrance doors.
        /// </summary>
        public static List<PFLine> CreateBedLineCandidates(Plan plan, Room room, int i)
        {
            // Each wall gets a strip 1990 deep from RectangleByOffset. Strips of antiparallel
            // walls are cut from a wall, so any stretch inside the strip of a facing wall is
            // dropped.
            int stripDepth = 1990;
            PFLine[] lines = room.Boundary.ExplodeToLines();
            var wallStrips = lines.Select(segment => segment.RectangleByOffset(offset: stripDepth)).ToList();
            // Each entrance point becomes a rectangle built around it with doorWidth / 2.
            var entrancedoors = plan.FindEntrancePointsOnRoom(i).Select(x => Geo.RectangleFromCenter(x.Point.ToIntPoint(), Furniture.doorWidth / 2));

            var result = new List<PFLine>();
            for (int j = 0; j < lines.Length; j++)
            {
                var angleLine = lines[j].Angle();
                var cutouts = new List<PFPolygon>();
                for (int l = 0; l < wallStrips.Count(); l++)
                {
                    // Antiparallel means the absolute angle difference equals π, which marks a
                    // wall running against this one around the outline. Walls running the same way
                    // are not cut.
                    if (Common.EqualDoubles(Math.Abs(lines[l].Angle() - angleLine), Math.PI))
                    {
                        cutouts.Add(wallStrips[l]); // so that the opposite lines wouldnt overlap
                    }
                }
                cutouts.AddRange(entrancedoors); // so that no beds are near doors
                // Difference can split one wall into several pieces or remove it, so each wall
                // adds zero or more candidates.
                var clippedLine = lines[j].Difference(cutouts);
                result.AddRange(clippedLine);
            }
            return result;
        }

        private static bool IsDouble(Plan plan, int indexRoom)
        {
            // Double beds go to the plan's largest bedroom, or to every bedroom when
            // MaximizeDoubleBeds is 1.
            return plan.LargestBedroom(indexRoom) || CustomSettingsPresenter.CustomSettings.MaximizeDoubleBeds == 1;
        }

        /// <summary>
        /// Runs the closet steps in order: keep-out zones, long-wall rectangles, cutting the walls,
        /// filtering and ordering by facade, then length adjustment. Each remaining line becomes
        /// one FurnitureLine of type Closet.
        /// </summary>
        private static List<FurnitureLine> CreateClosetBetweenBedAndDoors(Room room, FurniturePoint bed, IEnumerable<DoorPoint> doorPoints, bool isDouble)
        {
            //create long closet rectangles

            List<Tuple<PFPolygon, IntPoint>> obstacles = CreateBedClosetLinePolygonsByFurniture(room, bed, doorPoints, isDouble);

            IEnumerable<PFPolygon> lengthPolys = RectanglesFromLongLines(room);

            List<PFLine> closetLines = CutWallsByObstacles(room, obstacles, lengthPolys.ToList());

            closetLines = SortBedClosetLinesByFacade(room, closetLines);

            ExtendBedClosetLinesByFacade(room, closetLines);

            List<FurnitureLine> closets = new List<FurnitureLine>();
            foreach (var segment in closetLines)
            {
                closets.Add(new FurnitureLine(new PFPolyline(segment.Points.ToList()), FurnitureType.Closet));
            }

            return closets;
        }

        private static void ExtendBedClosetLinesByFacade(Room room, List<PFLine> results)
        {
            foreach (var segment in results)
            {
                // Only segments longer than 4400 are touched. The amount passed is 4400 minus the
                // length, a negative number, so a 5000-long line passes -600. The side is 1 when
                // the start lies farther from the facade than the end, else 0.
                if (segment.Length() > 4400)
                {
                    bool whichEnd = Geo.CPDistancePolylines(room.Facade, segment.Start()) >
                                    Geo.CPDistancePolylines(room.Facade, segment.End());
                    segment.ExtendOneSide(4400 - (long)segment.Length(), whichEnd ? 1 : 0);
                }
            }
        }

        private static List<PFLine> SortBedClosetLinesByFacade(Room room, List<PFLine> results)
        {
            // Minimum closet length is 1200 in rooms with an area above 15E6 and 900 otherwise. A
            // large room with no line of 1200 falls back to 900.
            long minLength = room.Boundary.Area() > 15E6 ? 1200 : 900;
            IEnumerable<PFLine> longLines = Geo.KeepLongLines(results, (int)minLength);

            if (!longLines.Any() && minLength == 1200)
            {
                longLines = longLines.Concat(Geo.KeepLongLines(results, 900));
            }
            var awayFromFacade = new List<PFLine>();
            foreach (var segment in longLines)
            {
                // farEndDistance is the smallest, over all facade segments, of the larger endpoint
                // distance. It is 0 only when one facade segment reaches both ends, so lines lying
                // along the facade are dropped. With no facade it stays at MaxValue and the line
                // is kept.
                double farEndDistance = double.MaxValue;
                foreach (var facadeSegment in room.Facade)
                {
                    var max = Math.Max(facadeSegment.Distance(segment.Start()), facadeSegment.Distance(segment.End()));
                    farEndDistance = Math.Min(farEndDistance, max);
                }
                if (farEndDistance > 0)
                {
                    awayFromFacade.Add(segment);
                }
            }
            if (awayFromFacade.Count == 0)
                return new List<PFLine>();

            // The sort key is the distance of the nearer endpoint to the facade.
            double[] facadeDistances = new double[awayFromFacade.Count];
            int iter = 0;
            foreach (var segment in awayFromFacade)
            {
                var distFirst = Geo.CPDistancePolylines(room.Facade, segment.Start());
                var distSec = Geo.CPDistancePolylines(room.Facade, segment.End());
                facadeDistances[iter] = Math.Min(distFirst, distSec);
                iter++;
            }
            return Common.SortListByOtherList(awayFromFacade, facadeDistances, true);
        }

        private static List<PFLine> CutWallsByObstacles(Room room, List<Tuple<PFPolygon, IntPoint>> obstacles, List<PFPolygon> longPoly)
        {
            PFLine[] lines = room.Boundary.ExplodeToLines();
            var closetLines = new List<PFLine>();
            for (int j = 0; j < lines.Length; j++)
            {
                var listfilter = new List<PFPolygon>();
                foreach (var polyTupleResult in obstacles)
                {
                    // An obstacle is applied to wall j unless its wall vector points the same way
                    // as wall j while having a different length.
                    if (!Geo.Angle(default(IntPoint), polyTupleResult.Item2, lines[j].ToVector()).EqualDoubles(0) ||
                        Geo.VectorLength(polyTupleResult.Item2).EqualDoubles(Geo.VectorLength(lines[j].ToVector())))
                    {
                        listfilter.Add(polyTupleResult.Item1);
                    }
                }
                // Only outlines with more than four vertices also cut wall j by long-wall
                // rectangles, and only if wall j is longer than 500. The rectangle at index ll is
                // used when lines[ll] is antiparallel to wall j and ll is not j - 1, j or j + 1.
                if (room.Boundary.Points.Length > 4)
                {
                    IntPoint lineNotCommonVector = lines[j].ToVector();
                    for (int ll = 0; ll < longPoly.Count; ll++)
                    {
                        if (ll < j - 1 || ll > j + 1)
                        {
                            if (lines[ll].ToVector().AngleTo(lineNotCommonVector).EqualDoubles(Math.PI))
                            {
                                if (lines[j].Length() > 500)
                                {
                                    listfilter.Add(longPoly[ll]);
                                }
                            }
                        }
                    }
                }
                IEnumerable<PFLine> diffLine = lines[j].Difference(listfilter);
                closetLines.AddRange(diffLine);
            }
            return closetLines;
        }

        private static IEnumerable<PFPolygon> RectanglesFromLongLines(Room room)
        {
            foreach (var l in room.Boundary.ExplodeToLines())
            {
                if (l.Length() > 200)
                {
                    // Rectangle centred on the wall's midpoint, 1530 high, with an offset of half
                    // the length plus 800: a 3000-long wall gives 2300.
                    yield return room.Boundary.PerpRectangleFromCenterline(l.Centroid(), height: 1530, offset: l.Length() / 2 + 800);
                }
            }
        }

        private static List<Tuple<PFPolygon, IntPoint>> CreateBedClosetLinePolygonsByFurniture(Room room, FurniturePoint bed, IEnumerable<DoorPoint> doorPoints, bool isDouble)
        {
            List<Tuple<PFPolygon, IntPoint>> result = new List<Tuple<PFPolygon, IntPoint>>();
            // The bed zone is 3290 high for double beds and 2290 for single ones, with offset 2020
            // and depth 100; each door adds a 1200-high zone with offset 1050. Each zone carries
            // the vector of the boundary segment nearest its point, which CutWallsByObstacles uses
            // to decide which walls it applies to.
            int height = isDouble ? 3290 : 2290;
            IntPoint bedWallVector = room.Boundary.ClosestSegment(bed.Point.ToIntPoint()).ToVector();
            result.Add(Tuple.Create(room.Boundary.PerpRectangleFromCenterline(bed.Point.ToIntPoint(), depth: 100, height: height,
                offset: 2020), bedWallVector));
            foreach (var doorPoint in doorPoints)
            {
                IntPoint doorWallVector = room.Boundary.ClosestSegment(doorPoint.Point.ToIntPoint()).ToVector();
                result.Add(Tuple.Create(room.Boundary.PerpRectangleFromCenterline(doorPoint.Point.ToIntPoint(), depth: 100, height: 1200, offset: 1050),
                    doorWallVector));
            }
            return result;
        }
    }
}
