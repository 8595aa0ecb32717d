using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Members of a single point. Transforms work in place and round to whole units.
    /// </summary>
    public partial class PFPoint
    {
        public static PFPoint operator +(PFPoint a, PFPoint b)
        {
            return new PFPoint(a.X + b.X, a.Y + b.Y);
        }

        public static PFPoint operator -(PFPoint a, PFPoint b)
        {
            return new PFPoint(a.X - b.X, a.Y - b.Y);
        }

        public PFPoint DeepCopy()
        {
            return new PFPoint(X, Y);
        }

        public double Distance(IntPoint point)
        {
            return LineMath.Dist(ToIntPoint(), point);
        }

        public double Distance(PFPoint point)
        {
            return Distance(point.ToIntPoint());
        }

        public bool Same(PFPoint other)
        {
            return X == other.X && Y == other.Y;
        }

        public void Rotate(IntPoint anchor, double angle)
        {
            Set(LineMath.Rotate(ToIntPoint(), anchor, angle));
        }

        public void Translate(IntPoint vector)
        {
            X += vector.X;
            Y += vector.Y;
        }

        /// <summary>
        /// Scales about anchor by the factors (x, y); the result is snapped to multiples of snapping.
        /// </summary>
        public void Scale(IntPoint anchor, Tuple<double, double> factors, long snapping)
        {
            Set(LineMath.Scale(ToIntPoint(), anchor, factors.Item1, factors.Item2, snapping));
        }

        /// <summary>
        /// Mirrors in the y axis: x becomes -x.
        /// </summary>
        public void MirrorYZ()
        {
            X = -X;
        }

        /// <summary>
        /// Moves the point to the closest point of the polygon's outline.
        /// </summary>
        public void SnapTo(PFPolygon polygon)
        {
            Set(((PFMultiPoint)polygon).CPPoint(ToIntPoint()));
        }

        /// <summary>
        /// Moves the point onto the polygon's outline, to its closest point there.
        /// </summary>
        public void RoughProjectionPolygon(PFPolygon polygon)
        {
            SnapTo(polygon);
        }

        private void Set(IntPoint point)
        {
            X = point.X;
            Y = point.Y;
        }
    }
}
