/*
 * Checks the asset library and plan jobs. It covers removing assets together with their files,
 * filtering assets by room counts, areas and widths, moving plans that wrap a placed asset,
 * transforming library floorplans, and computing and writing plan features. Assets come from
 * MakeAsset around a 9000 x 7000 rectangle, and floorplans and plan builders come from
 * LibraryJobsTests. Most checks transform a deep copy and compare coordinates or serialised JSON
 * against the untouched original.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using ClipperLib;
using Geometry;
using Geometry.Float;
using Newtonsoft.Json;
using Dorvomex.Entities;
using Dorvomex.Library;
using Dorvomex.RevitAsset;
using Dorvomex.RevitAsset.Asset;
using Dorvomex.RevitAsset.Filter;
using Dorvomex.Settings;

namespace Tests
{
    /// <summary>
    /// xUnit runs tests of one named collection one after another, which matters because the
    /// removal test writes the static library folder setting.
    /// </summary>
    [Collection("CustomSettings")]
    public class AssetJobsTests
    {
        private static Polygon2D Rect(double w, double h) =>
            new Polygon2D(new[] { new Point2D(0, 0), new Point2D(w, 0), new Point2D(w, h), new Point2D(0, h) });

        /// <summary>
        /// Each asset gets the same 9000 x 7000 boundary and drawing, the given file name, and one
        /// rectangular room without holes per name, width, height entry.
        /// </summary>
        private static Asset MakeAsset(string file, params (string Name, double W, double H)[] rooms) =>
            new Asset("source.rvt", new List<long> { 1 }, 0, 0, 0, 2024,
                new FitGeometry(Rect(9000, 7000), new List<Polyline2D>(), new List<Polyline2D>()),
                new AssetDrawing(new List<Polygon2D> { Rect(9000, 7000) }, new List<Polyline2D>(), new List<Polygon2D>(), new List<Polyline2D>()),
                file, DateTime.Now, rooms.Select(r => new RevitRoom(new Polygon2DWithHoles(Rect(r.W, r.H), new List<Polygon2D>()), r.Name)).ToList());

        [Fact]
        public void RemovingAnAssetDeletesItsFilesByTheNameRule()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            // Points the library at a fresh temporary folder so that removal can only delete the
            // files written here.
            CustomSettingsPresenter.CustomSettings.FolderPathRevitLibrary = folder;
            var files = new[] { "a_b.json", "a_fitting_geometry_b.json", "c_d_e.json", "c_fitting_geometry_d_e.json", "c_d_fitting_geometry_e.json" };
            foreach (var f in files)
            {
                File.WriteAllText(Path.Combine(folder, f), "{}");
            }
            var library = new Dorvomex.RevitAsset.Asset.Library();
            var one = MakeAsset("a_b.json");
            var two = MakeAsset("c_d_e.json");
            library.AddAsset(one);
            library.AddAsset(two);

            // Removal is by index, so after the first call the second asset moves to index 0.
            library.RemoveAsset(0);
            Assert.Equal(new[] { two }, library.Assets);
            library.RemoveAsset(0);

            // One underscore: the fitting geometry goes too; two: only the asset file.
            Assert.Equal(files.Skip(3).Order(), Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        }

        [Fact]
        public void FilterManagerPassesByAmountAreaAndWidth()
        {
            var small = MakeAsset("s.json", ("Bed", 2000, 2500), ("Bed", 4000, 4000));
            var large = MakeAsset("l.json", ("Bed", 3000, 4000), ("Bath", 2000, 2000));
            var manager = new FilterManager();
            manager.GenerateRoomFilters(new Dorvomex.RevitAsset.Asset.Library(new(new[] { small, large })));
            var bed = manager.RoomFilters.Single(f => f.Name == "Bed");
            // There is one amount filter per count of Bed rooms found, in asset order: two in the
            // small asset and one in the large.
            Assert.Equal(new[] { 2, 1 }, bed.AmountFilters.Select(a => a.Amount));
            Assert.True(manager.Passes(small) && manager.Passes(large));

            // With the amount 2 filter on, only the small asset, which has two Bed rooms, still
            // passes.
            bed.AmountFilters[0].On = true;
            Assert.Equal((true, false), (manager.Passes(small), manager.Passes(large)));
            bed.AmountFilters[0].On = false;
            // The small asset's 2000 x 2500 Bed (5000000) falls below 10e6, so small fails even
            // though its other Bed is 16000000. The large asset's 12000000 Bed passes.
            bed.AreaFilter.AreaDomain = new Domain1D(10e6, double.MaxValue);
            Assert.Equal((false, true), (manager.Passes(small), manager.Passes(large)));
            bed.AreaFilter.AreaDomain = new Domain1D(0, double.MaxValue);
            // A minimum width of 2800 rejects the small asset's 2000-wide Bed and accepts the
            // large asset's 3000-wide one.
            bed.WidthFilter.Domain = new Domain1D(2800, double.MaxValue);
            Assert.Equal((false, true), (manager.Passes(small), manager.Passes(large)));
        }

        [Fact]
        public void PlanOnAnAssetPlanTurnsAndMovesTheAsset()
        {
            var assetPlan = new AssetPlan(MakeAsset("a.json").DeepCopy(), new AssetReference(1, false, 0.5, new Point2D(10, 20), 0));
            var plan = new Plan(assetPlan);
            // Corner (9000, 7000) lies at offset (8000, 7000) from (1000, 0). A quarter turn gives
            // (-7000, 8000), landing on (-6000, 8000), and the move then makes it (-5995, 8005).
            plan.Rotate(new IntPoint(1000, 0), Math.PI / 2);
            plan.Translate(new IntPoint(5, 5));

            var corner = assetPlan.Asset.FitGeometry.Boundary.Points[2];
            Assert.Equal((-5995.0, 8005.0), (Math.Round(corner.X, 6), Math.Round(corner.Y, 6)));
            Assert.Equal(corner.X, assetPlan.Asset.Drawing.Polygons[0].Points[2].X, 6);
            Assert.Equal(0.5 + Math.PI / 2, assetPlan.AssetReference.Transform.Rotation, 9);
            // (10, 20) turned about (1000, 0), then moved by (5, 5).
            Assert.Equal((985.0, -985.0), (Math.Round(assetPlan.AssetReference.Transform.Translation.X, 6), Math.Round(assetPlan.AssetReference.Transform.Translation.Y, 6)));
        }

        [Fact]
        public void TurnedAssetRecordReplaysToItsGeometry()
        {
            var original = MakeAsset("a.json");
            var reference = new AssetReference(1, true, 0.5, new Point2D(10, 20), 0);
            var placed = original.DeepCopy();
            placed.Transform(reference.Transform);
            // The turn is applied to the placed copy and its reference. Applying the updated
            // transform to a fresh copy of the original must therefore reproduce the turned
            // geometry within 1e-6.
            new Plan(new AssetPlan(placed, reference)).Rotate(new IntPoint(1000, 0), Math.PI / 2);

            var replayed = original.DeepCopy();
            replayed.Transform(reference.Transform);
            Assert.All(placed.FitGeometry.Boundary.Points.Zip(replayed.FitGeometry.Boundary.Points), p => Assert.True(p.First.Distance(p.Second) < 1e-6));
        }

        [Fact]
        public void LibraryFloorplanTransforms()
        {
            var original = LibraryJobsTests.Library()[0];
            string Json(object o) => JsonConvert.SerializeObject(o);
            var plan = original.DeepCopy();

            // The boundary reaches x = 9000, so after mirroring its minimum is -9000.
            plan.MirrorYz();
            Assert.Equal(-9000, plan.Boundary.Points.Min(p => p.X));
            // Rooms stay counter-clockwise: positive shoelace sum.
            Assert.All(plan.Rooms, r => Assert.True(r.Boundary.Points.Zip(r.Boundary.Points.Skip(1).Append(r.Boundary.Points[0])).Sum(e => (double)e.First.X * e.Second.Y - (double)e.Second.X * e.First.Y) > 0));
            plan.MirrorYz();
            Assert.Equal(Json(original), Json(plan));

            // The integer argument counts quarter turns: (9000, 7000) becomes (-7000, 9000), and 1
            // + 3 = 4 turns bring the JSON back exactly.
            plan.Rotate(new IntPoint(0, 0), 1);
            Assert.Contains(new IntPoint(-7000, 9000), plan.Boundary.Points);
            Assert.Equal(Math.PI, plan.Entrance.Rotation, 9);
            plan.Rotate(new IntPoint(0, 0), 3);
            Assert.Equal(Json(original), Json(plan));

            plan.Translate(new IntPoint(100, 200));
            // After the move the corner is (9100, 7200). Scaled about (100, 200) by 2 and 0.5,
            // that gives 100 + 2 * 9000 = 18100 and 200 + 0.5 * 7000 = 3700. The door goes from
            // (4500, 2600) to (4600, 2800) and then to (9100, 1500).
            plan.Scale(new IntPoint(100, 200), Tuple.Create(2.0, 0.5), 10);
            Assert.Contains(new IntPoint(18100, 3700), plan.Boundary.Points);
            Assert.Equal(new IntPoint(9100, 1500), plan.Doors[0].Point.ToIntPoint());
            // The original door is untouched by the copy's transforms.
            Assert.Equal(new IntPoint(4500, 2600), original.Doors[0].Point.ToIntPoint());
        }

        /// <summary>
        /// Every coordinate of the plan, its rooms, their furniture options and its drawing.
        /// </summary>
        private static string Snapshot(Plan p)
        {
            // Putting everything into one JSON string lets a single string comparison catch any
            // part that was left behind or moved twice.
            var d = p.Drawing;
            return JsonConvert.SerializeObject(new object[]
            {
                p.Boundary, p.Facades, p.BackWall, p.NonRoomWall, p.InteriorWall, p.Entrance.Point,
                p.Rooms.Select(r => new object[] { r.Boundary, r.Facade, r.BackWall, r.NonRoomWall, r.Entrance?.Point, r.FurnitureDesigner.FurnitureOptions }),
                d.Walls, d.InteriorWalls, d.ExteriorWalls, d.Glass, d.WindowFrames, d.Doors, d.FurniturePolygons,
                d.FurniturePoints.Select(f => new object[] { f.BasePoint, f.Polylines }),
            });
        }

        [Fact]
        public void PlanRotatesAndTranslatesEveryPartOnce()
        {
            var input = JsonConvert.DeserializeObject<LibraryFloorplan>(File.ReadAllText(Path.Combine(LibraryJobsTests.DataDir, "plan.json")));
            var plan = LibraryJobsTests.MakePlan(input);
            var before = Snapshot(plan);

            plan.Rotate(new IntPoint(1000, 0), Math.PI / 2);
            // The 9000 x 7000 plan now spans x -6000..1000, y -1000..8000; a part turned twice
            // would land below y -1000.
            var numbers = Regex.Matches(Snapshot(plan), "\"Y\":(-?[0-9.]+)").Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
            Assert.All(numbers, y => Assert.InRange(y, -1500, 8500));
            // Three more quarter turns complete a full turn, and the two moves cancel. The
            // snapshots are compared as text, so any leftover rounding in any part fails the test.
            for (int i = 0; i < 3; i++)
            {
                plan.Rotate(new IntPoint(1000, 0), Math.PI / 2);
            }
            plan.Translate(new IntPoint(300, -400));
            plan.Translate(new IntPoint(-300, 400));
            Assert.Equal(before, Snapshot(plan));
        }

        [Fact]
        public void FeaturesAreWrittenAsCsv()
        {
            var plans = LibraryJobsTests.Library().Select(lp => LibraryJobsTests.Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, false))
                .Append(LibraryJobsTests.MakePlan(LibraryJobsTests.Library()[1])).ToList();
            // Each plan yields a map from feature name to value, and the first map's keys become
            // the CSV header.
            var features = plans.Select(PlanFeatures.Compute).ToList();
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "features.csv");

            Dorvomex.Utils.CsvWriter.Write(features.Select(f => f.Values.ToList()).ToList(), features[0].Keys.ToList(), path);

            var lines = File.ReadAllLines(path);
            Assert.Equal(23, features[0].Count);
            Assert.Equal(string.Join(",", features[0].Keys), lines[0]);
            Assert.Equal(features.Select(f => f.Values), lines.Skip(1).Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture))),
                new Comparer());
            // Plan 2: 45 m2 between 10 and 300, four rooms between 1 and 16, both ways of parsing.
            Assert.All(new[] { features[1], features[3] }, f => Assert.Equal(((45 - 10) / 290.0, 3 / 15.0), (f["plan_area"], f["plan_room_count"])));
        }

        [Fact]
        public void FeaturesReadTheEntranceRoomAndTheSecondLargestRoom()
        {
            // Plan 1: 7500 x 6000, entered through a 1400 x 2600 hall; rooms of 25.2, 11.22, 4.94
            // and 3.64 m2 in that order in the library; the hall touches the three others.
            var lp = LibraryJobsTests.Library()[1];
            foreach (var plan in new[] { LibraryJobsTests.Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, false), LibraryJobsTests.MakePlan(lp) })
            {
                var f = PlanFeatures.Compute(plan);
                // Each feature is scaled as (value - minimum) / range: the hall's 1.4 short side
                // over a 2..16 span gives (1.4 - 2) / 14, which is below zero.
                Assert.Equal((1.4 - 2) / 14, f["plan_entrance_room_bounding_box_min"], 9);
                Assert.Equal((2.6 - 3) / 27, f["plan_entrance_room_bounding_box_max"], 9);
                Assert.Equal((11.22 - 8) / 42, f["plan_second_largest_area_room"], 9);
                Assert.Equal((3 - 1) / 9.0, f["max_connectivity_count"], 9);
                Assert.Equal((7.5 - 2) / 28, f["plan_bounding_box_max"], 9);
            }
        }

        private class Comparer : IEqualityComparer<IEnumerable<double>>
        {
            /// <summary>
            /// Zip stops at the shorter sequence, so the count check is needed. The constant hash
            /// code sends every comparison through Equals.
            /// </summary>
            public bool Equals(IEnumerable<double> a, IEnumerable<double> b) => a.Zip(b).All(p => Math.Abs(p.First - p.Second) < 1e-12) && a.Count() == b.Count();
            public int GetHashCode(IEnumerable<double> a) => 0;
        }
    }
}
