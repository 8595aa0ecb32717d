using Clipper2Lib;
using Dorvomex.Furnishing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace RhinoUtils;

/// <summary>
/// Geometry helpers on polyline curves in the XY plane.
/// </summary>
public static class RhinoGeometry
{
    /// <summary>
    /// Distance below which points count as the same, in document units.
    /// </summary>
    private const double Tolerance = 0.01;
    private const int ClipperPrecision = 6;
    private const double MiterLimit = 10;

    public static Plane XYPlane => Plane.WorldXY;

    /// <summary>
    /// Outlines of bands of the given width centred on the curves, cut square at open ends and mitred at
    /// corners. A closed curve is thickened as two halves cut in the middle of segments, so that each band
    /// is one outline without a hole.
    /// </summary>
    public static IEnumerable<Curve> ThickenCurves(this IEnumerable<Curve> curves, double width)
    {
        foreach (var curve in curves.SelectMany(c => c.IsClosed ? c.Split(new[] { 0.5, (c.PointCount - 1) / 2 + 0.5 }) : new[] { c }))
        {
            var path = new PathD(curve.Points().Select(p => new PointD(p.X, p.Y)));
            foreach (var outline in Clipper.InflatePaths(new PathsD { path }, width / 2, JoinType.Miter, EndType.Butt, MiterLimit, ClipperPrecision))
            {
                yield return new PolylineCurve(outline.Append(outline[0]).Select(p => new Point3d(p.x, p.y, 0)));
            }
        }
    }

    /// <summary>
    /// The closed outline between an open curve and its offset by distance (to the right of its direction
    /// for a positive distance); null when the curve can't be offset, such as one of no length.
    /// </summary>
    public static Curve ThickenNonClosedCurveByOffset(this Curve curve, double distance)
    {
        var offset = curve.Offset(XYPlane, distance, Tolerance, CurveOffsetCornerStyle.Sharp)?.FirstOrDefault();
        return offset == null ? null : new PolylineCurve(curve.Points().Concat(offset.Points().Reverse()).Append(curve.PointAtStart));
    }

    /// <summary>
    /// The union of the curves; the curves themselves when there are fewer than two or the union fails.
    /// </summary>
    public static IEnumerable<Curve> SafeCurveCreateBooleanUnion(IEnumerable<Curve> curves)
    {
        var list = curves.ToList();
        if (list.Count < 2) return list;
        var united = Curve.CreateBooleanUnion(list, Tolerance);
        return united == null || united.Length == 0 ? list : united;
    }

    /// <summary>
    /// What is left of each curve's region after all subtractors are taken away.
    /// </summary>
    public static IEnumerable<Curve> CreateBooleanDifference(IEnumerable<Curve> curves, IEnumerable<Curve> subtractors)
    {
        var cutters = subtractors.ToList();
        return curves.SelectMany(curve => Curve.CreateBooleanDifference(curve, cutters, Tolerance) ?? Array.Empty<Curve>()).ToList();
    }

    /// <summary>
    /// Splits the curves where cutters lie on them: the parts no cutter covers (runs of a curve stay joined,
    /// over the seam of a closed curve too) and the covered parts (one line per covered stretch).
    /// </summary>
    public static (IEnumerable<Curve>, IEnumerable<Curve>) SegmentBasedDifference(IEnumerable<Curve> curves, IEnumerable<Curve> cutters)
    {
        var cutterSegments = cutters.SelectMany(SafeDuplicateSegments).ToList();
        var rest = new List<Curve>();
        var covered = new List<Curve>();
        foreach (var curve in curves)
        {
            var runs = new List<List<Point3d>>();
            List<Point3d> run = null;
            foreach (var segment in curve.SafeDuplicateSegments())
            {
                var length = segment.GetLength();
                var position = 0.0;
                foreach (var (from, to) in Overlaps(segment, cutterSegments).Append((1.0, 1.0)))
                {
                    if ((from - position) * length > Tolerance)
                    {
                        if (run == null)
                        {
                            run = new List<Point3d> { segment.PointAt(position) };
                            runs.Add(run);
                        }
                        run.Add(segment.PointAt(from));
                    }
                    if (to > from)
                    {
                        covered.Add(new LineCurve(segment.PointAt(from), segment.PointAt(to)));
                        run = null;
                    }
                    position = Math.Max(position, to);
                }
            }
            if (curve.IsClosed && runs.Count > 1 && runs[0][0].DistanceTo(curve.PointAtStart) < Tolerance && runs[^1][^1].DistanceTo(curve.PointAtEnd) < Tolerance)
            {
                runs[^1].AddRange(runs[0].Skip(1));
                runs.RemoveAt(0);
            }
            rest.AddRange(runs.Select(r => new PolylineCurve(r)));
        }
        return (rest, covered);
    }

