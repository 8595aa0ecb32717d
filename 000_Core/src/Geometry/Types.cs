using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Points in millimetres on an integer grid. The base of lines, polylines and polygons.
    /// </summary>
    public partial class PFMultiPoint
    {
        public IntPoint[] Points { get; set; }

        public PFMultiPoint()
        {
            Points = new IntPoint[0];
        }

        public PFMultiPoint(IEnumerable<IntPoint> points)
        {
            Points = points.ToArray();
        }
    }

    /// <summary>
    /// A straight segment from Points[0] to Points[1].
    /// </summary>
    public partial class PFLine : PFMultiPoint
    {
        public PFLine()
        {
        }

        public PFLine(IntPoint start, IntPoint end) : base(new[] { start, end })
        {
        }
    }

    public partial class PFPoly : PFMultiPoint
    {
        public PFPoly()
        {
        }

        public PFPoly(IEnumerable<IntPoint> points) : base(points)
        {
        }
    }

    /// <summary>
    /// A closed outline; the last point is not repeated.
    /// </summary>
    public partial class PFPolygon : PFPoly
    {
        public PFPolygon()
        {
        }

        public PFPolygon(IEnumerable<IntPoint> points) : base(points)
        {
        }
    }

    /// <summary>
    /// An open chain of points.
    /// </summary>
    public partial class PFPolyline : PFPoly
    {
        public PFPolyline()
        {
        }

        public PFPolyline(IEnumerable<IntPoint> points) : base(points)
        {
        }
    }

    public partial class PFPoint
    {
        public long X { get; set; }
        public long Y { get; set; }

        public PFPoint()
        {
        }

        public PFPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public PFPoint(IntPoint point) : this(point.X, point.Y)
        {
        }

        public IntPoint ToIntPoint() => new IntPoint(X, Y);
    }

    /// <summary>
    /// Axis-aligned box: X and Y are the domains it spans.
    /// </summary>
    public partial class PFBoundingBox
    {
        public Utils.Domain X { get; set; }
        public Utils.Domain Y { get; set; }

        public PFBoundingBox()
        {
            X = new Utils.Domain(0L, 0L);
            Y = new Utils.Domain(0L, 0L);
        }
    }
}
