using ClipperLib;

namespace Geometry
{
    /// <summary>
    /// Members of a straight segment. Transforms work in place and round to whole units. The left
    /// side of a line (its direction turned a quarter counter-clockwise) is its positive side: for
    /// an edge of a counter-clockwise polygon that is the inside.
    /// </summary>
    public partial class PFLine
    {
        public IntPoint Start()
        {
            return Points[0];
        }

        public IntPoint End()
        {
            return Points[1];
        }

        /// <summary>
        /// End minus start.
        /// </summary>
        public IntPoint ToVector()
        {
            return new IntPoint(Points[1].X - Points[0].X, Points[1].Y - Points[0].Y);
        }

        /// <summary>
        /// Direction angle in (-pi, pi].
        /// </summary>
        public double Angle()
        {
            return Math.Atan2(Points[1].Y - Points[0].Y, Points[1].X - Points[0].X);
        }

        public bool AxisAligned()
        {
            return Points[0].X == Points[1].X || Points[0].Y == Points[1].Y;
        }

        /// <summary>
        /// Swaps start and end.
        /// </summary>
        public void Reverse()
        {
            Points = new[] { Points[1], Points[0] };
        }

        public PFLine DeepCopy()
        {
            return new PFLine(Points[0], Points[1]);
        }

        public PFPolyline ToPolyline()
        {
            return new PFPolyline(Points);
        }

        public Utils.Domain XDomain()
        {
            return new Utils.Domain(Math.Min(Points[0].X, Points[1].X), Math.Max(Points[0].X, Points[1].X));
        }

        public Utils.Domain YDomain()
        {
            return new Utils.Domain(Math.Min(Points[0].Y, Points[1].Y), Math.Max(Points[0].Y, Points[1].Y));
        }

        /// <summary>
        /// True when point lies on the segment, closer than 1 unit (so a point rounded off a slanted
        /// segment still touches it, while one stepped 1 unit off a corner touches only its own wall).
        /// </summary>
        public bool Touches(IntPoint point)
        {
            return LineMath.SegmentDistance(point, Points[0], Points[1]) < LineMath.Tolerance;
        }

        public double Distance(PFPoint point)
        {
            return Distance(point.ToIntPoint());
        }

        public void Rotate(IntPoint anchor, double angle)
        {
            Points = Points.Select(p => LineMath.Rotate(p, anchor, angle)).ToArray();
        }

        /// <summary>
        /// Turns the point with the given index about the other end, e.g. Rotate(1, a) turns the
        /// end about the start.
        /// </summary>
        public void Rotate(int pointIndex, double angle)
        {
            Points[pointIndex] = LineMath.Rotate(Points[pointIndex], Points[1 - pointIndex], angle);
        }

        public void Translate(IntPoint vector)
        {
            Points = Points.Select(p => new IntPoint(p.X + vector.X, p.Y + vector.Y)).ToArray();
        }

        /// <summary>
        /// Scales about anchor by sx and sy; the result is snapped to multiples of snapping.
        /// </summary>
        public void Scale(IntPoint anchor, double sx, double sy, long snapping)
        {
            Points = Points.Select(p => LineMath.Scale(p, anchor, sx, sy, snapping)).ToArray();
        }

        /// <summary>
        /// Mirrors in the y axis: x becomes -x.
        /// </summary>
        public void MirrorYZ()
        {
            Points = Points.Select(p => new IntPoint(-p.X, p.Y)).ToArray();
        }

        /// <summary>
        /// Lengthens the line by atStart before the start and atEnd after the end, along its
        /// direction; negative values shorten it (past the other end the direction flips).
        /// </summary>
        public void Extend(long atStart, long atEnd)
        {
            IntPoint a = Points[0], b = Points[1];
            double length = LineMath.Dist(a, b);
            if (length == 0)
            {
                return;
            }

            double ux = (b.X - a.X) / length, uy = (b.Y - a.Y) / length;
            Points = new[]
            {
                new IntPoint(LineMath.Round(a.X - ux * atStart), LineMath.Round(a.Y - uy * atStart)),
                new IntPoint(LineMath.Round(b.X + ux * atEnd), LineMath.Round(b.Y + uy * atEnd))
            };
        }

        /// <summary>
        /// Extends (or shortens, for a negative amount) one side only: the end when atEnd is true,
        /// otherwise the start.
        /// </summary>
        public void ExtendOneSide(long amount, bool atEnd)
        {
            if (atEnd)
            {
                Extend(0, amount);
            }
            else
            {
                Extend(amount, 0);
            }
        }

        /// <summary>
        /// Extends (or shortens) the side of the point with the given index: 0 the start, 1 the end.
        /// </summary>
        public void ExtendOneSide(long amount, int pointIndex)
        {
            ExtendOneSide(amount, pointIndex == 1);
        }

