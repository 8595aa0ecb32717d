/*
 * These tests cover the plan library. They load library plans from examples/data, add custom plans
 * and index them, and build plans from library geometry through ParseInput. They also check
 * dimension filters, plan statistics, and a save and load of the custom settings. The static
 * DataDir is resolved once, and resolving it also sets HP.modelDirectory. The tests change the
 * static CustomSettingsPresenter.CustomSettings and ExternalFurnitureLibrary.Definitions, so the
 * class joins the serial "CustomSettings" collection.
 */
using ClipperLib;
using Geometry;
using Newtonsoft.Json;
using Dorvomex;
using Dorvomex.Analysis;
using Dorvomex.Entities;
using Dorvomex.Library;
using Dorvomex.PlanFiltering;
using Dorvomex.PlanLibrary;
using Dorvomex.Settings;

namespace Tests
{
    /// <summary>
    /// With DisableParallelization set, xUnit runs this collection on its own, not alongside other
    /// collections. The classes that change shared static settings join it so they cannot overwrite
    /// each other mid-test.
    /// </summary>
    [CollectionDefinition("CustomSettings", DisableParallelization = true)]
    public class CustomSettingsCollection
    {
    }

    [Collection("CustomSettings")]
    public class LibraryJobsTests
    {
        /// <summary>
        /// The static initializer calls FindDataDir once, on first use of the class, so its side
        /// effect on HP.modelDirectory happens before any test here runs.
        /// </summary>
        internal static readonly string DataDir = FindDataDir();

        /// <summary>
        /// examples/data of the source tree, found from this file's path.
        /// </summary>
        private static string FindDataDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            // This is set inside the DataDir lookup, so any test that touches DataDir or Library()
            // also gets the model directory.
            HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;
            // CallerFilePath supplies the compile-time path of this source file, so this climbs
            // from tests/Dorvomex to the tree root and then goes into examples/data. It only works
            // where the source tree is present at run time.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "examples", "data"));
        }

        /// <summary>
        /// Each call goes through the loader again for library.json under DataDir and returns only
        /// its Floorplans array.
        /// </summary>
        internal static LibraryFloorplan[] Library() => Planning.Loader.LoadPlanLibrary(DataDir, "library.json").Floorplans;

        /// <summary>
        /// The walls are a separate argument so a test can pass altered interior walls with the
        /// library plan's own outline, facades and entrance.
        /// </summary>
        internal static ParseInput Input(Dorvomex.Furnishing.Entities.PlanBase p, PFPolyline[] walls) =>
            new ParseInput(p.Boundary, walls, p.Facades, p.Entrance.Point.ToIntPoint());

        /// <summary>
        /// A plan made by ParseInput.MakePlan from the geometry and room types of a library plan.
        /// </summary>
        internal static Plan MakePlan(LibraryFloorplan lp) =>
            Input(lp, lp.InternalWalls).MakePlan(false, lp.Rooms.Select(r => r.RoomFunction).ToList(), lp.Rooms.Select(r => r.Boundary).ToList());

        [Fact]
        public void CustomLibraryIsAddedIndexedAndRemoved()
        {
            // The test starts from a library that holds just the first library plan.
            var library = new Planlibrary(Library().Take(1).ToArray());
            // The base plan is marked non-external so the assertion below can tell it apart from
            // the added plans.
            library.Floorplans[0].Meta.External = false;
            // The custom library points at the same library.json. The four flags asserted below
            // mean AddCustomPlans appends three plans from it.
            CustomSettingsPresenter.CustomSettings.FilePathCustomLibrary = Path.Combine(DataDir, "library.json");
            // This is cleared so the NotNull check below shows that the add-and-index steps fill
            // it.
            Dorvomex.Drawing.ExternalFurnitureLibrary.Definitions = null;

            Create.AddCustomPlans(library);
            library.CreateIndexer();

            // The base plan keeps External false, and each added custom plan comes back flagged
            // true.
            Assert.Equal(new[] { false, true, true, true }, library.Floorplans.Select(p => p.Meta.External));
            var meta = library.Floorplans[1].Meta;
            meta.Firm = null;
            meta.Name = "custom";
            // The serialized form of the copy matches the original even with Firm set to null.
            Assert.Equal(JsonConvert.SerializeObject(meta), JsonConvert.SerializeObject(meta.DeepCopy()));
            Assert.NotNull(Dorvomex.Drawing.ExternalFurnitureLibrary.Definitions);
            Assert.Equal(new Dictionary<int, int> { [0] = 1, [1] = 1, [2] = 2, [3] = 3 }, library.GetIdDictionary());
            Assert.Equal(new ushort[] { 0, 1 }, library.Indexer.Beds[2].OrderBy(i => i));
            // Each of the four plans lands in the NL country bucket.
            Assert.Equal(4, library.Indexer.Countries[(byte)Dorvomex.PlanLibrary.Meta.Country.NL].Count);
            library.RemoveCustomPlans();
            // Only the base plan remains once the custom plans are removed.
            Assert.Single(library.Floorplans);
        }

