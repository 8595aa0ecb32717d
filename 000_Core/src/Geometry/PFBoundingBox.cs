using ClipperLib;

namespace Geometry
{
    public partial class PFBoundingBox
    {
        /// <summary>
        /// The box around the points of a line, polyline or polygon.
        /// </summary>
        public PFBoundingBox(PFMultiPoint multiPoint) : this(new[] { multiPoint })
        {
        }

        /// <summary>
        /// The box around the points of all the lines, polylines or polygons.
        /// </summary>
        public PFBoundingBox(IEnumerable<PFMultiPoint> multiPoints)
        {
            var points = multiPoints.SelectMany(m => m.Points).ToList();
            X = new Utils.Domain(points.Min(p => p.X), points.Max(p => p.X));
            Y = new Utils.Domain(points.Min(p => p.Y), points.Max(p => p.Y));
        }

        public long DiffX()
        {
            return X.Vb - X.Va;
        }

        public long DiffY()
        {
            return Y.Vb - Y.Va;
        }

        public long MinSize()
        {
            return Math.Min(DiffX(), DiffY());
        }

        public long MaxSize()
        {
            return Math.Max(DiffX(), DiffY());
        }

        public double Area()
        {
            return (double)DiffX() * DiffY();
        }

        /// <summary>
        /// The centre, rounded.
        /// </summary>
        public IntPoint Centroid()
        {
            return new IntPoint(LineMath.Round((X.Va + X.Vb) / 2.0), LineMath.Round((Y.Va + Y.Vb) / 2.0));
        }

        /// <summary>
        /// The corners counter-clockwise from (min x, min y).
        /// </summary>
        public IntPoint[] Corners()
        {
            return new[]
            {
                new IntPoint(X.Va, Y.Va), new IntPoint(X.Vb, Y.Va), new IntPoint(X.Vb, Y.Vb), new IntPoint(X.Va, Y.Vb)
            };
        }

        public PFPolygon ToPolygon()
        {
            return new PFPolygon(Corners());
        }

        /// <summary>
        /// Mirrors in the y axis: x becomes -x.
        /// </summary>
        public void MirrorYZ()
        {
            X = new Utils.Domain(-X.Vb, -X.Va);
        }

        public bool Same(PFBoundingBox other)
        {
            return X.Va == other.X.Va && X.Vb == other.X.Vb && Y.Va == other.Y.Va && Y.Vb == other.Y.Vb;
        }
    }
}
