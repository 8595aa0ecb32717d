using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Point, vector and line helpers. Vectors are IntPoints; angles are radians, counter-clockwise
    /// positive.
    /// </summary>
    public static partial class Geo
    {
        /// <summary>
        /// (0, 0).
        /// </summary>
        public static readonly IntPoint origin = new IntPoint(0, 0);

        /// <summary>
        /// The unit vector (0, 1): the facing direction of furniture at rotation 0.
        /// </summary>
        public static readonly IntPoint unitY = new IntPoint(0, 1);

        public static double Distance(IntPoint a, IntPoint b)
        {
            return LineMath.Dist(a, b);
        }

        public static bool SamePoint(this IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static PFPoint ToPFPoint(this IntPoint point)
        {
            return new PFPoint(point);
        }

        /// <summary>
        /// The vector from a to b.
        /// </summary>
        public static IntPoint VectorTwoPoint(IntPoint a, IntPoint b)
        {
            return new IntPoint(b.X - a.X, b.Y - a.Y);
        }

        /// <summary>
        /// The point moved by the vector.
        /// </summary>
        public static IntPoint TranslatePoint(IntPoint point, IntPoint vector)
        {
            return new IntPoint(point.X + vector.X, point.Y + vector.Y);
        }

        /// <summary>
        /// The point moved by length along the direction of vector.
        /// </summary>
        public static IntPoint TranslatePoint(IntPoint point, IntPoint vector, double length)
        {
            return TranslatePoint(point, ScaleVectorToAbsoluteLength(vector, length));
        }

        /// <summary>
        /// The point moved by the vector (same as TranslatePoint).
        /// </summary>
        public static IntPoint Move(this IntPoint point, IntPoint vector)
        {
            return TranslatePoint(point, vector);
        }

        public static IntPoint NegateVector(IntPoint vector)
        {
            return new IntPoint(-vector.X, -vector.Y);
        }

        public static double VectorLength(IntPoint vector)
        {
            return Math.Sqrt((double)vector.X * vector.X + (double)vector.Y * vector.Y);
        }

        /// <summary>
        /// The vector multiplied by factor.
        /// </summary>
        public static IntPoint ScaleVector(IntPoint vector, int factor)
        {
            return new IntPoint(vector.X * factor, vector.Y * factor);
        }

        /// <summary>
        /// The vector with the same direction and the given length (rounded); a negative length
        /// points the other way. A zero vector stays zero.
        /// </summary>
        public static IntPoint ScaleVectorToAbsoluteLength(IntPoint vector, double length)
        {
            double current = VectorLength(vector);
            if (current == 0)
            {
                return new IntPoint(0, 0);
            }

            double f = length / current;
            return new IntPoint(LineMath.Round(vector.X * f), LineMath.Round(vector.Y * f));
        }

        /// <summary>
        /// Signed angle in (-pi, pi] that turns vector a onto vector b.
        /// </summary>
        public static double AngleBetween(IntPoint a, IntPoint b)
        {
            double cross = (double)a.X * b.Y - (double)a.Y * b.X;
            double dot = (double)a.X * b.X + (double)a.Y * b.Y;
            return Math.Atan2(cross, dot);
        }

        /// <summary>
        /// Counter-clockwise angle in [0, 2 pi) that turns vector a onto vector b.
        /// </summary>
        public static double AngleBetweenPositive(IntPoint a, IntPoint b)
        {
            double angle = AngleBetween(a, b);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// Unsigned angle in [0, pi] between the two vectors.
        /// </summary>
        public static double AngleTo(this IntPoint a, IntPoint b)
        {
            return Math.Abs(AngleBetween(a, b));
        }

        /// <summary>
        /// Signed angle at center that turns the direction to a onto the direction to b.
        /// </summary>
        public static double Angle(IntPoint center, IntPoint a, IntPoint b)
        {
            return AngleBetween(VectorTwoPoint(center, a), VectorTwoPoint(center, b));
        }

        /// <summary>
        /// The angle turned a quarter turn counter-clockwise and wrapped into [0, 2 pi).
        /// </summary>
        public static double Rotate90Wrap(double angle)
        {
            double turned = (angle + Math.PI / 2) % (2 * Math.PI);
            return turned < 0 ? turned + 2 * Math.PI : turned;
        }

        /// <summary>
        /// Quarter turns to radians: 1 is pi / 2.
        /// </summary>
        public static double OrthogonalIntRotationToRotation(int quarterTurns)
        {
            return quarterTurns * Math.PI / 2;
        }

        /// <summary>
        /// The point turned about anchor by angle, rounded.
        /// </summary>
        public static IntPoint RotatePoint(IntPoint anchor, IntPoint point, double angle)
        {
            return LineMath.Rotate(point, anchor, angle);
        }

        /// <summary>
        /// The unit facing direction of a rotation, rounded: rotation 0 faces (0, 1).
        /// </summary>
        public static IntPoint RotationToVector(double rotation)
        {
            return new IntPoint(LineMath.Round(-Math.Sin(rotation)), LineMath.Round(Math.Cos(rotation)));
        }

        public static bool PointInCollection(IEnumerable<IntPoint> collection, IntPoint point)
        {
            return collection.Any(p => p == point);
        }

        /// <summary>
        /// Indexes of the points equal to point.
        /// </summary>
        public static IEnumerable<int> MatchingPointIndexes(IntPoint point, IntPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] == point)
                {
                    yield return i;
                }
            }
        }

        public static int ClosestPointIndex(IntPoint point, IEnumerable<IntPoint> points)
        {
            return LineMath.ArgMin(points.ToList(), p => LineMath.Dist(p, point));
        }

        public static IntPoint ClosestPoint(IntPoint point, IEnumerable<IntPoint> points)
        {
            var list = points.ToList();
            return list[ClosestPointIndex(point, list)];
        }

        public static int ClosestLineIndex(IntPoint point, IEnumerable<PFLine> lines)
        {
            return LineMath.ArgMin(lines.ToList(), l => l.Distance(point));
        }

        public static PFLine ClosestLine(IntPoint point, IEnumerable<PFLine> lines)
        {
            var list = lines.ToList();
            return list[ClosestLineIndex(point, list)];
        }

        /// <summary>
        /// The closest point to point on any of the lines.
        /// </summary>
        public static IntPoint CPLines(IEnumerable<PFLine> lines, IntPoint point)
        {
            return ClosestLine(point, lines).CPPoint(point);
        }

        /// <summary>
        /// The distance from point to the closest of the lines; double.MaxValue when there are none
        /// (a room without facade).
        /// </summary>
        public static double CPDistanceLines(IEnumerable<PFLine> lines, IntPoint point)
        {
            return lines.Select(l => l.Distance(point)).DefaultIfEmpty(double.MaxValue).Min();
        }

        /// <summary>
        /// The distance from point to the closest of the polylines; double.MaxValue when there are
        /// none (a room without facade).
        /// </summary>
        public static double CPDistancePolylines(IEnumerable<PFPolyline> polylines, IntPoint point)
        {
            return polylines.Select(p => ((PFMultiPoint)p).Distance(point)).DefaultIfEmpty(double.MaxValue).Min();
        }

        public static double SumLengthMultiPoints(IEnumerable<PFMultiPoint> multiPoints)
        {
            return multiPoints.Sum(m => m.Length());
        }

        public static double Length(this IEnumerable<PFLine> lines)
        {
            return lines.Sum(l => l.Length());
        }

        /// <summary>
        /// Every segment of the polylines as a line.
        /// </summary>
        public static List<PFLine> PolylinesToLines(this IEnumerable<PFPolyline> polylines)
        {
            return polylines.SelectMany(p => ((PFMultiPoint)p).ExplodeToLines()).ToList();
        }

        /// <summary>
        /// The lines at least minLength long.
        /// </summary>
        public static PFLine[] KeepLongLines(this PFLine[] lines, int minLength)
        {
            return lines.Where(l => l.Length() >= minLength).ToArray();
        }

        /// <summary>
        /// The lines at least minLength long.
        /// </summary>
        public static IEnumerable<PFLine> KeepLongLines(this IEnumerable<PFLine> lines, int minLength)
        {
            return lines.Where(l => l.Length() >= minLength).ToList();
        }

        /// <summary>
        /// True when any two boxes overlap with a positive area.
        /// </summary>
        public static bool BBIntersection(List<PFBoundingBox> boxes)
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var a = boxes[i];
                    var b = boxes[j];
                    if (Math.Min(a.X.Vb, b.X.Vb) > Math.Max(a.X.Va, b.X.Va) && Math.Min(a.Y.Vb, b.Y.Vb) > Math.Max(a.Y.Va, b.Y.Va))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chains lines that share end points into polylines, flipping lines where needed. Every
        /// line ends up in exactly one polyline.
        /// </summary>
        public static List<PFPolyline> RandomlyJoinLines(List<PFLine> lines)
        {
            var unused = lines.ToList();
            var result = new List<PFPolyline>();
            while (unused.Count > 0)
            {
                var chain = new List<IntPoint> { unused[0].Start(), unused[0].End() };
                unused.RemoveAt(0);
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    for (int i = 0; i < unused.Count; i++)
                    {
                        IntPoint s = unused[i].Start(), e = unused[i].End();
                        if (s == chain[chain.Count - 1]) chain.Add(e);
                        else if (e == chain[chain.Count - 1]) chain.Add(s);
                        else if (e == chain[0]) chain.Insert(0, s);
                        else if (s == chain[0]) chain.Insert(0, e);
                        else continue;
                        unused.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                result.Add(new PFPolyline(chain));
            }
            return result;
        }

        /// <summary>
        /// The lines without repeats; a line counts as a repeat of another with the same ends in
        /// either direction. The first one is kept.
        /// </summary>
        public static List<PFLine> RemoveDuplicates(this IEnumerable<PFLine> lines)
        {
            var seen = new HashSet<(IntPoint, IntPoint)>();
            var result = new List<PFLine>();
            foreach (var line in lines)
            {
                IntPoint a = line.Start(), b = line.End();
                var key = a.X < b.X || (a.X == b.X && a.Y <= b.Y) ? (a, b) : (b, a);
                if (seen.Add(key))
                {
                    result.Add(line);
                }
            }
            return result;
        }

        /// <summary>
        /// Each line cut at the given points lying on it (within 1 unit) strictly between its ends.
        /// </summary>
        public static List<PFLine> SplitLinesWithPoints(List<PFLine> lines, IEnumerable<IntPoint> points)
        {
            var pointList = points.ToList();
            var result = new List<PFLine>();
            foreach (var line in lines)
            {
                var cuts = pointList.Where(line.Touches).Select(p => LineMath.Parameter(p, line.Start(), line.End()));
                result.AddRange(LineMath.CutAt(line, cuts));
            }
            return result;
        }

        /// <summary>
        /// Each line cut wherever another line crosses or touches it; zero-length pieces are dropped.
        /// </summary>
        public static List<PFLine> SplitLinesWithEachOther(this IEnumerable<PFLine> lines)
        {
            var list = lines.ToList();
            var result = new List<PFLine>();
            for (int i = 0; i < list.Count; i++)
            {
                result.AddRange(list[i].SplitWithLines(list.Where((_, j) => j != i)));
            }
            return result;
        }

        /// <summary>
        /// Merges horizontal lines on the same y, and vertical lines on the same x, that overlap or
        /// meet end to end into single lines. Other lines are passed on unchanged.
        /// </summary>
        public static IEnumerable<PFLine> AxisAlignedLineUnion(this IEnumerable<PFLine> lines)
        {
            var result = new List<PFLine>();
            var horizontal = new Dictionary<long, List<(long, long)>>();
            var vertical = new Dictionary<long, List<(long, long)>>();
            foreach (var line in lines)
            {
                IntPoint a = line.Start(), b = line.End();
                if (a.Y == b.Y && a.X != b.X)
                {
                    LineMath.AddTo(horizontal, a.Y, (Math.Min(a.X, b.X), Math.Max(a.X, b.X)));
                }
                else if (a.X == b.X && a.Y != b.Y)
                {
                    LineMath.AddTo(vertical, a.X, (Math.Min(a.Y, b.Y), Math.Max(a.Y, b.Y)));
                }
                else
                {
                    result.Add(line);
                }
            }

            foreach (var pair in horizontal)
            {
                foreach (var (va, vb) in LineMath.MergeIntervals(pair.Value))
                {
                    result.Add(new PFLine(new IntPoint(va, pair.Key), new IntPoint(vb, pair.Key)));
                }
            }

            foreach (var pair in vertical)
            {
                foreach (var (va, vb) in LineMath.MergeIntervals(pair.Value))
                {
                    result.Add(new PFLine(new IntPoint(pair.Key, va), new IntPoint(pair.Key, vb)));
                }
            }

            return result;
        }

        /// <summary>
        /// Divides wall lines (already cut at every meeting point) into walls that enclose rooms and
        /// walls that do not. A wall encloses a room when it lies on a cycle of walls, i.e. it is
        /// not a bridge of the graph whose nodes are the line ends.
        /// </summary>
        public static Tuple<IEnumerable<PFLine>, IEnumerable<PFLine>> SplitByCellBounding(this IEnumerable<PFLine> lines)
        {
            var list = lines.ToList();
            var bridges = LineMath.Bridges(list);
            var roomWalls = list.Where((_, i) => !bridges.Contains(i)).ToList();
            var nonRoomWalls = list.Where((_, i) => bridges.Contains(i)).ToList();
            return Tuple.Create<IEnumerable<PFLine>, IEnumerable<PFLine>>(roomWalls, nonRoomWalls);
        }
    }

    /// <summary>
    /// Extension forms of Geo's point members. Geo keeps the plain static forms, because callers
    /// also use them through `using static Geometry.Geo`, which does not bring extension methods
    /// in as simple names.
    /// </summary>
    public static class IntPointExtensions
    {
        public static double Distance(this IntPoint a, IntPoint b)
        {
            return Geo.Distance(a, b);
        }

        public static IntPoint VectorTwoPoint(this IntPoint a, IntPoint b)
        {
            return Geo.VectorTwoPoint(a, b);
        }

        public static IntPoint TranslatePoint(this IntPoint point, IntPoint vector)
        {
            return Geo.TranslatePoint(point, vector);
        }

        public static IntPoint ScaleVectorToAbsoluteLength(this IntPoint vector, double length)
        {
            return Geo.ScaleVectorToAbsoluteLength(vector, length);
        }
    }

    /// <summary>
    /// Numeric helpers of the point and line code.
    /// </summary>
    internal static class LineMath
    {
        public const double Tolerance = 1.0;

        public static long Round(double value)
        {
            return (long)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Rounded to the nearest multiple of snapping (to the nearest integer for snapping 1 or less).
        /// </summary>
        public static long Snap(double value, long snapping)
        {
            return snapping > 1 ? Round(value / snapping) * snapping : Round(value);
        }

        public static double Dist(IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static IntPoint Rotate(IntPoint p, IntPoint anchor, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double dx = p.X - anchor.X, dy = p.Y - anchor.Y;
            return new IntPoint(anchor.X + Round(dx * c - dy * s), anchor.Y + Round(dx * s + dy * c));
        }

        public static IntPoint Scale(IntPoint p, IntPoint anchor, double sx, double sy, long snapping)
        {
            return new IntPoint(Snap(anchor.X + (p.X - anchor.X) * sx, snapping), Snap(anchor.Y + (p.Y - anchor.Y) * sy, snapping));
        }

        /// <summary>
        /// Position of the projection of p on the line through a and b: 0 at a, 1 at b.
        /// </summary>
        public static double Parameter(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            return len2 == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2;
        }

        public static (double X, double Y) At(IntPoint a, IntPoint b, double t)
        {
            return (a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }

        public static IntPoint RoundedAt(IntPoint a, IntPoint b, double t)
        {
            var (x, y) = At(a, b, t);
            return new IntPoint(Round(x), Round(y));
        }

        public static (double X, double Y) Closest(IntPoint p, IntPoint a, IntPoint b)
        {
            return At(a, b, Math.Clamp(Parameter(p, a, b), 0, 1));
        }

        public static double SegmentDistance(double px, double py, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0 ? 0 : Math.Clamp(((px - a.X) * dx + (py - a.Y) * dy) / len2, 0, 1);
            double cx = a.X + dx * t - px, cy = a.Y + dy * t - py;
            return Math.Sqrt(cx * cx + cy * cy);
        }

        public static double SegmentDistance(IntPoint p, IntPoint a, IntPoint b)
        {
            return SegmentDistance(p.X, p.Y, a, b);
        }

        /// <summary>
        /// Distance from p to the infinite line through a and b.
        /// </summary>
        public static double LineDistance(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            return len == 0 ? Dist(p, a) : Math.Abs((p.X - a.X) * dy - (p.Y - a.Y) * dx) / len;
        }

        /// <summary>
        /// 1 inside, 0 on the outline (within 1e-6), -1 outside.
        /// </summary>
        public static int Classify(double px, double py, IntPoint[] outline)
        {
            bool inside = false;
            int n = outline.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                IntPoint a = outline[j], b = outline[i];
                if (SegmentDistance(px, py, a, b) < 1e-6)
                {
                    return 0;
                }

                if ((a.Y > py) != (b.Y > py) && px < (b.X - a.X) * (py - a.Y) / (double)(b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside ? 1 : -1;
        }

        /// <summary>
        /// Parameters on segment ab where segment cd meets it: the crossing point, or for
        /// overlapping collinear segments the projections of c and d.
        /// </summary>
        public static IEnumerable<double> MeetParameters(IntPoint a, IntPoint b, IntPoint c, IntPoint d)
        {
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            double denom = rx * sy - ry * sx;
            double qx = c.X - a.X, qy = c.Y - a.Y;
            if (Math.Abs(denom) > 1e-9)
            {
                double t = (qx * sy - qy * sx) / denom;
                double u = (qx * ry - qy * rx) / denom;
                if (u >= -1e-9 && u <= 1 + 1e-9 && t >= -1e-9 && t <= 1 + 1e-9)
                {
                    yield return Math.Clamp(t, 0, 1);
                }
                yield break;
            }

            foreach (var p in new[] { c, d })
            {
                if (SegmentDistance(p, a, b) <= Tolerance)
                {
                    yield return Math.Clamp(Parameter(p, a, b), 0, 1);
                }
            }
        }

        /// <summary>
        /// The line cut at the given parameters; zero-length pieces are dropped.
        /// </summary>
        public static List<PFLine> CutAt(PFLine line, IEnumerable<double> parameters)
        {
            var ts = parameters.Where(t => t > 0 && t < 1).Append(0.0).Append(1.0).OrderBy(t => t).ToList();
            var result = new List<PFLine>();
            for (int i = 0; i + 1 < ts.Count; i++)
            {
                var a = RoundedAt(line.Start(), line.End(), ts[i]);
                var b = RoundedAt(line.Start(), line.End(), ts[i + 1]);
                if (a != b)
                {
                    result.Add(new PFLine(a, b));
                }
            }
            return result;
        }

        /// <summary>
        /// The parts of the line whose pieces, cut at every meeting with the outlines, pass keep
        /// (given the piece's middle). Neighbouring kept pieces are merged.
        /// </summary>
        public static List<PFLine> KeepPieces(PFLine line, IEnumerable<IntPoint[]> outlines, Func<double, double, bool> keep)
        {
            IntPoint a = line.Start(), b = line.End();
            var ts = new List<double> { 0.0, 1.0 };
            foreach (var outline in outlines)
            {
                for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
                {
                    ts.AddRange(MeetParameters(a, b, outline[j], outline[i]));
                }
            }
            ts = ts.Distinct().OrderBy(t => t).ToList();

            var result = new List<PFLine>();
            double? start = null;
            for (int i = 0; i + 1 < ts.Count; i++)
            {
                var (mx, my) = At(a, b, (ts[i] + ts[i + 1]) / 2);
                bool kept = keep(mx, my);
                if (kept && start == null)
                {
                    start = ts[i];
                }

                if (!kept && start != null)
                {
                    AddPiece(result, a, b, start.Value, ts[i]);
                    start = null;
                }
            }

            if (start != null)
            {
                AddPiece(result, a, b, start.Value, 1.0);
            }
            return result;
        }

        private static void AddPiece(List<PFLine> result, IntPoint a, IntPoint b, double t0, double t1)
        {
            var p = RoundedAt(a, b, t0);
            var q = RoundedAt(a, b, t1);
            if (p != q)
            {
                result.Add(new PFLine(p, q));
            }
        }

        public static int ArgMin<T>(IList<T> items, Func<T, double> key)
        {
            int best = 0;
            double bestValue = double.MaxValue;
            for (int i = 0; i < items.Count; i++)
            {
                double value = key(items[i]);
                if (value < bestValue)
                {
                    bestValue = value;
                    best = i;
                }
            }
            return best;
        }

        public static void AddTo(Dictionary<long, List<(long, long)>> groups, long key, (long, long) interval)
        {
            if (!groups.TryGetValue(key, out var list))
            {
                list = new List<(long, long)>();
                groups[key] = list;
            }
            list.Add(interval);
        }

        /// <summary>
        /// Sorted union of closed intervals; intervals that touch are merged.
        /// </summary>
        public static List<(long, long)> MergeIntervals(IEnumerable<(long Va, long Vb)> intervals)
        {
            var result = new List<(long, long)>();
            foreach (var (va, vb) in intervals.OrderBy(i => i.Va))
            {
                if (result.Count > 0 && va <= result[^1].Item2)
                {
                    result[^1] = (result[^1].Item1, Math.Max(result[^1].Item2, vb));
                }
                else
                {
                    result.Add((va, vb));
                }
            }
            return result;
        }

        /// <summary>
        /// Indexes of the lines that are bridges of the graph of line ends (lines on no cycle).
        /// </summary>
        public static HashSet<int> Bridges(List<PFLine> lines)
        {
            var nodes = new Dictionary<IntPoint, int>();
            int Node(IntPoint p)
            {
                if (!nodes.TryGetValue(p, out int id))
                {
                    id = nodes.Count;
                    nodes[p] = id;
                }
                return id;
            }

            var adjacency = new List<List<(int To, int Edge)>>();
            for (int e = 0; e < lines.Count; e++)
            {
                int u = Node(lines[e].Start()), v = Node(lines[e].End());
                while (adjacency.Count < nodes.Count)
                {
                    adjacency.Add(new List<(int, int)>());
                }
                adjacency[u].Add((v, e));
                adjacency[v].Add((u, e));
            }

            var bridges = new HashSet<int>();
            var order = new int[nodes.Count];
            var low = new int[nodes.Count];
            Array.Fill(order, -1);
            int counter = 0;
            for (int root = 0; root < nodes.Count; root++)
            {
                if (order[root] != -1)
                {
                    continue;
                }

                // Iterative depth-first search: (node, edge used to reach it, next neighbour index).
                var stack = new Stack<(int Node, int ViaEdge, int Next)>();
                order[root] = low[root] = counter++;
                stack.Push((root, -1, 0));
                while (stack.Count > 0)
                {
                    var (u, via, next) = stack.Pop();
                    if (next < adjacency[u].Count)
                    {
                        stack.Push((u, via, next + 1));
                        var (w, edge) = adjacency[u][next];
                        if (edge == via)
                        {
                            continue;
                        }

                        if (order[w] == -1)
                        {
                            order[w] = low[w] = counter++;
                            stack.Push((w, edge, 0));
                        }
                        else
                        {
                            low[u] = Math.Min(low[u], order[w]);
                        }
                    }
                    else if (via != -1)
                    {
                        var parent = stack.Peek().Node;
                        low[parent] = Math.Min(low[parent], low[u]);
                        if (low[u] > order[parent])
                        {
                            bridges.Add(via);
                        }
                    }
                }
            }
            return bridges;
        }
    }
}
