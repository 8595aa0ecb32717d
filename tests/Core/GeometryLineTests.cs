/*
 * Checks the integer line, point, raster and bounding-box helpers on small hand-checked
 * coordinates. Each test changes its shapes in place through transforms, extensions or clipping
 * and then compares exact integers, so every expected value can be traced by hand. The Rectangle
 * helper supplies the polygon used for clipping and rasterising.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Utils;

namespace Tests.Core
{
    public class GeometryLineTests
    {
        /// <summary>
        /// Corners run counter-clockwise when x0 &lt; x1 and y0 &lt; y1.
        /// </summary>
        private static PFPolygon Rectangle(long x0, long y0, long x1, long y1)
        {
            return new PFPolygon(new[] { new IntPoint(x0, y0), new IntPoint(x1, y0), new IntPoint(x1, y1), new IntPoint(x0, y1) });
        }

        [Fact]
        public void TransformsRoundTripAndScaleSnaps()
        {
            var line = new PFLine(new IntPoint(1000, 0), new IntPoint(3000, 500));
            var point = new PFPoint(1000, 0);
            var anchor = new IntPoint(500, 500);

            // About (500, 500), the point (1000, 0) sits at offset (500, -500). A quarter turn
            // makes that offset (500, 500), so the point lands on (1000, 1000).
            line.Rotate(anchor, Math.PI / 2);
            point.Rotate(anchor, Math.PI / 2);
            Assert.Equal(new[] { new IntPoint(1000, 1000), new IntPoint(500, 3000) }, line.Points);
            Assert.Equal(new IntPoint(1000, 1000), point.ToIntPoint());
            line.Rotate(anchor, -Math.PI / 2);
            point.Rotate(anchor, -Math.PI / 2);
            Assert.Equal(new[] { new IntPoint(1000, 0), new IntPoint(3000, 500) }, line.Points);
            Assert.Equal(new IntPoint(1000, 0), point.ToIntPoint());

            // MirrorYZ negates X only, so doing it twice restores the inputs.
            line.MirrorYZ();
            point.MirrorYZ();
            Assert.Equal(new[] { new IntPoint(-1000, 0), new IntPoint(-3000, 500) }, line.Points);
            Assert.Equal(-1000, point.X);
            line.MirrorYZ();
            point.MirrorYZ();

            // 3000 * 1.01 = 3030 and 500 * 1.01 = 505 snap to multiples of 100
            line.Scale(new IntPoint(0, 0), 1.01, 1.01, 100);
            point.Scale(new IntPoint(0, 0), Tuple.Create(1.01, 2.0), 100);
            Assert.Equal(new[] { new IntPoint(1000, 0), new IntPoint(3000, 500) }, line.Points);
            Assert.Equal(new IntPoint(1000, 0), point.ToIntPoint());
            // (3000, 500) lies 2000 and 500 from the anchor. Doubling gives (5000, 1000), and the
            // endpoint on the anchor stays put.
            line.Scale(new IntPoint(1000, 0), 2, 2, 1);
            Assert.Equal(new[] { new IntPoint(1000, 0), new IntPoint(5000, 1000) }, line.Points);
        }

        [Fact]
        public void ExtendOffsetAndPointsAlongALine()
        {
            var line = new PFLine(new IntPoint(0, 0), new IntPoint(1000, 0));

            // The start moves back 100 to -100, and the negative end amount pulls the end in from
            // 1000 to 800.
            line.Extend(100, -200);
            Assert.Equal(new[] { new IntPoint(-100, 0), new IntPoint(800, 0) }, line.Points);
            line.ExtendOneSide(200, true);
            Assert.Equal(new IntPoint(1000, 0), line.End());

            // positive offsets go to the left of the direction
            Assert.Equal(new[] { new IntPoint(-100, 50), new IntPoint(1000, 50) }, line.Offset(50).Points);
            Assert.Equal(new IntPoint(300, 0), line.PointOnAbsoluteLength(400.0));
            // With the second argument 1, the 400 is measured back from the end at 1000, which
            // gives 600.
            Assert.Equal(new IntPoint(600, 0), line.PointOnAbsoluteLength(400, 1));
            // Steps of 400 from -100 give -100, 300 and 700. The next step, 1100, passes the end,
            // and the end itself is not added.
            Assert.Equal(new[] { new IntPoint(-100, 0), new IntPoint(300, 0), new IntPoint(700, 0) }, line.DivideByLength(400));
        }

        [Fact]
        public void DifferenceKeepsThePartsOutsideThePolygon()
        {
            var line = new PFLine(new IntPoint(0, 0), new IntPoint(1000, 0));
            var hole = Rectangle(200, -100, 500, 100);

            var parts = line.Difference(hole);

            Assert.Equal(2, parts.Count);
            Assert.Equal(new[] { new IntPoint(0, 0), new IntPoint(200, 0) }, parts[0].Points);
            Assert.Equal(new[] { new IntPoint(500, 0), new IntPoint(1000, 0) }, parts[1].Points);
            // a line running along the outline is not inside it
            Assert.Single(new PFLine(new IntPoint(200, 100), new IntPoint(500, 100)).Difference(hole));
        }

        [Fact]
        public void FillMarksTheCellsWhoseCentreIsInTheRectangle()
        {
            // grid 100, padding 2: cell i spans [(i - 2) * 100, (i - 1) * 100)
            var matrix = new Matrix(10, 10, 2);
            var rectangle = Rectangle(0, 0, 300, 200);

            // Cell centres sit at (i - 1.5) * 100. The x centres 50, 150 and 250 lie inside
            // 0..300, giving i = 2, 3, 4; the y centres 50 and 150 lie inside 0..200, giving i =
            // 2, 3.
            Raster.Fill2D(matrix, 100, 2, rectangle, 1);

            var filled = new List<(int, int)>();
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // Values are laid out as (x * 10 + y) * 2 + channel, and channel 0 must stay
                    // zero.
                    Assert.Equal(0, matrix.Values[(x * 10 + y) * 2]);
                    if (matrix.Values[(x * 10 + y) * 2 + 1] == 1)
                    {
                        filled.Add((x, y));
                    }
                }
            }

            Assert.Equal(new[] { (2, 2), (2, 3), (3, 2), (3, 3), (4, 2), (4, 3) }, filled);
            Assert.Equal(filled.Select(c => Tuple.Create(c.Item1, c.Item2)), Raster.GetCoordinatesInPolygon(100, 2, rectangle));
            // The arguments here go x, y, padding, grid, which is not the order Fill2D uses.
            Assert.Equal(new IntPoint(50, 150), Raster.FromGridCoordinates(2, 3, 2, 100));
        }

        [Fact]
        public void BoundingBoxOfPolylines()
        {
            var polylines = new List<PFPolyline>
            {
                new PFPolyline(new[] { new IntPoint(-100, 50), new IntPoint(400, 300) }),
                new PFPolyline(new[] { new IntPoint(200, -250), new IntPoint(0, 0), new IntPoint(100, 900) })
            };

            // The box spans all points of both polylines: x -100..400 and y -250..900. That gives
            // 500, 1150, the smaller side 500, and the midpoint (150, 325).
            var box = new PFBoundingBox(polylines);

            Assert.Equal(500, box.DiffX());
            Assert.Equal(1150, box.DiffY());
            Assert.Equal(500, box.MinSize());
            Assert.Equal(new IntPoint(150, 325), box.Centroid());
            Assert.Equal(new[] { new IntPoint(-100, -250), new IntPoint(400, -250), new IntPoint(400, 900), new IntPoint(-100, 900) }, box.Corners());
        }
    }
}
