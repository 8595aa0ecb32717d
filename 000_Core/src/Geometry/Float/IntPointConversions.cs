using ClipperLib;
using Geometry.Float;

namespace Geometry
{
    /// <summary>
    /// Conversion of integer points to floating-point points. In namespace Geometry so that files
    /// with `using Geometry;` see it.
    /// </summary>
    public static class IntPointConversions
    {
        public static Point2D ToPoint2D(this IntPoint point) => new Point2D(point.X, point.Y);
    }
}