        /// <summary>
        /// A copy moved sideways by distance, to the left for positive values.
        /// </summary>
        public PFLine Offset(int distance)
        {
            var copy = DeepCopy();
            copy.Translate(LeftNormal(distance));
            return copy;
        }

        /// <summary>
        /// The rectangle between the line and its Offset(offset) copy.
        /// </summary>
        public PFPolygon RectangleByOffset(int offset)
        {
            var shift = LeftNormal(offset);
            IntPoint a = Points[0], b = Points[1];
            return new PFPolygon(new[]
            {
                a, b, new IntPoint(b.X + shift.X, b.Y + shift.Y), new IntPoint(a.X + shift.X, a.Y + shift.Y)
            });
        }

        /// <summary>
        /// The band of the given total width centred on the line, counter-clockwise.
        /// </summary>
        public PFPolygon Thicken(int width)
        {
            return Band(Points[0], Points[1], width / 2.0);
        }

        /// <summary>
        /// As Thicken, with the band also running half the width past each end.
        /// </summary>
        public PFPolygon ThickenAndExtend(int width)
        {
            var copy = DeepCopy();
            copy.Extend(LineMath.Round(width / 2.0), LineMath.Round(width / 2.0));
            return Band(copy.Points[0], copy.Points[1], width / 2.0);
        }

        /// <summary>
        /// The point length along the line from the start, rounded.
        /// </summary>
        public IntPoint PointOnAbsoluteLength(double length)
        {
            double total = Length();
            return LineMath.RoundedAt(Points[0], Points[1], total == 0 ? 0 : length / total);
        }

        /// <summary>
        /// The point length along the line, measured from the start (fromPointIndex 0) or back
        /// from the end (fromPointIndex 1).
        /// </summary>
        public IntPoint PointOnAbsoluteLength(int length, int fromPointIndex)
        {
            return fromPointIndex == 0 ? PointOnAbsoluteLength(length) : PointOnAbsoluteLength(Length() - length);
        }

        /// <summary>
        /// The point at a fraction of the length from the start: 0.5 is the middle.
        /// </summary>
        public IntPoint PointOnRelativeLength(double fraction)
        {
            return LineMath.RoundedAt(Points[0], Points[1], fraction);
        }

        /// <summary>
        /// Points every length units from the start (included) up to, not including, the end.
        /// </summary>
        public IEnumerable<IntPoint> DivideByLength(int length)
        {
            double total = Length();
            for (double d = 0; d < total; d += length)
            {
                yield return PointOnAbsoluteLength(d);
            }
        }

