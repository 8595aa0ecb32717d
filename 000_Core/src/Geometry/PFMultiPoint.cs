using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Measures shared by lines, polylines and polygons. A polygon's outline includes the
    /// closing segment from the last point back to the first.
    /// </summary>
    public partial class PFMultiPoint
    {
        /// <summary>
        /// The segments in order, with the closing one for polygons.
        /// </summary>
        internal IEnumerable<(IntPoint A, IntPoint B)> SegmentPairs()
        {
            for (int i = 0; i + 1 < Points.Length; i++)
            {
                yield return (Points[i], Points[i + 1]);
            }

            if (this is PFPolygon && Points.Length > 2)
            {
                yield return (Points[^1], Points[0]);
            }
        }

        /// <summary>
        /// Total length of the segments (the perimeter for a polygon).
        /// </summary>
        public double Length()
        {
            return SegmentPairs().Sum(s => LineMath.Dist(s.A, s.B));
        }

        /// <summary>
        /// The segments as separate lines.
        /// </summary>
        public PFLine[] ExplodeToLines()
        {
            return SegmentPairs().Select(s => new PFLine(s.A, s.B)).ToArray();
        }

        /// <summary>
        /// The area centroid for a polygon with an area, otherwise the mean of the points; rounded.
        /// </summary>
        public IntPoint Centroid()
        {
            if (this is PFPolygon && Points.Length > 2)
            {
                double area2 = 0, cx = 0, cy = 0;
                foreach (var (a, b) in SegmentPairs())
                {
                    double cross = (double)a.X * b.Y - (double)b.X * a.Y;
                    area2 += cross;
                    cx += (a.X + b.X) * cross;
                    cy += (a.Y + b.Y) * cross;
                }

                if (area2 != 0)
                {
                    return new IntPoint(LineMath.Round(cx / (3 * area2)), LineMath.Round(cy / (3 * area2)));
                }
            }

            return new IntPoint(LineMath.Round(Points.Average(p => (double)p.X)), LineMath.Round(Points.Average(p => (double)p.Y)));
        }

        /// <summary>
        /// The shortest distance from point to the segments (to the single point if there is one).
        /// </summary>
        public double Distance(IntPoint point)
        {
            if (Points.Length == 1)
            {
                return LineMath.Dist(point, Points[0]);
            }

            return SegmentPairs().Min(s => LineMath.SegmentDistance(point, s.A, s.B));
        }

        /// <summary>
        /// The point of the segments closest to point, rounded.
        /// </summary>
        public IntPoint CPPoint(IntPoint point)
        {
            if (Points.Length == 1)
            {
                return Points[0];
            }

            var best = SegmentPairs().OrderBy(s => LineMath.SegmentDistance(point, s.A, s.B)).First();
            var (x, y) = LineMath.Closest(point, best.A, best.B);
            return new IntPoint(LineMath.Round(x), LineMath.Round(y));
        }
    }
}
