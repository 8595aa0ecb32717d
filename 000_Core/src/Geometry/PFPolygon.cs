using ClipperLib;

namespace Geometry
{
    public partial class PFPolygon
    {
        /// <summary>
        /// The enclosed area, always positive.
        /// </summary>
        public double Area()
        {
            return Math.Abs(PolyMath.SignedArea(Points));
        }

        public void MakeCCW()
        {
            if (PolyMath.SignedArea(Points) < 0)
            {
                Reverse();
            }
        }

        public PFPolygon DeepCopy()
        {
            return new PFPolygon(Points);
        }

        public override void RemoveDuplicatePoints()
        {
            Points = PolyMath.RemoveDuplicates(Points, true);
        }

        /// <summary>
        /// Drops repeated points and points lying straight between their neighbours (the outline is closed).
        /// </summary>
        public override void Simplify()
        {
            Points = PolyMath.Simplify(Points, true);
        }

        /// <summary>
        /// True when the two polygons are the same outline, whatever the start point or direction.
        /// </summary>
        public bool Same(PFPolygon other)
        {
            int n = Points.Length;
            if (other.Points.Length != n)
            {
                return false;
            }
            var reversed = other.Points.Reverse().ToArray();
            for (int shift = 0; shift < n; shift++)
            {
                bool forward = true, backward = true;
                for (int i = 0; i < n && (forward || backward); i++)
                {
                    forward &= Points[i] == other.Points[(i + shift) % n];
                    backward &= Points[i] == reversed[(i + shift) % n];
                }
                if (forward || backward)
                {
                    return true;
                }
            }
            return n == 0;
        }

        public PFBoundingBox MakeBoundingBox()
        {
            return new PFBoundingBox
            {
                X = new Utils.Domain(Points.Min(p => p.X), Points.Max(p => p.X)),
                Y = new Utils.Domain(Points.Min(p => p.Y), Points.Max(p => p.Y))
            };
        }

        // ---- Points against the polygon ----

        /// <summary>
        /// True when the point is inside or on the outline.
        /// </summary>
        public bool Contains(IntPoint point)
        {
            return Clipping.PointInPolygon(point, Clipping.ToPath(Points)) >= 0;
        }

        /// <summary>
        /// True when the point lies on the outline.
        /// </summary>
        public bool Touches(IntPoint point)
        {
            return PolyMath.EdgeIndexTouching(Points, point) >= 0;
        }

        /// <summary>
        /// True when the point is strictly inside, not on the outline.
        /// </summary>
        public bool FullyContains(IntPoint point)
        {
            return !Touches(point) && Clipping.PointInPolygon(point, Clipping.ToPath(Points)) > 0;
        }

        /// <summary>
        /// The smallest distance from any of the points to the outline; infinite when there are no
        /// points (a living room before its doors are placed has no door to cut a hallway at).
        /// </summary>
        public double CP(IEnumerable<IntPoint> points)
        {
            return points.Select(p => Distance(p)).DefaultIfEmpty(double.PositiveInfinity).Min();
        }

        /// <summary>
        /// Index i of the outline segment (Points[i], Points[i + 1]) closest to the point.
        /// </summary>
        public int ClosestSegmentIndex(IntPoint point)
        {
            var segments = PolyMath.Segments(Points, true).ToList();
            int best = 0;
            for (int i = 1; i < segments.Count; i++)
            {
                if (LineMath.SegmentDistance(point, segments[i].a, segments[i].b) < LineMath.SegmentDistance(point, segments[best].a, segments[best].b))
                {
                    best = i;
                }
            }
            return best;
        }

        public PFLine ClosestSegment(IntPoint point)
        {
            var (a, b) = PolyMath.Segments(Points, true).ElementAt(ClosestSegmentIndex(point));
            return new PFLine(a, b);
        }

