/*
 * Tests two services. PredictProgram.Run must give the larger of two rectangles more beds and more
 * rooms in total, without changing the geometry it is given. Fit must rank a library of Revit
 * assets so that the asset with the outline's L shape comes first with score 1, whatever its
 * mirror, rotation or position. A FilterManager built from the library must then restrict the
 * ranking by bed count.
 */
using ClipperLib;
using Dorvomex.PlanLibrary.Meta;
using Dorvomex.RevitAsset;
using Dorvomex.RevitAsset.Asset;
using Dorvomex.RevitAsset.Filter;
using Geometry;
using Geometry.Float;
using Planning.FitRevitAsset;
using Planning.Generate;

namespace Tests
{
    public class PredictAndFitTests
    {
        private static PFPolygon Rectangle(long w, long h) =>
            new PFPolygon(new[] { new IntPoint(0, 0), new IntPoint(w, 0), new IntPoint(w, h), new IntPoint(0, h) });

        [Fact]
        public void PredictProgramGivesMoreRoomsForALargerOutlineAndLeavesTheInputInPlace()
        {
            Dorvomex.Settings.HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;
            var small = Rectangle(6000, 5000);
            var large = Rectangle(18000, 12000);
            var facades = new List<PFPolyline> { new PFPolyline(new[] { new IntPoint(0, 0), new IntPoint(0, 5000) }) };

            // Each entrance point is the middle of its rectangle's bottom edge.
            var smallProgram = PredictProgram.Run(small, facades, new PFPoint(3000, 0), Country.FRA);
            var largeProgram = PredictProgram.Run(large, facades, new PFPoint(9000, 0), Country.FRA);

            // The set of room functions predicted for the large outline.
            Assert.Equal(new[] { "Bath", "Bed", "Circulation", "FuseBox", "Kitchen", "Living", "Storage", "WC", "WalkInCloset" }, largeProgram.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.True(largeProgram["Bed"] > smallProgram["Bed"], $"{largeProgram["Bed"]} beds for the large outline, {smallProgram["Bed"]} for the small one.");
            Assert.True(largeProgram.Values.Sum() > smallProgram.Values.Sum());
            // The raster is drawn on moved copies.
            Assert.Equal(new IntPoint(6000, 5000), small.Points[2]);
            // The same facade list goes into both runs and still holds its original second point.
            Assert.Equal(new IntPoint(0, 5000), facades[0].Points[1]);
        }

        /// <summary>
        /// Reads the numbers as x, y pairs; with an odd count the last number is ignored by the
        /// integer division.
        /// </summary>
        private static Polygon2D Outline(params double[] xy) =>
            new Polygon2D(Enumerable.Range(0, xy.Length / 2).Select(i => new Point2D(xy[2 * i], xy[2 * i + 1])));

        /// <summary>
        /// A footprint with an empty first polyline list and one segment, from (1000, 0) to (2000,
        /// 0), in the second.
        /// </summary>
        private static FitGeometry Footprint(Polygon2D boundary) =>
            new FitGeometry(boundary, new List<Polyline2D>(), new List<Polyline2D> { new Polyline2D(new[] { new Point2D(1000, 0), new Point2D(2000, 0) }) });

        /// <summary>
        /// One 3000 x 3000 room labelled "Bed" per bed.
        /// </summary>
        private static Asset MakeAsset(FitGeometry geometry, int beds) =>
            new Asset
            {
                FitGeometry = geometry,
                RevitRooms = Enumerable.Range(0, beds).Select(_ => new RevitRoom(new Polygon2DWithHoles(Outline(0, 0, 3000, 0, 3000, 3000, 0, 3000), new List<Polygon2D>()), "Bed")).ToList(),
            };

        /// <summary>
        /// A 10000 x 8000 rectangle missing its top-right 6000 x 4000 corner: 40 + 16 = 56 m².
        /// </summary>
        private static Polygon2D LShape() => Outline(0, 0, 10000, 0, 10000, 4000, 4000, 4000, 4000, 8000, 0, 8000);

        [Fact]
        public void FitRanksTheAssetOfTheOutlinesShapeFirstAndHonoursTheFilter()
        {
            // The outline is an L turned off the axes; the Input turns it back.
            var outline = Footprint(LShape());
            // Rotated 0.3 rad about (3000, -7000).
            outline.Rotate(new Point2D(3000, -7000), 0.3);
            // The same L, mirrored, turned a quarter and moved far away, between a rectangle and a square.
            var sameShape = Footprint(LShape());
            sameShape.MirrorYZ();
            sameShape.Rotate(Math.PI / 2);
            sameShape.Translate(new Point2D(50000, 30000));
            var library = new Library();
            // Asset 0 is the 10000 x 8000 rectangle with 1 bed, asset 1 the moved L with 2 beds,
            // and asset 2 a 6000 x 6000 square with 1 bed.
            library.AddAsset(MakeAsset(Footprint(Outline(0, 0, 10000, 0, 10000, 8000, 0, 8000)), 1));
            library.AddAsset(MakeAsset(sameShape, 2));
            library.AddAsset(MakeAsset(Footprint(Outline(0, 0, 6000, 0, 6000, 6000, 0, 6000)), 1));
            var fit = new Fit(new Planning.FitRevitAsset.Input(outline), library);

            // Passing null applies no filter.
            var ranked = fit.Run(null);
            Assert.Equal(1, ranked[0].AssetIndex);
            Assert.Equal(1.0, ranked[0].Score, 6);
            Assert.True(ranked[0].Transform.MirrorYZ);
            // The match is reported as a mirror plus a quarter turn, the same steps used to place
            // the L.
            Assert.Equal(Math.PI / 2, ranked[0].Transform.Rotation, 6);
            // The rectangle covers 56 of its 80 m2 with the L.
            Assert.Equal(0.7, ranked.First(r => r.AssetIndex == 0).Score, 6);
            // Six entries for three assets, so one asset can appear more than once.
            Assert.Equal(6, ranked.Count);
            // Scores never rise down the list.
            Assert.True(ranked.Zip(ranked.Skip(1)).All(p => p.First.Score >= p.Second.Score));

            var filters = new FilterManager();
            filters.GenerateRoomFilters(library);
            // The library has only Bed rooms, so there is one room filter; turning on its amount-1
            // option leaves out asset 1 with its two beds.
            filters.RoomFilters.Single().AmountFilters.Single(a => a.Amount == 1).On = true;
            var filtered = fit.Run(filters);
            Assert.DoesNotContain(filtered, r => r.AssetIndex == 1);
            Assert.Equal(new[] { 0, 2 }, filtered.Select(r => r.AssetIndex).Distinct().OrderBy(i => i));
        }
    }
}