        [Fact]
        public void IndexerSnapsSizesCountsRoomsAndCodesFacades()
        {
            var plans = Library();
            // 9450 x 7000 = 66.15 m2: area to the nearest m2, width to the nearest metre.
            plans[0].Scale(new IntPoint(0, 0), Tuple.Create(1.05, 1.0));
            var library = new Planlibrary(plans);
            library.CreateIndexer();
            var ix = library.Indexer;

            // Keys are in square millimetres: 66.15 m2 snaps to 66_000_000.
            Assert.Equal(new ushort[] { 0 }, ix.Areas[66_000_000]);
            Assert.Equal(new ushort[] { 0 }, ix.XDims[9000]);
            // Plan 2 has a 8500 dimension, and it appears under the 9000 key.
            Assert.Equal(new ushort[] { 2 }, ix.YDims[9000]); // 8500 rounds up
            Assert.Equal(new ushort[] { 2 }, ix.Beds[3]);
            Assert.Empty(ix.Beds[4]);
            // Three plans have one bath.
            Assert.Equal(3, ix.Baths[1].Count);
            // Plan 0: facades east, north and the top 4400 of the west side; slot 1 is mirrored,
            // slot 2 turned a quarter.
            var info = new IndexerInfo(plans[0]);
            Assert.Equal(new ushort[] { 0x7FF0, 0xFFE0, 0xFF07 }, info.FacadePatterns.Take(3));
            // The expected entry is written as 2 * 8 + 5, which pairs plan 2 with its facade
            // pattern slot 5, the key being that slot's pattern.
            Assert.Contains((ushort)(2 * 8 + 5), ix.FacadeOrientationTypes[new IndexerInfo(plans[2]).FacadePatterns[5]]);
        }

        [Fact]
        public void LibraryPlansParseWithTheirDoorsAndFurniture()
        {
            foreach (var lp in Library())
            {
                // A fresh ParseInput is built for each call, so the three plans do not share an
                // input object.
                var unfurnished = Input(lp, lp.InternalWalls).MakeUnfurnishedPlan(lp);
                var plan = Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, false);
                var extra = Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, true);