        /// <summary>
        /// Index of the vertex closest to the point.
        /// </summary>
        public int IndexClosestPoint(IntPoint point)
        {
            int best = 0;
            for (int i = 1; i < Points.Length; i++)
            {
                if (LineMath.Dist(point, Points[i]) < LineMath.Dist(point, Points[best]))
                {
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// The vertex farthest from the point.
        /// </summary>
        public IntPoint FurthestPoint(IntPoint point)
        {
            return Points.OrderByDescending(p => LineMath.Dist(point, p)).First();
        }

        /// <summary>
        /// The length along the outline, from Points[0] in point order, to the outline point closest to the given point.
        /// </summary>
        public double Evaluate(IntPoint point)
        {
            var segments = PolyMath.Segments(Points, true).ToList();
            int index = ClosestSegmentIndex(point);
            double before = segments.Take(index).Sum(s => LineMath.Dist(s.a, s.b));
            var (a, b) = segments[index];
            return before + Math.Clamp(LineMath.Parameter(point, a, b), 0, 1) * LineMath.Dist(a, b);
        }

        /// <summary>
        /// The normal of the outline segment closest to the point, pointing into the polygon; its length is the segment's length.
        /// </summary>
        public IntPoint FindPerpVector(IntPoint point)
        {
            var (a, b) = PolyMath.Segments(Points, true).ElementAt(ClosestSegmentIndex(point));
            return InwardNormal(a, b);
        }

        /// <summary>
        /// The inward normal at the outline segment closest to the line's midpoint.
        /// </summary>
        public IntPoint FindPerpVector(PFLine line)
        {
            var start = line.Points[0];
            var end = line.Points[line.Points.Length - 1];
            return FindPerpVector(new IntPoint((start.X + end.X) / 2, (start.Y + end.Y) / 2));
        }

        /// <summary>
        /// The angle in [0, 2pi) that turns the y axis onto the inward normal at the point: the rotation that makes
        /// an object drawn facing +y face into the room from that wall.
        /// </summary>
        public double FindRotationPerpVector(IntPoint point)
        {
            var n = FindPerpVector(point);
            double angle = Math.Atan2(n.Y, n.X) - Math.PI / 2;
            return (angle % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
        }

        private IntPoint InwardNormal(IntPoint a, IntPoint b)
        {
            long dx = b.X - a.X, dy = b.Y - a.Y;
            return PolyMath.SignedArea(Points) >= 0 ? new IntPoint(-dy, dx) : new IntPoint(dy, -dx);
        }

        /// <summary>
        /// Distance from the point, along the inward normal of its closest segment, to where that ray meets the outline again.
        /// Infinite when it meets nothing.
        /// </summary>
        public double InternalRayDist(IntPoint point)
        {
            var n = FindPerpVector(point);
            double nl = Math.Sqrt((double)n.X * n.X + (double)n.Y * n.Y);
            if (nl == 0)
            {
                return double.PositiveInfinity;
            }
            double rx = n.X / nl, ry = n.Y / nl;
            double best = double.PositiveInfinity;
            foreach (var (a, b) in PolyMath.Segments(Points, true))
            {
                double sx = b.X - a.X, sy = b.Y - a.Y;
                double denom = rx * sy - ry * sx;
                if (denom == 0)
                {
                    continue;
                }
                double qx = a.X - point.X, qy = a.Y - point.Y;
                double s = (qx * sy - qy * sx) / denom;
                double u = (qx * ry - qy * rx) / denom;
                if (s > 1e-6 && u >= 0 && u <= 1 && s < best)
                {
                    best = s;
                }
            }
            return best;
        }

        // ---- Corners ----

        private double TurnAt(int index)
        {
            int n = Points.Length;
            var prev = Points[(index - 1 + n) % n];
            var next = Points[(index + 1) % n];
            double turn = PolyMath.Cross(prev, Points[index], next);
            return PolyMath.SignedArea(Points) >= 0 ? turn : -turn;
        }

        /// <summary>
        /// True when the inside angle at vertex index is below 180 degrees.
        /// </summary>
        public bool ConvexCorner(int index)
        {
            return TurnAt(index) > 0;
        }

        /// <summary>
        /// True when the inside angle at vertex index is above 180 degrees: a corner that juts into the room.
        /// </summary>
        public bool OuterCorner(int index)
        {
            return TurnAt(index) < 0;
        }

        public List<IntPoint> ConvexCorners()
        {
            return Enumerable.Range(0, Points.Length).Where(ConvexCorner).Select(i => Points[i]).ToList();
        }

        /// <summary>
        /// Area divided by the area of the convex hull: 1 for a convex polygon.
        /// </summary>
        public double Convexity()
        {
            var hull = ConvexHull(Points);
            double hullArea = Math.Abs(PolyMath.SignedArea(hull));
            return hullArea == 0 ? 0 : Area() / hullArea;
        }

        private static List<IntPoint> ConvexHull(IEnumerable<IntPoint> points)
        {
            var sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
            {
                return sorted;
            }
            var hull = new List<IntPoint>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in sorted)
                {
                    while (hull.Count >= start + 2 && PolyMath.Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            return hull;
        }

        // ---- Shared outline with other polygons ----

        /// <summary>
        /// Length of outline this polygon shares with the other one.
        /// </summary>
        public double ConnectivityLength(PFPolygon other)
        {
            double total = 0;
            foreach (var (a, b) in PolyMath.Segments(Points, true))
            {
                double len = LineMath.Dist(a, b);
                if (len == 0)
                {
                    continue;
                }
                foreach (var (c, d) in PolyMath.Segments(other.Points, true))
                {
                    if (PolyMath.Cross(a, b, c) != 0 || PolyMath.Cross(a, b, d) != 0)
                    {
                        continue;
                    }
                    double tc = Project(c, a, b), td = Project(d, a, b);
                    double lo = Math.Max(0, Math.Min(tc, td)), hi = Math.Min(1, Math.Max(tc, td));
                    if (hi > lo)
                    {
                        total += (hi - lo) * len;
                    }
                }
            }
            return total;
        }

        private static double Project(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy);
        }

        /// <summary>
        /// How many of the other polygons share more than threshold of outline with this one (this one itself not counted).
        /// </summary>
        public int ConnectivityCount(IEnumerable<PFPolygon> others, int threshold)
        {
            return others.Count(o => !ReferenceEquals(o, this) && !Same(o) && ConnectivityLength(o) > threshold);
        }

        // ---- Clipping ----

        private IntPoint[] CcwPoints()
        {
            return PolyMath.SignedArea(Points) < 0 ? Points.Reverse().ToArray() : Points;
        }

        private static List<PFPolygon> ToPolygons(Clipper2Lib.Paths64 paths)
        {
            return Clipping.ToOutlines(paths).Where(o => o.Length >= 3).Select(o => new PFPolygon(o)).ToList();
        }

        /// <summary>
        /// True when the outlines meet (cross or touch); a polygon lying wholly inside the other
        /// does not count, so a piece of furniture inside a room does not intersect the room.
        /// </summary>
        public bool Intersects(PFPolygon other)
        {
            var own = PolyMath.Segments(Points, true).ToList();
            return PolyMath.Segments(other.Points, true)
                           .Any(s => own.Any(o => PolyMath.MeetParameters(o.a, o.b, s.a, s.b).Any()
                                                  || PolyMath.MeetParameters(s.a, s.b, o.a, o.b).Any()));
        }

        /// <summary>
        /// The points where the line meets the outline.
        /// </summary>
        public List<IntPoint> IntersectsLine(PFLine line)
        {
            var a = line.Points[0];
            var b = line.Points[line.Points.Length - 1];
            return PolyMath.Segments(Points, true)
                           .SelectMany(s => PolyMath.MeetParameters(a, b, s.a, s.b))
                           .Select(t => LineMath.RoundedAt(a, b, t))
                           .Distinct()
                           .ToList();
        }

        public IEnumerable<PFPolygon> ClipDifference(IEnumerable<PFPolygon> others)
        {
            var clip = Clipping.ToPaths(others.Select(o => o.CcwPoints()));
            return ToPolygons(Clipping.Difference(Clipping.ToPaths(new[] { CcwPoints() }), clip));
        }

        public IEnumerable<PFPolygon> ClipDifference(PFPolygon other)
        {
            return ClipDifference(new[] { other });
        }

        public IEnumerable<PFPolygon> ClipIntersection(PFPolygon other)
        {
            return ToPolygons(Clipping.Intersection(Clipping.ToPaths(new[] { CcwPoints() }), Clipping.ToPaths(new[] { other.CcwPoints() })));
        }

        /// <summary>
        /// Grows (positive) or shrinks (negative) the outline by delta with mitred corners.
        /// </summary>
        public List<PFPolygon> Offset(int delta)
        {
            return ToPolygons(Clipping.Offset(Clipping.ToPaths(new[] { CcwPoints() }), delta));
        }

        // ---- Cutting ----

        /// <summary>
        /// Cuts the polygon along the parts of the lines inside it; lines that do not run from outline to
        /// outline (or to another cut) cut nothing. The pieces are counter-clockwise.
        /// </summary>
        public IEnumerable<PFPolygon> Split(List<PFLine> lines)
        {
            var segments = PolyMath.Segments(Points, true).ToList();
            foreach (var line in lines)
            {
                foreach (var (a, b) in PolyMath.Segments(line.Points, false))
                {
                    segments.AddRange(InsidePieces(a, b));
                }
            }
            return PolyMath.Faces(PolyMath.SplitAll(segments)).Select(f => new PFPolygon(PolyMath.Simplify(f, true))).ToList();
        }

        /// <summary>
        /// Cuts the polygon along the straight line from a to b.
        /// </summary>
        public List<PFPolygon> Divide(IntPoint a, IntPoint b)
        {
            return Split(new List<PFLine> { new PFLine(a, b) }).ToList();
        }

        private bool InsideOrOn(double x, double y)
        {
            bool inside = false;
            foreach (var (a, b) in PolyMath.Segments(Points, true))
            {
                double dx = b.X - a.X, dy = b.Y - a.Y;
                double len2 = dx * dx + dy * dy;
                double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / len2));
                double px = a.X + dx * t - x, py = a.Y + dy * t - y;
                if (px * px + py * py < 1e-6)
                {
                    return true;
                }
                if ((a.Y > y) != (b.Y > y) && x < a.X + (y - a.Y) * dx / dy)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// The pieces of segment a-b inside or on the outline, in order from a to b.
        /// </summary>
        private List<(IntPoint a, IntPoint b)> InsidePieces(IntPoint a, IntPoint b)
        {
            var result = new List<(IntPoint a, IntPoint b)>();
            var ts = PolyMath.CutParameters(a, b, PolyMath.Segments(Points, true));
            for (int k = 0; k + 1 < ts.Count; k++)
            {
                var (mx, my) = LineMath.At(a, b, (ts[k] + ts[k + 1]) / 2);
                var p = LineMath.RoundedAt(a, b, ts[k]);
                var q = LineMath.RoundedAt(a, b, ts[k + 1]);
                if (p != q && InsideOrOn(mx, my))
                {
                    result.Add((p, q));
                }
            }
            return result;
        }

        /// <summary>
        /// Joins pieces that follow on end to start into chains.
        /// </summary>
        private static List<List<IntPoint>> Chain(IEnumerable<(IntPoint a, IntPoint b)> pieces)
        {
            var chains = new List<List<IntPoint>>();
            foreach (var (a, b) in pieces)
            {
                if (chains.Count > 0 && chains[chains.Count - 1].Last() == a)
                {
                    chains[chains.Count - 1].Add(b);
                }
                else
                {
                    chains.Add(new List<IntPoint> { a, b });
                }
            }
            return chains;
        }

        /// <summary>
        /// The parts of the line inside or on the polygon.
        /// </summary>
        public List<PFLine> IntersectLineLevel(PFLine line)
        {
            return Chain(InsidePieces(line.Points[0], line.Points[line.Points.Length - 1]))
                   .Select(c => new PFLine(c.First(), c.Last()))
                   .ToList();
        }

        /// <summary>
        /// The parts of the polylines inside or on the polygon, e.g. the stretches of an apartment facade along a room.
        /// </summary>
        public List<PFPolyline> IntersectLineLevel(IEnumerable<PFPolyline> polylines)
        {
            var result = new List<PFPolyline>();
            foreach (var polyline in polylines)
            {
                var pieces = PolyMath.Segments(polyline.Points, false).SelectMany(s => InsidePieces(s.a, s.b));
                result.AddRange(Chain(pieces).Select(c => new PFPolyline(PolyMath.Simplify(c.ToArray(), false))));
            }
            return result;
        }

        /// <summary>
        /// The parts of the outline not covered by the lines (collinear overlap), as polylines in outline order.
        /// </summary>
        public List<PFPolyline> AxisAlignedDifferenceLineLevel(IEnumerable<PFPolyline> lines)
        {
            var cover = lines.SelectMany(l => PolyMath.Segments(l.Points, false)).ToList();
            var pieces = new List<(IntPoint a, IntPoint b)>();
            foreach (var (a, b) in PolyMath.Segments(Points, true))
            {
                if (a == b)
                {
                    continue;
                }
                var covered = new List<(double lo, double hi)>();
                foreach (var (c, d) in cover)
                {
                    if (PolyMath.Cross(a, b, c) == 0 && PolyMath.Cross(a, b, d) == 0)
                    {
                        double tc = Project(c, a, b), td = Project(d, a, b);
                        covered.Add((Math.Min(tc, td), Math.Max(tc, td)));
                    }
                }
                double from = 0;
                foreach (var (lo, hi) in covered.OrderBy(c => c.lo))
                {
                    if (lo > from)
                    {
                        pieces.Add((LineMath.RoundedAt(a, b, from), LineMath.RoundedAt(a, b, Math.Min(lo, 1))));
                    }
                    from = Math.Max(from, hi);
                    if (from >= 1)
                    {
                        break;
                    }
                }
                if (from < 1)
                {
                    pieces.Add((LineMath.RoundedAt(a, b, from), b));
                }
            }
            var chains = Chain(pieces.Where(p => p.a != p.b));
            if (chains.Count > 1 && chains[chains.Count - 1].Last() == chains[0][0])
            {
                chains[chains.Count - 1].AddRange(chains[0].Skip(1));
                chains.RemoveAt(0);
            }
            return chains.Select(c => new PFPolyline(PolyMath.Simplify(c.ToArray(), false))).ToList();
        }

        /// <summary>
        /// The lines that lie wholly inside or on the polygon.
        /// </summary>
        public List<PFLine> FilterOnFullContainment(IEnumerable<PFLine> lines)
        {
            return lines.Where(l =>
            {
                var a = l.Points[0];
                var b = l.Points[l.Points.Length - 1];
                var inside = InsidePieces(a, b).Sum(p => LineMath.Dist(p.a, p.b));
                return Math.Abs(inside - LineMath.Dist(a, b)) < 1;
            }).ToList();
        }

        // ---- Rectangles ----

        /// <summary>
        /// A rectangle on the outline segment closest to the point: it runs offset to either side of the point along
        /// the segment and from depth behind the segment to height into the polygon. Points go counter-clockwise from
        /// the corner behind the segment before the point.
        /// </summary>
        public PFPolygon PerpRectangleFromCenterline(IntPoint point, int depth = 0, int height = 0, double offset = 0)
        {
            var (a, b) = PolyMath.Segments(Points, true).ElementAt(ClosestSegmentIndex(point));
            double len = LineMath.Dist(a, b);
            double ux = (b.X - a.X) / len, uy = (b.Y - a.Y) / len;
            var n = InwardNormal(a, b);
            double nx = n.X / len, ny = n.Y / len;
            IntPoint Corner(double along, double across) => new IntPoint(
                (long)Math.Round(point.X + ux * along + nx * across),
                (long)Math.Round(point.Y + uy * along + ny * across));
            return new PFPolygon(new[]
            {
                Corner(-offset, -depth), Corner(offset, -depth), Corner(offset, height), Corner(-offset, height)
            });
        }

        /// <summary>
        /// The largest axis-aligned rectangle inside the polygon that no obstacle enters: lines and polylines may not
        /// cross it, polygons may not overlap it. Searched on the grid of all distinct coordinates. By area, or with
        /// byShortSide by its shorter side. An empty box when nothing fits.
        /// </summary>
        public PFBoundingBox LargestEmptyRectangle(bool byShortSide, IEnumerable<PFMultiPoint> obstacles = null)
        {
            var obstacleList = (obstacles ?? Enumerable.Empty<PFMultiPoint>()).Where(o => o.Points.Length > 0).ToList();
            var box = MakeBoundingBox();
            var all = Points.Concat(obstacleList.SelectMany(o => o.Points)).ToList();
            var xs = all.Select(p => Math.Min(Math.Max(p.X, box.X.Va), box.X.Vb)).Distinct().OrderBy(v => v).ToList();
            var ys = all.Select(p => Math.Min(Math.Max(p.Y, box.Y.Va), box.Y.Vb)).Distinct().OrderBy(v => v).ToList();
            int nx = xs.Count - 1, ny = ys.Count - 1;
            if (nx < 1 || ny < 1)
            {
                return new PFBoundingBox();
            }

            var segments = PolyMath.Segments(Points, true).ToList();
            var areas = new List<PFPolygon>();
            foreach (var o in obstacleList)
            {
                bool closed = o is PFPolygon && o.Points.Length >= 3;
                segments.AddRange(PolyMath.Segments(o.Points, closed));
                if (closed)
                {
                    areas.Add((PFPolygon)o);
                }
            }

            // blocked cells, and blocked steps between neighbouring cells (a segment on the grid line between them)
            var cell = new int[nx, ny];
            var stepX = new int[nx, ny];
            var stepY = new int[nx, ny];
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    double cx = (xs[i] + xs[i + 1]) / 2.0, cy = (ys[j] + ys[j + 1]) / 2.0;
                    bool blocked = !InsideOrOn(cx, cy) || areas.Any(o => o.InsideOrOn(cx, cy))
                                   || segments.Any(s => CrossesOpenBox(s.a, s.b, xs[i], xs[i + 1], ys[j], ys[j + 1]));
                    cell[i, j] = blocked ? 1 : 0;
                }
            }
            foreach (var (a, b) in segments)
            {
                if (a.X == b.X)
                {
                    int i = xs.IndexOf(a.X);
                    for (int j = 0; j < ny && i > 0 && i < nx; j++)
                    {
                        if (Math.Min(a.Y, b.Y) < ys[j + 1] && Math.Max(a.Y, b.Y) > ys[j])
                        {
                            stepX[i - 1, j] = 1;
                        }
                    }
                }
                if (a.Y == b.Y)
                {
                    int j = ys.IndexOf(a.Y);
                    for (int i = 0; i < nx && j > 0 && j < ny; i++)
                    {
                        if (Math.Min(a.X, b.X) < xs[i + 1] && Math.Max(a.X, b.X) > xs[i])
                        {
                            stepY[i, j - 1] = 1;
                        }
                    }
                }
            }

            var sumCell = Prefix(cell, nx, ny);
            var sumStepX = Prefix(stepX, nx, ny);
            var sumStepY = Prefix(stepY, nx, ny);
            double bestScore = 0, bestArea = 0;
            var best = new PFBoundingBox();
            for (int i0 = 0; i0 < nx; i0++)
            {
                for (int j0 = 0; j0 < ny; j0++)
                {
                    for (int j1 = j0; j1 < ny; j1++)
                    {
                        if (Sum(sumCell, i0, j0, i0, j1) > 0 || (j1 > j0 && Sum(sumStepY, i0, j0, i0, j1 - 1) > 0))
                        {
                            break;
                        }
                        for (int i1 = i0; i1 < nx; i1++)
                        {
                            if (Sum(sumCell, i0, j0, i1, j1) > 0
                                || (i1 > i0 && Sum(sumStepX, i0, j0, i1 - 1, j1) > 0)
                                || (j1 > j0 && Sum(sumStepY, i0, j0, i1, j1 - 1) > 0))
                            {
                                break;
                            }
                            double w = xs[i1 + 1] - xs[i0], h = ys[j1 + 1] - ys[j0];
                            double score = byShortSide ? Math.Min(w, h) : w * h;
                            if (score > bestScore || (score == bestScore && w * h > bestArea))
                            {
                                bestScore = score;
                                bestArea = w * h;
                                best = new PFBoundingBox { X = new Utils.Domain(xs[i0], xs[i1 + 1]), Y = new Utils.Domain(ys[j0], ys[j1 + 1]) };
                            }
                        }
                    }
                }
            }
            return best;
        }

        private static int[,] Prefix(int[,] grid, int nx, int ny)
        {
            var sum = new int[nx + 1, ny + 1];
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    sum[i + 1, j + 1] = grid[i, j] + sum[i, j + 1] + sum[i + 1, j] - sum[i, j];
                }
            }
            return sum;
        }

        private static int Sum(int[,] sum, int i0, int j0, int i1, int j1)
        {
            return sum[i1 + 1, j1 + 1] - sum[i0, j1 + 1] - sum[i1 + 1, j0] + sum[i0, j0];
        }

        /// <summary>
        /// True when segment a-b passes through the open box (x0, x1) x (y0, y1).
        /// </summary>
        private static bool CrossesOpenBox(IntPoint a, IntPoint b, double x0, double x1, double y0, double y1)
        {
            double t0 = 0, t1 = 1;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var checks = new[] { (-dx, a.X - x0), (dx, x1 - a.X), (-dy, a.Y - y0), (dy, y1 - a.Y) };
            foreach (var (p, q) in checks)
            {
                if (p == 0)
                {
                    if (q <= 0)
                    {
                        return false;
                    }
                    continue;
                }
                double r = q / p;
                if (p < 0)
                {
                    t0 = Math.Max(t0, r);
                }
                else
                {
                    t1 = Math.Min(t1, r);
                }
            }
            return t1 - t0 > 1e-9;
        }
    }
}
