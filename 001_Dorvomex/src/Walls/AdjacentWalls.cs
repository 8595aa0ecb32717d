using ClipperLib;
using Geometry;

namespace Dorvomex.Walls
{
    /// <summary>
    /// For each corner of a room boundary, the two walls meeting there: index 0 is the wall
    /// arriving at the corner (from the previous point), index 1 the wall leaving it.
    /// </summary>
    public class AdjacentWalls
    {
        private readonly bool[][] _isPlanWall;

        /// <param name="boundary">Room boundary whose corners are described.</param>
        /// <param name="planWalls">Facade and back wall polylines of the room.</param>
        public AdjacentWalls(PFPolygon boundary, IReadOnlyCollection<PFPolyline> planWalls)
        {
            IntPoint[] points = boundary.Points;
            int count = points.Length;

            // A boundary segment is a plan wall when its middle lies on a facade or back wall.
            bool[] segmentIsPlanWall = new bool[count];
            for (int i = 0; i < count; i++)
            {
                IntPoint a = points[i];
                IntPoint b = points[(i + 1) % count];
                IntPoint middle = new IntPoint((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                segmentIsPlanWall[i] = planWalls.Any(wall => wall.Touches(middle));
            }

            _isPlanWall = new bool[count][];
            for (int i = 0; i < count; i++)
            {
                _isPlanWall[i] = new[] { segmentIsPlanWall[(i - 1 + count) % count], segmentIsPlanWall[i] };
            }
        }

        /// <summary>
        /// Per boundary point: whether the wall arriving at it and the wall leaving it are plan
        /// walls.
        /// </summary>
        public bool[][] IsAdjacentWallPlanWall()
        {
            return _isPlanWall;
        }
    }
}
