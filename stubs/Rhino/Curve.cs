// Stand-in for the Rhino CAD host's API (RhinoCommon): curves. Every curve is held as points in the XY
// plane; a NurbsCurve (a circle) stands for a smooth curve and is not a polyline. The parameter t runs
// from 0 at the first point to PointCount - 1 at the last, segment i covering [i, i + 1]. A closed curve
// repeats its first point at the end. Boolean union and difference hand on to Clipper2.
using Clipper2Lib;

namespace Rhino.Geometry
{
    public class Curve : GeometryBase
    {
        private const double JoinTolerance = 0.01;
        private const int ClipperPrecision = 6;
        private readonly Point3d[] points;

        protected Curve(IEnumerable<Point3d> points)
        {
            this.points = points.ToArray();
        }

        public int PointCount => points.Length;
        public Point3d Point(int index) => points[index];
        public Point3d PointAtStart => points[0];
        public Point3d PointAtEnd => points[^1];
        public bool IsClosed => points.Length > 3 && points[0].DistanceTo(points[^1]) < JoinTolerance;

        public bool IsPolyline()
        {
            return this is not NurbsCurve;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            return new BoundingBox(points);
        }

        public double GetLength()
        {
            return Enumerable.Range(0, points.Length - 1).Sum(i => points[i].DistanceTo(points[i + 1]));
        }

        public Curve[] DuplicateSegments()
        {
            return Enumerable.Range(0, points.Length - 1).Select(i => (Curve)new LineCurve(points[i], points[i + 1])).ToArray();
        }

        public Point3d PointAt(double t)
        {
            var i = Math.Clamp((int)Math.Floor(t), 0, points.Length - 2);
            return Lerp(points[i], points[i + 1], t - i);
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            var best = double.MaxValue;
            for (var i = 0; i + 1 < points.Length; i++)
            {
                var a = points[i];
                var b = points[i + 1];
                var lengthSquared = (b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y);
                var u = lengthSquared == 0 ? 0 : Math.Clamp(((testPoint.X - a.X) * (b.X - a.X) + (testPoint.Y - a.Y) * (b.Y - a.Y)) / lengthSquared, 0, 1);
                var distance = Lerp(a, b, u).DistanceTo(testPoint);
                if (distance < best)
                {
                    best = distance;
                    t = i + u;
                }
            }
            return points.Length > 1;
        }

        /// <summary>
        /// The point at this fraction (0 to 1) of the curve's length.
        /// </summary>
        public Point3d PointAtNormalizedLength(double length)
        {
            var remaining = length * GetLength();
            for (var i = 0; i + 1 < points.Length; i++)
            {
                var segment = points[i].DistanceTo(points[i + 1]);
                if (remaining <= segment && segment > 0) return Lerp(points[i], points[i + 1], remaining / segment);
                remaining -= segment;
            }
            return points[^1];
        }

        /// <summary>
        /// Splits at the given parameters. A closed curve cut at k parameters gives k pieces, the one over the
        /// seam in one piece. Null when no parameter lies inside the curve.
        /// </summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            var end = points.Length - 1;
            var cuts = new List<double>();
            foreach (var c in t.Where(c => (IsClosed ? c >= 0 : c > 1e-9) && c < end - 1e-9).OrderBy(c => c))
            {
                if (cuts.Count == 0 || c - cuts[^1] > 1e-9) cuts.Add(c);
            }
            if (cuts.Count == 0) return null;
            if (!IsClosed)
            {
                cuts.Insert(0, 0);
                cuts.Add(end);
                return Enumerable.Range(0, cuts.Count - 1).Select(i => SubCurve(cuts[i], cuts[i + 1])).ToArray();
            }
            var pieces = Enumerable.Range(0, cuts.Count - 1).Select(i => SubCurve(cuts[i], cuts[i + 1])).ToList();
            var overSeam = SubPoints(cuts[^1], end).Concat(cuts[0] > 0 ? SubPoints(0, cuts[0]).Skip(1) : Enumerable.Empty<Point3d>());
            pieces.Add(new PolylineCurve(overSeam));
            return pieces.ToArray();
        }

