using Clipper2Lib;
using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Bridge to Clipper2: IntPoint outlines to Path64 and back, boolean operations and offsets.
    /// Closed paths use the non-zero fill rule.
    /// </summary>
    internal static class Clipping
    {
        public static Path64 ToPath(IEnumerable<IntPoint> points)
        {
            var path = new Path64();
            foreach (var p in points)
            {
                path.Add(new Point64(p.X, p.Y));
            }
            return path;
        }

        public static Paths64 ToPaths(IEnumerable<IEnumerable<IntPoint>> outlines)
        {
            var paths = new Paths64();
            foreach (var outline in outlines)
            {
                paths.Add(ToPath(outline));
            }
            return paths;
        }

        public static IntPoint[] ToPoints(Path64 path)
        {
            return path.Select(p => new IntPoint(p.X, p.Y)).ToArray();
        }

        public static List<IntPoint[]> ToPoints(Paths64 paths)
        {
            return paths.Select(ToPoints).ToList();
        }

        /// <summary>
        /// Turns a clipping result into simple outlines (counter-clockwise). A region with holes becomes
        /// one outline that reaches each hole through a zero-width cut, so the outline alone keeps the region.
        /// </summary>
        public static List<IntPoint[]> ToOutlines(Paths64 paths)
        {
            var tree = new PolyTree64();
            var clipper = new Clipper64();
            clipper.AddSubject(paths);
            clipper.Execute(ClipType.Union, FillRule.NonZero, tree);
            var result = new List<IntPoint[]>();
            CollectOutlines(tree, result);
            return result;
        }

        private static void CollectOutlines(PolyPathBase node, List<IntPoint[]> result)
        {
            for (int i = 0; i < node.Count; i++)
            {
                var outer = ChildOf(node, i);
                var ring = ToPoints(outer.Polygon).ToList();
                if (Clipper.Area(outer.Polygon) < 0)
                {
                    ring.Reverse();
                }
                var holes = new List<List<IntPoint>>();
                for (int h = 0; h < outer.Count; h++)
                {
                    var hole = outer.Child(h);
                    var holePoints = ToPoints(hole.Polygon).ToList();
                    if (Clipper.Area(hole.Polygon) > 0)
                    {
                        holePoints.Reverse();
                    }
                    holes.Add(holePoints);
                    CollectOutlines(hole, result);
                }
                foreach (var hole in holes.OrderBy(x => x.Min(p => p.X)))
                {
                    ring = Bridge(ring, hole, holes.Where(x => x != hole));
                }
                result.Add(ring.ToArray());
            }
        }

        private static PolyPath64 ChildOf(PolyPathBase node, int i)
        {
            return node is PolyTree64 tree ? tree.Child(i) : ((PolyPath64)node).Child(i);
        }

        /// <summary>
        /// Joins a hole (clockwise) into a ring (counter-clockwise) through the shortest cut that crosses no edge.
        /// </summary>
        private static List<IntPoint> Bridge(List<IntPoint> ring, List<IntPoint> hole, IEnumerable<List<IntPoint>> otherHoles)
        {
            var edges = new List<(IntPoint, IntPoint)>();
            foreach (var loop in new[] { ring, hole }.Concat(otherHoles))
            {
                for (int i = 0; i < loop.Count; i++)
                {
                    edges.Add((loop[i], loop[(i + 1) % loop.Count]));
                }
            }
            var candidates = from r in Enumerable.Range(0, ring.Count)
                             from h in Enumerable.Range(0, hole.Count)
                             let dx = (double)(ring[r].X - hole[h].X)
                             let dy = (double)(ring[r].Y - hole[h].Y)
                             orderby dx * dx + dy * dy
                             select (r, h);
            var best = candidates.First();
            foreach (var (r, h) in candidates)
            {
                if (!edges.Any(e => CrossesProperly(ring[r], hole[h], e.Item1, e.Item2)))
                {
                    best = (r, h);
                    break;
                }
            }
            var merged = new List<IntPoint>();
            merged.AddRange(ring.Take(best.r + 1));
            for (int k = 0; k <= hole.Count; k++)
            {
                merged.Add(hole[(best.h + k) % hole.Count]);
            }
            merged.Add(ring[best.r]);
            merged.AddRange(ring.Skip(best.r + 1));
            return merged;
        }

        private static bool CrossesProperly(IntPoint a, IntPoint b, IntPoint c, IntPoint d)
        {
            double o1 = Orientation(a, b, c);
            double o2 = Orientation(a, b, d);
            double o3 = Orientation(c, d, a);
            double o4 = Orientation(c, d, b);
            return o1 * o2 < 0 && o3 * o4 < 0;
        }

        private static double Orientation(IntPoint o, IntPoint a, IntPoint b)
        {
            return Math.Sign((double)(a.X - o.X) * (b.Y - o.Y) - (double)(a.Y - o.Y) * (b.X - o.X));
        }

        public static Paths64 Union(Paths64 subject)
        {
            return Clipper.Union(subject, FillRule.NonZero);
        }

        public static Paths64 Union(Paths64 subject, Paths64 clip)
        {
            return Clipper.Union(subject, clip, FillRule.NonZero);
        }

        public static Paths64 Difference(Paths64 subject, Paths64 clip)
        {
            return Clipper.Difference(subject, clip, FillRule.NonZero);
        }

        public static Paths64 Intersection(Paths64 subject, Paths64 clip)
        {
            return Clipper.Intersect(subject, clip, FillRule.NonZero);
        }

        /// <summary>
        /// Grows (delta &gt; 0) or shrinks closed outlines with mitred corners.
        /// </summary>
        public static Paths64 Offset(Paths64 closed, double delta)
        {
            return Clipper.InflatePaths(closed, delta, JoinType.Miter, EndType.Polygon, 4.0, 0.0);
        }

        /// <summary>
        /// Turns open paths into outlines at distance delta; square ends also extend past the ends by delta.
        /// </summary>
        public static Paths64 OffsetOpen(Paths64 open, double delta, bool squareEnds)
        {
            return Clipper.InflatePaths(open, delta, JoinType.Miter, squareEnds ? EndType.Square : EndType.Butt, 4.0, 0.0);
        }

        /// <summary>
        /// The parts of open paths inside the closed clip outlines.
        /// </summary>
        public static Paths64 IntersectOpen(Paths64 open, Paths64 clip)
        {
            return ClipOpen(open, clip, ClipType.Intersection);
        }

        /// <summary>
        /// The parts of open paths outside the closed clip outlines.
        /// </summary>
        public static Paths64 DifferenceOpen(Paths64 open, Paths64 clip)
        {
            return ClipOpen(open, clip, ClipType.Difference);
        }

        private static Paths64 ClipOpen(Paths64 open, Paths64 clip, ClipType clipType)
        {
            var clipper = new Clipper64();
            clipper.AddOpenSubject(open);
            clipper.AddClip(clip);
            var closedResult = new Paths64();
            var openResult = new Paths64();
            clipper.Execute(clipType, FillRule.NonZero, closedResult, openResult);
            return openResult;
        }

        public static double Area(Path64 path)
        {
            return Clipper.Area(path);
        }

        /// <summary>
        /// 1 inside, 0 on the outline, -1 outside.
        /// </summary>
        public static int PointInPolygon(IntPoint point, Path64 path)
        {
            var result = Clipper.PointInPolygon(new Point64(point.X, point.Y), path);
            return result == PointInPolygonResult.IsInside ? 1 : result == PointInPolygonResult.IsOn ? 0 : -1;
        }
    }
}
