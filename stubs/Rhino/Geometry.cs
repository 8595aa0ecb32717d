// Stand-in for the Rhino CAD host's API (RhinoCommon): points, boxes, the XY plane, circles and the
// geometry of blocks. Everything lies in the XY plane.
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double DistanceTo(Point3d other)
        {
            return Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            Min = new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z));
            Max = new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z));
        }

        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        /// <summary>
        /// True when the point lies inside or on the box.
        /// </summary>
        public bool Contains(Point3d point)
        {
            return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z;
        }

        public bool Contains(BoundingBox box)
        {
            return Contains(box.Min) && Contains(box.Max);
        }
    }

    /// <summary>
    /// The XY plane, the only plane the stand-in knows.
    /// </summary>
    public struct Plane
    {
        public static Plane WorldXY => new Plane();
    }

    public enum CurveOffsetCornerStyle
    {
        None,
        Sharp,
    }

    public struct Circle
    {
        private const int Segments = 360;

        public Circle(Point3d center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public Point3d Center { get; set; }
        public double Radius { get; set; }

        /// <summary>
        /// A closed polygon with its corners on the circle, one every degree.
        /// </summary>
        public NurbsCurve ToNurbsCurve()
        {
            var center = Center;
            var radius = Radius;
            return new NurbsCurve(Enumerable.Range(0, Segments + 1).Select(i => i % Segments * 2 * Math.PI / Segments)
                .Select(angle => new Point3d(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle), center.Z)));
        }
    }

    public abstract class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(bool accurate);
    }

    /// <summary>
    /// The geometry of a placed block: the definition's geometry moved to the insertion point.
    /// </summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        private readonly InstanceDefinition definition;
        private readonly Point3d insertionPoint;

        internal InstanceReferenceGeometry(InstanceDefinition definition, Point3d insertionPoint)
        {
            this.definition = definition;
            this.insertionPoint = insertionPoint;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var at = insertionPoint;
            return new BoundingBox(definition.Geometry.Select(g => g.GetBoundingBox(accurate))
                .SelectMany(box => new[] { box.Min, box.Max })
                .Select(p => new Point3d(p.X + at.X, p.Y + at.Y, p.Z + at.Z))
                .Append(at));
        }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }

        /// <summary>
        /// The enclosed area of a closed curve; null for an open one.
        /// </summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (!closedPlanarCurve.IsClosed) return null;
            var doubled = 0.0;
            for (var i = 0; i + 1 < closedPlanarCurve.PointCount; i++)
            {
                var a = closedPlanarCurve.Point(i);
                var b = closedPlanarCurve.Point(i + 1);
                doubled += a.X * b.Y - b.X * a.Y;
            }
            return new AreaMassProperties { Area = Math.Abs(doubled) / 2 };
        }
    }
}
