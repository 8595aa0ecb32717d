using Clipper2Lib;

namespace Geometry.Float
{
    public static class GeoFloat
    {
        /// <summary>
        /// Coordinates closer than this are the same.
        /// </summary>
        public const double Epsilon = 1e-6;

        /// <summary>
        /// The counter-clockwise angle at the centre from the direction of a to the direction of
        /// b, in [0, 2π).
        /// </summary>
        public static double Angle(Point2D centre, Point2D a, Point2D b)
        {
            double ax = a.X - centre.X;
            double ay = a.Y - centre.Y;
            double bx = b.X - centre.X;
            double by = b.Y - centre.Y;
            double angle = Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// Jaccard index: area of the intersection over area of the union.
        /// </summary>
        public static double JI(Polygon2D a, Polygon2D b)
        {
            var subject = new PathsD { a.ToPath() };
            var clip = new PathsD { b.ToPath() };
            double intersection = Clipper.Area(Clipper.Intersect(subject, clip, FillRule.NonZero));
            return intersection / Clipper.Area(Clipper.Union(subject, clip, FillRule.NonZero));
        }
    }
}
