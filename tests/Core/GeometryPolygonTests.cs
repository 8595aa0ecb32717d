/*
 * Checks the integer polygon operations: area and orientation, in-place transforms with snapping,
 * set operations, splitting by lines, containment, overlap ratio, largest empty rectangle, and
 * building rooms from wall lines. Polygons are built from flat coordinate lists by the Polygon and
 * Square helpers. Expected areas are in squared units, so each one can be checked from side
 * lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;

namespace Tests.Core
{
    public class GeometryPolygonTests
    {
        private static PFPolygon Polygon(params long[] xy)
        {
            // Reads xy as x, y pairs; a trailing odd value is dropped because the count is
            // xy.Length / 2.
            return new PFPolygon(Enumerable.Range(0, xy.Length / 2).Select(i => new IntPoint(xy[2 * i], xy[2 * i + 1])));
        }

        private static PFPolygon Square(long x, long y, long size)
        {
            return Polygon(x, y, x + size, y, x + size, y + size, x, y + size);
        }

        [Fact]
        public void AreaIsPositiveAndMakeCCWTurnsAClockwiseOutline()
        {
            // an L shape given clockwise
            PFPolygon l = Polygon(0, 0, 0, 2000, 1000, 2000, 1000, 1000, 3000, 1000, 3000, 0);

            // Two 1000 x 2000 blocks give 4000000, and the area stays positive even though the
            // outline runs clockwise.
            Assert.Equal(4000000, l.Area());
            // Vertex 3, (1000, 1000), is the single reflex vertex of the L, and it is still
            // flagged after the outline is reversed.
            Assert.True(l.OuterCorner(3));
            l.MakeCCW();
            // The reversed outline begins with the old last vertex, (3000, 0), which is a convex
            // corner.
            Assert.Equal(new IntPoint(3000, 0), l.Points[0]);
            Assert.True(l.ConvexCorner(0));
            Assert.True(l.OuterCorner(Array.IndexOf(l.Points, new IntPoint(1000, 1000))));
            Assert.Equal(4000000, l.Area());
        }

        [Fact]
        public void RotateMirrorAndScaleRoundTripWithSnapping()
        {
            PFPolygon p = Polygon(0, 0, 3000, 0, 3000, 2000, 0, 2000);
            var anchor = new IntPoint(1000, 500);

            p.Rotate(anchor, Math.PI / 2);
            // (0, 0) lies at offset (-1000, -500) from the anchor. A quarter turn makes that (500,
            // -1000), so the point lands on (1500, -500).
            Assert.Equal(new IntPoint(1500, -500), p.Points[0]);
            p.Rotate(anchor, -Math.PI / 2);
            p.MirrorYZ();
            Assert.Equal(new IntPoint(-3000, 0), p.Points[1]);
            p.MirrorYZ();
            Assert.True(p.Same(Polygon(0, 0, 3000, 0, 3000, 2000, 0, 2000)));

            // 3000 * 1.37 = 4110 snaps to 4100, 2000 * 0.5 = 1000
            p.Scale(new IntPoint(0, 0), 1.37, 0.5, 100);
            Assert.True(p.Same(Polygon(0, 0, 4100, 0, 4100, 1000, 0, 1000)));
        }

        [Fact]
        public void ClipDifferenceAndUnionOfOverlappingRectangles()
        {
            PFPolygon a = Square(0, 0, 1000);
            PFPolygon b = Square(500, 500, 1000);

            var difference = a.ClipDifference(b).ToList();
            Assert.Single(difference);
            // The 500 x 500 overlap comes off a 1000000 square, leaving 750000, and (700, 700)
            // lies in that removed overlap.
            Assert.Equal(750000, difference[0].Area());
            Assert.False(difference[0].Contains(new IntPoint(700, 700)));

            var union = new List<PFPolygon> { a, b }.Union().ToList();
            Assert.Single(union);
            // 1000000 + 1000000 - 250000 = 1750000.
            Assert.Equal(1750000, union[0].Area());

            // a ring keeps its hole
            var ring = Square(0, 0, 3000).ClipDifference(Square(1000, 1000, 1000)).ToList();
            Assert.Single(ring);
            // 9000000 minus the 1000000 hole is 8000000, and the hole's centre does not count as
            // inside.
            Assert.Equal(8000000, ring[0].Area());
            Assert.False(ring[0].FullyContains(new IntPoint(1500, 1500)));
        }

        [Fact]
        public void SplitCutsAPolygonByALineThatCrossesIt()
        {
            PFPolygon room = Polygon(0, 0, 4000, 0, 4000, 3000, 0, 3000);

            var pieces = room.Split(new List<PFLine> { new PFLine(new IntPoint(1000, -500), new IntPoint(1000, 3500)) })
                             .OrderBy(p => p.Area()).ToList();
            Assert.Equal(2, pieces.Count);
            // The cut at x = 1000 leaves pieces of 1000 x 3000 and 3000 x 3000.
            Assert.Equal(3000000, pieces[0].Area());
            Assert.Equal(9000000, pieces[1].Area());

            // a line that stops inside cuts nothing
            Assert.Single(room.Split(new List<PFLine> { new PFLine(new IntPoint(1000, 0), new IntPoint(1000, 2000)) }));
        }

        [Fact]
        public void FullContainmentExcludesTheOutlineAndLinesLeavingThePolygon()
        {
            PFPolygon l = Polygon(0, 0, 3000, 0, 3000, 1000, 1000, 1000, 1000, 2000, 0, 2000);

            Assert.True(l.FullyContains(new IntPoint(500, 500)));
            // (3000, 500) lies on the right edge, so Contains counts it as inside while
            // FullyContains does not.
            Assert.False(l.FullyContains(new IntPoint(3000, 500)));
            Assert.True(l.Contains(new IntPoint(3000, 500)));
            // (2000, 1500) is in the empty corner beside the upright arm.
            Assert.False(l.Contains(new IntPoint(2000, 1500)));

            var inside = new PFLine(new IntPoint(500, 500), new IntPoint(2500, 500));
            var onOutline = new PFLine(new IntPoint(0, 0), new IntPoint(3000, 0));
            var acrossTheNotch = new PFLine(new IntPoint(500, 1500), new IntPoint(2500, 1500));
            var kept = l.FilterOnFullContainment(new List<PFLine> { inside, onOutline, acrossTheNotch });
            // The bottom edge is kept even though its points are not fully contained. The line at
            // y = 1500 leaves the polygon at x = 1000 and is dropped. The kept lines keep their
            // input order and are the same instances.
            Assert.Equal(new[] { inside, onOutline }, kept);
        }

        [Fact]
        public void IntersectionOverUnionOfShiftedSquares()
        {
            // overlap 500 x 1000 of a union of 1500 x 1000
            Assert.Equal(1.0 / 3.0, Geo.JI(Square(0, 0, 1000), Polygon(500, 0, 1500, 0, 1500, 1000, 500, 1000)), 9);
            Assert.Equal(0.0, Geo.JI(Square(0, 0, 1000), Square(2000, 0, 1000)));
        }

        [Fact]
        public void LargestEmptyRectangleOfAnLShapeAvoidsObstacles()
        {
            // arms 4000 x 1000 and 1000 x 3000
            PFPolygon l = Polygon(0, 0, 4000, 0, 4000, 1000, 1000, 1000, 1000, 3000, 0, 3000);

            PFBoundingBox largest = l.LargestEmptyRectangle(false);
            // The 4000 x 1000 arm (4000000) beats the 1000 x 3000 arm (3000000).
            Assert.Equal((0L, 4000L, 0L, 1000L), (largest.X.Va, largest.X.Vb, largest.Y.Va, largest.Y.Vb));

            // a wall across the long arm at x = 2000 leaves the vertical arm
            var wall = new PFLine(new IntPoint(2000, 0), new IntPoint(2000, 1000));
            // The wall leaves at most 2000 x 1000 of the long arm, so the 3000000 upright arm
            // wins.
            largest = l.LargestEmptyRectangle(false, new List<PFLine> { wall });
            Assert.Equal((0L, 1000L, 0L, 3000L), (largest.X.Va, largest.X.Vb, largest.Y.Va, largest.Y.Vb));
        }

        [Fact]
        public void LinesToInternalPolygonsGivesTwoRoomsFromAnOutlineAndOneInnerWall()
        {
            var lines = new List<PFLine>
            {
                new PFLine(new IntPoint(0, 0), new IntPoint(6000, 0)),
                new PFLine(new IntPoint(6000, 0), new IntPoint(6000, 4000)),
                new PFLine(new IntPoint(6000, 4000), new IntPoint(0, 4000)),
                new PFLine(new IntPoint(0, 4000), new IntPoint(0, 0)),
                // inner wall, overshooting the outline, plus a loose stub that encloses nothing
                new PFLine(new IntPoint(2000, -100), new IntPoint(2000, 4000)),
                new PFLine(new IntPoint(4000, 0), new IntPoint(4000, 1500))
            };

            // The inner wall splits 6000 x 4000 into 2000 x 4000 and 4000 x 4000. The stub ends
            // inside the right room and splits nothing.
            var rooms = lines.LinesToInternalPolygons().OrderBy(p => p.Area()).ToList();

            Assert.Equal(2, rooms.Count);
            Assert.Equal(8000000, rooms[0].Area());
            Assert.Equal(16000000, rooms[1].Area());
            Assert.True(rooms[0].Same(Polygon(0, 0, 2000, 0, 2000, 4000, 0, 4000)));
            Assert.All(rooms, r => Assert.True(PolygonIsCCW(r)));
            Assert.False(rooms.ContainsDonuts());
        }

        private static bool PolygonIsCCW(PFPolygon p)
        {
            // Works on a copy so the tested polygon is left as it is. If MakeCCW leaves the first
            // two points where they were, the outline already ran counter-clockwise.
            var copy = p.DeepCopy();
            copy.MakeCCW();
            return copy.Points[0] == p.Points[0] && copy.Points[1] == p.Points[1];
        }
    }
}