        /// <summary>
        /// Whether the lines share an end point; Item2 is the index of this line's shared point and
        /// Item3 the index of the other line's far (unshared) point.
        /// </summary>
        public Tuple<bool, int, int> ConnectsToOtherLine(PFLine other)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (Points[i] == other.Points[j])
                    {
                        return Tuple.Create(true, i, 1 - j);
                    }
                }
            }
            return Tuple.Create(false, -1, -1);
        }

        /// <summary>
        /// Points the line the same way as the polygon edge it lies on, taking the polygon as
        /// counter-clockwise, so that its left side faces the polygon's inside.
        /// </summary>
        public void AlignWithPolygon(PFPolygon polygon)
        {
            var mid = Centroid();
            var edge = ((PFMultiPoint)polygon).SegmentPairs().OrderBy(s => LineMath.SegmentDistance(mid, s.A, s.B)).First();
            double area2 = ((PFMultiPoint)polygon).SegmentPairs().Sum(s => (double)s.A.X * s.B.Y - (double)s.B.X * s.A.Y);
            double ex = edge.B.X - edge.A.X, ey = edge.B.Y - edge.A.Y;
            if (area2 < 0)
            {
                ex = -ex;
                ey = -ey;
            }

            var v = ToVector();
            if (v.X * ex + v.Y * ey < 0)
            {
                Reverse();
            }
        }

        /// <summary>
        /// True when the whole line lies on the polygon's outline (within 1 unit).
        /// </summary>
        public bool LaysOn(PFPolygon polygon)
        {
            var outline = polygon.Points;
            if (!Points.All(p => OnOutline(p.X, p.Y, outline)))
            {
                return false;
            }

            return LineMath.KeepPieces(this, new[] { outline }, (x, y) => !OnOutline(x, y, outline)).Count == 0;
        }

        /// <summary>
        /// True when the whole line lies on the polygon's outline (within 1 unit).
        /// </summary>
        public bool LiesFullyOnAxisAlignedPolygon(PFPolygon polygon)
        {
            return LaysOn(polygon);
        }

        /// <summary>
        /// The longest overlap of the line with a polygon edge it runs along: the shared part, the
        /// edge index and whether the overlap has a length (null, -1, false when there is none).
        /// </summary>
        public Tuple<PFLine, int, bool> AxisAlignedOverlap(PFPolygon polygon)
        {
            PFLine best = null;
            int bestIndex = -1;
            double bestLength = 0;
            var edges = ((PFMultiPoint)polygon).SegmentPairs().ToList();
            for (int i = 0; i < edges.Count; i++)
            {
                var edge = new PFLine(edges[i].A, edges[i].B);
                if (!IsCollinear(edge))
                {
                    continue;
                }

                var pieces = LineMath.KeepPieces(this, new[] { new[] { edge.Start(), edge.End() } },
                    (x, y) => LineMath.SegmentDistance(x, y, edge.Start(), edge.End()) <= LineMath.Tolerance);
                foreach (var piece in pieces)
                {
                    if (piece.Length() > bestLength)
                    {
                        best = piece;
                        bestIndex = i;
                        bestLength = piece.Length();
                    }
                }
            }
            return Tuple.Create(best, bestIndex, bestLength > 0);
        }

        /// <summary>
        /// The parts of the line not covered by the other lines that run along it.
        /// </summary>
        public IEnumerable<PFLine> AxisAlignedDifference(IEnumerable<PFLine> others)
        {
            var covering = others.Where(IsCollinear).ToList();
            var outlines = covering.Select(o => new[] { o.Start(), o.End() });
            return LineMath.KeepPieces(this, outlines,
                (x, y) => !covering.Any(o => LineMath.SegmentDistance(x, y, o.Start(), o.End()) <= LineMath.Tolerance));
        }

        /// <summary>
        /// The parts of the line that are not inside the polygon (parts on its outline stay).
        /// </summary>
        public List<PFLine> Difference(PFPolygon polygon)
        {
            return Difference(new[] { polygon });
        }

        /// <summary>
        /// The parts of the line that are inside none of the polygons (parts on an outline stay).
        /// </summary>
        public List<PFLine> Difference(IEnumerable<PFPolygon> polygons)
        {
            var outlines = polygons.Select(p => p.Points).Where(o => o.Length > 2).ToList();
            return LineMath.KeepPieces(this, outlines, (x, y) => outlines.All(o => LineMath.Classify(x, y, o) < 1));
        }

        /// <summary>
        /// The parts of the line inside the polygon or on its outline.
        /// </summary>
        public IEnumerable<PFLine> ClipWithPolygon(PFPolygon polygon)
        {
            var outline = polygon.Points;
            return LineMath.KeepPieces(this, new[] { outline }, (x, y) => LineMath.Classify(x, y, outline) >= 0);
        }

        /// <summary>
        /// The line cut wherever one of the lines crosses or touches it; zero-length pieces are dropped.
        /// </summary>
        public IEnumerable<PFLine> SplitWithLines(IEnumerable<PFLine> lines)
        {
            var cuts = lines.SelectMany(l => LineMath.MeetParameters(Points[0], Points[1], l.Start(), l.End()));
            return LineMath.CutAt(this, cuts);
        }

        /// <summary>
        /// Moves both ends to the closest points of the polygon's outline.
        /// </summary>
        public void RoughProjectionPolygon(PFPolygon polygon)
        {
            Points = Points.Select(p => ((PFMultiPoint)polygon).CPPoint(p)).ToArray();
        }

        private IntPoint LeftNormal(double distance)
        {
            var v = ToVector();
            double length = Length();
            if (length == 0)
            {
                return new IntPoint(0, 0);
            }
            return new IntPoint(LineMath.Round(-v.Y / length * distance), LineMath.Round(v.X / length * distance));
        }

        private bool IsCollinear(PFLine other)
        {
            return LineMath.LineDistance(other.Start(), Points[0], Points[1]) <= LineMath.Tolerance
                && LineMath.LineDistance(other.End(), Points[0], Points[1]) <= LineMath.Tolerance;
        }

        private static bool OnOutline(double x, double y, IntPoint[] outline)
        {
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
            {
                if (LineMath.SegmentDistance(x, y, outline[j], outline[i]) <= LineMath.Tolerance)
                {
                    return true;
                }
            }
            return false;
        }

        private static PFPolygon Band(IntPoint a, IntPoint b, double halfWidth)
        {
            double length = LineMath.Dist(a, b);
            double nx = length == 0 ? 0 : -(b.Y - a.Y) / length * halfWidth;
            double ny = length == 0 ? 0 : (b.X - a.X) / length * halfWidth;
            return new PFPolygon(new[]
            {
                new IntPoint(LineMath.Round(a.X - nx), LineMath.Round(a.Y - ny)),
                new IntPoint(LineMath.Round(b.X - nx), LineMath.Round(b.Y - ny)),
                new IntPoint(LineMath.Round(b.X + nx), LineMath.Round(b.Y + ny)),
                new IntPoint(LineMath.Round(a.X + nx), LineMath.Round(a.Y + ny))
            });
        }
    }
}