                Assert.True(unfurnished.Meta.ParsedInputToRoomsCorrectly);
                Assert.True(plan.Meta.ParsedInputToRoomsCorrectly);
                Assert.Equal(lp.Meta.Id, plan.Meta.LibIndex);
                foreach (var room in plan.Rooms)
                {
                    // Single throws unless exactly one library room has the same boundary, so
                    // parsed rooms must match library rooms one to one by outline.
                    var libRoom = lp.Rooms.Single(r => r.Boundary.Same(room.Boundary));
                    Assert.Equal(libRoom.RoomFunction, room.RoomFunction);
                    // A room's door must be one of the library doors or the plan entrance.
                    Assert.Contains(room.Entrance.Point.ToIntPoint(), lp.Doors.Select(d => d.Point.ToIntPoint()).Append(lp.Entrance.Point.ToIntPoint()));
                    // With the last flag false there is exactly one furniture option, and it
                    // equals the library room's first set, type for type and point for point.
                    Assert.Equal(libRoom.Furniture[0].Points.Select(p => (p.FurnitureType, p.Point.ToIntPoint())),
                        room.FurnitureDesigner.FurnitureOptions.Single().Points.Select(p => (p.FurnitureType, p.Point.ToIntPoint())));
                }
                Assert.Equal(plan.Rooms.Select(r => r.RoomFunction), unfurnished.Rooms.Select(r => r.RoomFunction));
                // With the last flag true, at least one room gets more than one option.
                Assert.Contains(extra.Rooms, r => r.FurnitureDesigner.FurnitureOptions.Count > 1);
            }
        }

        [Fact]
        public void FilterDropsPlansWithSmallBedroomsAndKeepsPlansWithout()
        {
            var lp = Library()[1];
            var withBed = Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, false);
            // The same outline with the bedroom merged into the living room.
            var walls = lp.InternalWalls.Skip(1).Append(new PFPolyline(new[] { new IntPoint(4200, 0), new IntPoint(4200, 2600) })).ToArray();
            var studio = Input(lp, walls).MakePlan(false, new List<string> { "Living", "Bath", "Circulation" },
                new List<PFPolygon> { new PFPolygon(new[] { new IntPoint(0, 0), new IntPoint(4200, 0), new IntPoint(4200, 2600), new IntPoint(7500, 2600), new IntPoint(7500, 6000), new IntPoint(0, 6000) }),
                    lp.Rooms[2].Boundary, lp.Rooms[3].Boundary });
            Assert.True(studio.Meta.ParsedInputToRoomsCorrectly);

            // Bedroom 3300 x 3400 centre lines: 3150 x 3250 inside 200 facade and 100 inner walls.
            var bed = InternalRoomGeometry.GetInternalRooms(withBed).Single(r => r.RoomFunction == "Bed");
            // Worked numbers: 3300 - 100 - 50 = 3150 and 3400 - 100 - 50 = 3250, taking half of
            // each wall off either side, which gives 10.2375 m2.
            Assert.Equal(3150 * 3250, bed.InternalBoundary.Area(), 0);
            // The null entry never comes back in any result below.
            var plans = new List<Plan> { withBed, studio, null };
            // A plan without the room passes, so returning only the studio means "bed " matched
            // the Bed room despite the case and the trailing space. The 10.24 m2 bedroom falls
            // under the bound of 11.
            Assert.Equal(new[] { studio }, DimensionalFilter.Apply(plans, new[] { new DimensionalFilter("bed ", 11, null, null) }));
            // 3200 drops the bedroom plan, while 3100 below keeps it, consistent with its 3150
            // inner side.
            Assert.Equal(new[] { studio }, DimensionalFilter.Apply(plans, new[] { new DimensionalFilter("Bed", null, null, 3200) }));
            // 10 <= 10.24 <= 10.3 and 3150 >= 3100, so both plans pass.
            Assert.Equal(2, DimensionalFilter.Apply(plans, new[] { new DimensionalFilter("Bed", 10, 10.3, 3100) }).Count);
        }

        [Fact]
        public void StatisticsOfLibraryAndParsedPlans()
        {
            var lp = Library()[1];
            // The library-based build and the geometry-only build must give the same statistics.
            foreach (var plan in new[] { Input(lp, lp.InternalWalls).MakePlanFromLibraryPlan(lp, true, false), MakePlan(lp) })
            {
                var stats = new PlanStatistics(plan);
                // The 45 m2 is the 7500 x 6000 outline.
                Assert.Equal(1 - 3.64 / 45, stats.Efficiency, 9);
                Assert.Equal(6000 + 3300 + 2600, stats.WallLength);
                // Living and bedroom have a facade, bath and hall do not.
                Assert.Equal((25.2 + 11.22) / 45, stats.DayLightPenetrationIndex, 9);
            }
        }

        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            // A new temp subdirectory keeps the saved file apart from other runs.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.json");
            var settings = CustomSettingsPresenter.CustomSettings;
            settings.FilePathCustomLibrary = "custom.json";
            var wall = settings.SelectedWallWidthExterior;

            CustomSettingsPresenter.Save(path);
            // The saved file sits where a directory would have to be, so the save must fail with
            // an IOException or a subclass of it.
            Assert.ThrowsAny<IOException>(() => CustomSettingsPresenter.Save(Path.Combine(path, "missing", "settings.json")));
            // The path is changed after saving, so only a real load can bring "custom.json" back.
            settings.FilePathCustomLibrary = "other.json";
            CustomSettingsPresenter.Load(path);

            // Load replaces the settings object rather than filling the old one.
            Assert.NotSame(settings, CustomSettingsPresenter.CustomSettings);
            Assert.Equal("custom.json", CustomSettingsPresenter.CustomSettings.FilePathCustomLibrary);
            Assert.Equal(wall, CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior);
            // Apart from the path changed after saving, every serialized field matches the loaded
            // settings.
            Assert.Equal(JsonConvert.SerializeObject(settings).Replace("other.json", "custom.json"),
                JsonConvert.SerializeObject(CustomSettingsPresenter.CustomSettings));
        }
    }
}
