using ClipperLib;

namespace Geometry
{
    public partial class PFPolyline
    {
        public PFPolyline DeepCopy()
        {
            return new PFPolyline(Points);
        }

        public IntPoint Start()
        {
            return Points[0];
        }

        public IntPoint End()
        {
            return Points[Points.Length - 1];
        }

        /// <summary>
        /// True when the point lies on one of the segments.
        /// </summary>
        public bool Touches(IntPoint point)
        {
            return PolyMath.Segments(Points, false).Any(s => PolyMath.OnSegment(point, s.a, s.b)) || (Points.Length == 1 && Points[0] == point);
        }

        /// <summary>
        /// True when the line meets the polyline anywhere.
        /// </summary>
        public bool Touches(PFLine line)
        {
            var a = line.Points[0];
            var b = line.Points[line.Points.Length - 1];
            return PolyMath.Segments(Points, false).Any(s => PolyMath.MeetParameters(a, b, s.a, s.b).Any());
        }

        /// <summary>
        /// Points the polyline the same way as the polygon outline (taken counter-clockwise) along its segment
        /// nearest to the outline, so that its left side faces the polygon's inside.
        /// </summary>
        public void AlignWithPolygon(PFPolygon polygon)
        {
            var outline = PolyMath.Segments(polygon.Points, true).ToList();
            double Gap((IntPoint a, IntPoint b) s)
            {
                var mid = new IntPoint((s.a.X + s.b.X) / 2, (s.a.Y + s.b.Y) / 2);
                return outline.Min(e => LineMath.SegmentDistance(mid, e.a, e.b));
            }
            var segment = PolyMath.Segments(Points, false).OrderBy(Gap).First();
            var middle = new IntPoint((segment.a.X + segment.b.X) / 2, (segment.a.Y + segment.b.Y) / 2);
            var edge = outline.OrderBy(e => LineMath.SegmentDistance(middle, e.a, e.b)).First();
            double ex = edge.b.X - edge.a.X, ey = edge.b.Y - edge.a.Y;
            if (PolyMath.SignedArea(polygon.Points) < 0)
            {
                ex = -ex;
                ey = -ey;
            }
            if ((segment.b.X - segment.a.X) * ex + (segment.b.Y - segment.a.Y) * ey < 0)
            {
                Reverse();
            }
        }

        /// <summary>
        /// Moves the first point back by start along the first segment and the last point on by end along the last
        /// segment; negative values shorten.
        /// </summary>
        public void Extend(int start, int end)
        {
            var points = (IntPoint[])Points.Clone();
            int n = points.Length;
            points[0] = Shift(Points[1], Points[0], start);
            points[n - 1] = Shift(Points[n - 2], Points[n - 1], end);
            Points = points;
        }

        private static IntPoint Shift(IntPoint from, IntPoint to, double by)
        {
            double len = LineMath.Dist(from, to);
            if (len == 0)
            {
                return to;
            }
            return LineMath.RoundedAt(from, to, (len + by) / len);
        }

        /// <summary>
        /// The point at the given length along the polyline from its start, rounded; clamped to the ends.
        /// </summary>
        public IntPoint PointAtAbsoluteLength(int length)
        {
            double left = length;
            if (left <= 0)
            {
                return Points[0];
            }
            foreach (var (a, b) in PolyMath.Segments(Points, false))
            {
                double len = LineMath.Dist(a, b);
                if (left <= len && len > 0)
                {
                    return LineMath.RoundedAt(a, b, left / len);
                }
                left -= len;
            }
            return Points[Points.Length - 1];
        }
    }
}
