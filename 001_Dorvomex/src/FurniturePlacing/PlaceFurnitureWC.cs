/*
 * Proposes toilet positions for a WC. Each candidate wall midpoint at least 500 from the entrance
 * becomes its own single-toilet FurnitureSet, turned perpendicular to that wall and ordered
 * farthest from the entrance first. A room without an entrance gets an empty list.
 */
using System.Linq;
using ClipperLib;
using Geometry;

using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;

using Utils;

namespace Dorvomex.FurniturePlacing {
    public static class PlaceFurnitureWC {
        /// <param name="room">WCRoom with entrance</param>
        public static List<FurnitureSet> Compute(Room room) {
            var result = new List<FurnitureSet>();
            if (room.Entrance == null) {
                return result;
            }

            foreach (IntPoint wcPose in room.Boundary
                                            .ExplodeToLines()
                                            .CandidateWallCentroids()
                                            .ToList()
                                            .OrderByDescending(wcPoint => Geo.Distance(wcPoint, room.Entrance.Point.ToIntPoint()))
                                            .Where(wcPoint => Geo.Distance(wcPoint, room.Entrance.Point.ToIntPoint()) >= 500)) {
                FurniturePoint furniturePoint = new FurniturePoint(new PFPoint(wcPose), FurnitureType.Toilet, false,
                                                                   room.Boundary.FindRotationPerpVector(wcPose));

                result.Add(new FurnitureSet(new List<FurniturePoint> {furniturePoint},
                                            new List<FurnitureLine>(),
                                            new List<FurnitureCorner>()));
            }
            return result;
        }

        /// <summary>
        /// If the shortest edge is at least 800, every edge of that shortest length is a candidate;
        /// otherwise edges are filtered by KeepLongLines(800). Example: edges 1200, 900, 1200, 900
        /// give the two 900 edges.
        /// </summary>
        private static IEnumerable<IntPoint> CandidateWallCentroids(this PFLine[] lines) {
            double minLength = lines.MinIfAny(x => x.Length());

            if (minLength >= 800) {
                return lines.ToList().FindAll(l => minLength.EqualDoubles(l.Length()))
                                     .Select(i => i.Centroid());
            }

            return lines.KeepLongLines(800).Select(i => i.Centroid());
        }
    }
}
