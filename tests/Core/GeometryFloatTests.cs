/*
 * Unit tests check floating-point polygon routines on small hand-built shapes: the main rotation
 * of a turned, chamfered rectangle, the intersection-over-union of two shifted squares, and the
 * largest rectangle inside an L shape with a hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry.Float;

namespace Tests.Core
{
    public class GeometryFloatTests
    {
        private static Polygon2D Polygon(params double[] xy)
        {
            // Reads the values as x, y pairs, so an odd last value is dropped.
            return new Polygon2D(Enumerable.Range(0, xy.Length / 2).Select(i => new Point2D(xy[2 * i], xy[2 * i + 1])));
        }

        [Fact]
        public void MainRotationOfARotatedRectangleWithAChamferIsItsAngleModuloHalfPi()
        {
            Polygon2D outline = Polygon(0, 0, 4000, 0, 4000, 1800, 3800, 2000, 0, 2000);
            outline.Rotate(new Point2D(500, 700), 2.0);

            // Turned by 2.0 radians, the expected result is 2.0 - π/2, about 0.43: the turn
            // reduced by a quarter turn.
            Assert.Equal(2.0 - Math.PI / 2, outline.MainRotation(), 6);
        }

        [Fact]
        public void IntersectionOverUnionOfTwoOffsetRectangles()
        {
            Polygon2D a = Polygon(0, 0, 1000, 0, 1000, 1000, 0, 1000);
            Polygon2D b = a.DeepCopy();
            b.Translate(new Point2D(500, 0));

            // Shifted by 500, the squares overlap 500 × 1000 = 500000 of a 1500000 union, giving
            // 1/3.
            Assert.Equal(1.0 / 3, GeoFloat.JI(a, b), 6);
        }

        [Fact]
        public void LargestRectangleInAnLShapeAvoidsTheHole()
        {
            // The wide lower arm (12 x 4) would win without the hole; with it, the tall arm (4 x 10) does.
            Polygon2D outline = Polygon(0, 0, 12, 0, 12, 4, 4, 4, 4, 10, 0, 10);
            var shape = new Polygon2DWithHoles(outline, new List<Polygon2D> { Polygon(6, 1, 8, 1, 8, 3, 6, 3) });
            var grid = new LargestRectangleInPolygonWithHolesCellGrid(shape);
            grid.LargestRectangle();

            Domain2D box = grid.LargestRectanglePolygon.MakeBoundingBox();
            Assert.Equal((0.0, 4.0, 0.0, 10.0), (box.X.Min, box.X.Max, box.Y.Min, box.Y.Max));
            Assert.Equal(40, grid.LargestRectanglePolygon.Area(), 6);
            // The L covers 48 + 24 = 72, less the 2 × 2 hole.
            Assert.Equal(12 * 4 + 4 * 6 - 4, shape.Area(), 6);
        }
    }
}