    /// <summary>
    /// True when a segment of the curve lies along a segment of one of the others over some length.
    /// </summary>
    public static bool SegmentBasedIntersectionBool(this Curve curve, IEnumerable<Curve> others)
    {
        var otherSegments = others.SelectMany(SafeDuplicateSegments).ToList();
        return curve.SafeDuplicateSegments().Any(segment => Overlaps(segment, otherSegments).Any());
    }

    /// <summary>
    /// The curve split at the parameters; the curve itself when it can't be split there.
    /// </summary>
    public static IEnumerable<Curve> SplitIfPossible(this Curve curve, IEnumerable<double> t)
    {
        var parameters = t.ToList();
        var pieces = parameters.Count == 0 ? null : curve.Split(parameters);
        return pieces == null || pieces.Length == 0 ? new[] { curve } : pieces;
    }

    /// <summary>
    /// One line per segment; the curve itself when it gives no segments.
    /// </summary>
    public static Curve[] SafeDuplicateSegments(this Curve curve)
    {
        var segments = curve.DuplicateSegments();
        return segments == null || segments.Length == 0 ? new[] { curve } : segments;
    }

    public static IEnumerable<Point3d> EndPoints(this Curve curve)
    {
        return new[] { curve.PointAtStart, curve.PointAtEnd };
    }

    /// <summary>
    /// A closed axis-parallel rectangle centred on the point.
    /// </summary>
    public static Curve ToRectangle(this Point3d center, double width, double height)
    {
        double x0 = center.X - width / 2, x1 = center.X + width / 2, y0 = center.Y - height / 2, y1 = center.Y + height / 2;
        return new PolylineCurve(new[] { new Point3d(x0, y0, center.Z), new Point3d(x1, y0, center.Z), new Point3d(x1, y1, center.Z), new Point3d(x0, y1, center.Z), new Point3d(x0, y0, center.Z) });
    }

    /// <summary>
    /// True when the point lies on the curve.
    /// </summary>
    public static bool Touches(this Curve curve, Point3d point)
    {
        return curve.ClosestPoint(point, out var t) && curve.PointAt(t).DistanceTo(point) < Tolerance;
    }

    /// <summary>
    /// The furniture type named by the block definition; External for a block that names none.
    /// </summary>
    public static FurnitureType GetFurnitureType(this InstanceObject instance)
    {
        return Enum.TryParse(instance.InstanceDefinition.Name, true, out FurnitureType type) ? type : FurnitureType.External;
    }

    private static IEnumerable<Point3d> Points(this Curve curve)
    {
        return Enumerable.Range(0, curve.PointCount).Select(curve.Point);
    }

    /// <summary>
    /// The stretches (as fractions from its start to its end, sorted and merged) of a line segment along
    /// which other segments lie.
    /// </summary>
    private static List<(double From, double To)> Overlaps(Curve segment, IEnumerable<Curve> others)
    {
        var a = segment.PointAtStart;
        var b = segment.PointAtEnd;
        var length = a.DistanceTo(b);
        var stretches = new List<(double From, double To)>();
        foreach (var other in others)
        {
            var (u0, d0) = Project(a, b, length, other.PointAtStart);
            var (u1, d1) = Project(a, b, length, other.PointAtEnd);
            var from = Math.Max(0, Math.Min(u0, u1));
            var to = Math.Min(1, Math.Max(u0, u1));
            if (d0 < Tolerance && d1 < Tolerance && (to - from) * length > Tolerance) stretches.Add((from, to));
        }
        var merged = new List<(double From, double To)>();
        foreach (var stretch in stretches.OrderBy(s => s.From))
        {
            if (merged.Count > 0 && stretch.From <= merged[^1].To) merged[^1] = (merged[^1].From, Math.Max(merged[^1].To, stretch.To));
            else merged.Add(stretch);
        }
        return merged;
    }

    /// <summary>
    /// Where the point falls along the line through a and b (as a fraction of length) and how far off it lies.
    /// </summary>
    private static (double U, double Distance) Project(Point3d a, Point3d b, double length, Point3d p)
    {
        double dx = (b.X - a.X) / length, dy = (b.Y - a.Y) / length;
        double px = p.X - a.X, py = p.Y - a.Y;
        return ((px * dx + py * dy) / length, Math.Abs(px * dy - py * dx));
    }
}