        /// <summary>
        /// Moves the curve sideways by distance, to the right of its direction (for a counter-clockwise
        /// closed curve: outwards); a negative distance moves it to the left. Corners stay sharp. Null, as
        /// in the host, when the offset fails: a curve of no length has no side to move to.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            if (GetLength() == 0) return null;
            var n = points.Length;
            var normals = Enumerable.Range(0, n - 1).Select(i => RightNormal(points[i], points[i + 1])).ToArray();
            var offset = new Point3d[n];
            for (var i = 0; i < n; i++)
            {
                var hasBefore = i > 0 || IsClosed;
                var hasAfter = i < n - 1 || IsClosed;
                var before = normals[i > 0 ? i - 1 : n - 2];
                var after = normals[i < n - 1 ? i : 0];
                var (x, y) = !hasBefore ? after : !hasAfter ? before : Miter(before, after);
                offset[i] = new Point3d(points[i].X + x * distance, points[i].Y + y * distance, points[i].Z);
            }
            return new Curve[] { new PolylineCurve(offset) };
        }

        /// <summary>
        /// Joins curves whose ends meet into longer curves, turning pieces round where needed.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves)
        {
            var pending = inputCurves.Select(c => c.points.ToList()).ToList();
            var joined = new List<Curve>();
            while (pending.Count > 0)
            {
                var chain = pending[0];
                pending.RemoveAt(0);
                var grown = true;
                while (grown && !(chain.Count > 3 && Near(chain[0], chain[^1])))
                {
                    grown = false;
                    for (var i = 0; i < pending.Count && !grown; i++)
                    {
                        var other = pending[i];
                        if (Near(chain[^1], other[0])) chain.AddRange(other.Skip(1));
                        else if (Near(chain[^1], other[^1])) chain.AddRange(Enumerable.Reverse(other).Skip(1));
                        else if (Near(chain[0], other[^1])) chain.InsertRange(0, other.Take(other.Count - 1));
                        else if (Near(chain[0], other[0])) chain.InsertRange(0, Enumerable.Reverse(other).Take(other.Count - 1));
                        else continue;
                        pending.RemoveAt(i);
                        grown = true;
                    }
                }
                joined.Add(new PolylineCurve(chain));
            }
            return joined.ToArray();
        }

        /// <summary>
        /// The outlines of the region covered by the closed curves; each curve counts as a region whatever
        /// its direction. Holes come back as curves of their own.
        /// </summary>
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance)
        {
            return FromPaths(Clipper.Union(ToPaths(curves), new PathsD(), FillRule.NonZero, ClipperPrecision));
        }

        /// <summary>
        /// The outlines of the region of curveA outside all subtractors.
        /// </summary>
        public static Curve[] CreateBooleanDifference(Curve curveA, IEnumerable<Curve> subtractors, double tolerance)
        {
            return FromPaths(Clipper.Difference(ToPaths(new[] { curveA }), ToPaths(subtractors), FillRule.NonZero, ClipperPrecision));
        }

        private static PathsD ToPaths(IEnumerable<Curve> curves)
        {
            var paths = new PathsD();
            foreach (var curve in curves.Where(c => c.IsClosed))
            {
                var path = new PathD(curve.points.Take(curve.points.Length - 1).Select(p => new PointD(p.X, p.Y)));
                if (!Clipper.IsPositive(path)) path.Reverse();
                paths.Add(path);
            }
            return paths;
        }

        private static Curve[] FromPaths(PathsD paths)
        {
            return paths.Select(path => (Curve)new PolylineCurve(path.Append(path[0]).Select(p => new Point3d(p.x, p.y, 0)))).ToArray();
        }

        private Curve SubCurve(double from, double to)
        {
            return new PolylineCurve(SubPoints(from, to));
        }

        private IEnumerable<Point3d> SubPoints(double from, double to)
        {
            yield return PointAt(from);
            for (var i = (int)Math.Floor(from) + 1; i < to; i++)
            {
                yield return points[i];
            }
            yield return PointAt(to);
        }

        private static (double X, double Y) RightNormal(Point3d a, Point3d b)
        {
            var length = a.DistanceTo(b);
            return ((b.Y - a.Y) / length, -(b.X - a.X) / length);
        }

        private static (double X, double Y) Miter((double X, double Y) before, (double X, double Y) after)
        {
            var scale = 1 / (1 + before.X * after.X + before.Y * after.Y);
            return ((before.X + after.X) * scale, (before.Y + after.Y) * scale);
        }

        private static bool Near(Point3d a, Point3d b)
        {
            return a.DistanceTo(b) < JoinTolerance;
        }

        private static Point3d Lerp(Point3d a, Point3d b, double u)
        {
            return new Point3d(a.X + (b.X - a.X) * u, a.Y + (b.Y - a.Y) * u, a.Z + (b.Z - a.Z) * u);
        }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points)
        {
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : base(new[] { from, to })
        {
        }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points)
        {
        }
    }
}
