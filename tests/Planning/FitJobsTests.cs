/*
 * Tests plan fitting on the example library, both one outline at a time through FindPlans and a
 * list of outlines through FindPlansBatch. Helpers load and index the library, make placed copies
 * of a library plan's outline (optionally mirrored, then rotated about the origin, then moved),
 * and wrap an outline either as a FindPlans search or as a batch tuple. The tests check fit
 * scores, the rotation that aligns the input, where the returned plans end up, the refusal
 * messages, the bed/bath/country filter and facade matching through the index. Fit resets the fit
 * filters in the shared settings before every search, and the xUnit collection keeps tests that
 * use those settings from running in parallel.
 */
using System.Runtime.CompilerServices;
using ClipperLib;
using Dorvomex.Library;
using Dorvomex.PlanLibrary;
using Dorvomex.PlanLibrary.Meta;
using Dorvomex.Settings;
using Geometry;
using Geometry.Float;
using Planning;
using Planning.Filters;
using BatchInput = System.Tuple<System.Tuple<Planning.InputGeometry, System.Tuple<bool, string>>, Planning.InputGeometryFloat, int, int, Dorvomex.PlanLibrary.Meta.Country, double, string>;

namespace Tests
{
    /// <summary>
    /// FindPlans and FindPlansBatch on examples/data/library.json. The fit filters are shared settings.
    /// </summary>
    [Collection("CustomSettings")]
    public class FitJobsTests
    {
        /// <summary>
        /// Pivot for every rotation in Placed, and the zero move that OutlineOf passes so the
        /// outline stays in place.
        /// </summary>
        private static readonly IntPoint Origin = new IntPoint(0, 0);
        /// <summary>
        /// Offset of the mirrored copy in the batch test, which adds it again to rebuild the
        /// expected boundaries.
        /// </summary>
        private static readonly IntPoint Move = new IntPoint(50000, 20000);

        private sealed record Outline(PFPolygon Boundary, PFPoint Entrance, PFPolyline[] Facades)
        {
            /// <summary>
            /// A positional record property can only be set at construction; this setter lets the
            /// facade test give one outline new facades between two searches.
            /// </summary>
            public PFPolyline[] Facades { get; set; } = Facades;
        }

        /// <summary>
        /// The caller file path is this source file, so three GetDirectoryName calls go from
        /// tests/Planning/FitJobsTests.cs up to the repository root, which holds examples/data.
        /// </summary>
        private static Planlibrary Library([CallerFilePath] string here = "")
        {
            string dir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(here)));
            // Sets a static that all code reading HP.modelDirectory shares, pointing at the models
            // folder in the build output; the path ends with a separator.
            HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;
            Planlibrary library = Loader.LoadPlanLibrary(Path.Combine(dir, "examples", "data"), "library.json");
            // Builds the index that a search uses for plans not marked External, as the
            // facade-pattern test depends on.
            library.CreateIndexer();
            return library;
        }

        /// <summary>
        /// A copy of the outline, mirrored (x to -x) when asked, then turned about the origin, then moved.
        /// </summary>
        private static Outline Placed(Outline a, bool mirror, double angle, IntPoint move)
        {
            // Everything is deep-copied, so placing an outline changes neither the library plan
            // nor the outline it was copied from.
            Outline o = new Outline(a.Boundary.DeepCopy(), a.Entrance.DeepCopy(), a.Facades.Select(f => f.DeepCopy()).ToArray());
            if (mirror)
            {
                o.Boundary.MirrorYZ();
                o.Entrance.MirrorYZ();
                o.Facades.ToList().ForEach(f => f.MirrorYZ());
            }
            // The rotation must come before the move: rotating after moving would also turn the
            // Move offset about the origin. With mirror on and angle 0, a point (x, y) ends at (-x
            // + 50000, y + 20000).
            o.Boundary.Rotate(Origin, angle);
            o.Entrance.Rotate(Origin, angle);
            // Facades are rotated and moved in the same pass; the boundary and entrance get the
            // same move on the next two lines.
            o.Facades.ToList().ForEach(f => { f.Rotate(Origin, angle); f.Translate(move); });
            o.Boundary.Translate(move);
            o.Entrance.Translate(move);
            return o;
        }

        /// <summary>
        /// A copy of a library plan's own outline, rotated about the origin by the angle and not
        /// moved.
        /// </summary>
        private static Outline OutlineOf(LibraryFloorplan fp, double angle) =>
            Placed(new Outline(fp.Boundary, fp.Entrance.Point, fp.Facades), false, angle, Origin);

        /// <summary>
        /// Copies the integer corners into a float polygon in the same order, for the float
        /// geometry argument of FindPlans.
        /// </summary>
        private static Polygon2D ToFloat(PFPolygon p) => new Polygon2D(p.Points.Select(q => new Point2D(q.X, q.Y)));

        /// <summary>
        /// Resets the shared fit filters first, so a setting left by an earlier test cannot change
        /// this search. No lines go in the PFLine slot, and the last three numbers are the same
        /// values the batch test passes to FindPlansBatch.
        /// </summary>
        private static FindPlans Fit(Planlibrary library, Outline o, int beds, int baths, Country country)
        {
            CustomSettingsPresenter.CustomSettings.ResetFitFilters();
            return new FindPlans(o.Boundary, new[] { o.Entrance }, new PFLine[0], o.Facades, library,
                new PlanFilter(beds, baths, country, 0.8, 1.2, 5), ToFloat(o.Boundary));
        }

        /// <summary>
        /// Builds a batch tuple: the integer geometry paired with a validity flag and a string, its
        /// float twin, then 2 beds, 1 bath, NL, a minimal fit and a string.
        /// </summary>
        private static BatchInput BatchEntry(Outline o, bool valid)
        {
            // Fresh deep copies for each entry, so two entries built from the same outline share
            // no geometry objects.
            InputGeometry geometry = new InputGeometry(o.Boundary.DeepCopy(), new[] { o.Entrance.DeepCopy() }, new PFLine[0], o.Facades.Select(f => (PFPoly)f.DeepCopy()));
            InputGeometryFloat geometryFloat = new InputGeometryFloat(ToFloat(o.Boundary), new[] { new Point2D(o.Entrance.X, o.Entrance.Y) }, new Line2D[0],
                o.Facades.Select(f => (Poly)new Polyline2D(f.Points.Select(q => new Point2D(q.X, q.Y)))));
            // A minimal fit of 0.95 keeps the best fit of plan 0 (1) and drops its other (0.907).
            return Tuple.Create(Tuple.Create(geometry, Tuple.Create(valid, "")), geometryFloat, 2, 1, Country.NL, 0.95, "");
        }

        /// <summary>
        /// Euclidean distance; the tests accept an entrance within 50 units of the expected point.
        /// </summary>
        private static double Distance(IntPoint a, PFPoint b) => Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));

        [Fact]
        public void Compute_FitsALibraryPlanBackOntoItsTurnedOutline()
        {
            Planlibrary library = Library();
            LibraryFloorplan source = library.Floorplans[0];
            Outline outline = OutlineOf(source, Math.PI / 6);
            // Outline of plan 0 turned 30 degrees, asking for 2 beds and 1 bath in NL.
            FindPlans fit = Fit(library, outline, 2, 1, Country.NL);

            Result result = fit.Compute();

            Assert.Equal("Successful", result.Feedback);
            Dorvomex.Entities.Plan best = Assert.IsType<Dorvomex.Entities.Plan>(result.Plans.FirstOrDefault());
            Assert.InRange(best.Meta.FitScore, 0.97, 1.0 + 1e-9);
            // The input is turned back by the opposite angle, -π/6, checked to three decimals.
            Assert.Equal(-Math.PI / 6, fit.Input.Rotation, 3);
            // Compute leaves the plans in the outline's aligned frame: the source plan's place.
            Assert.True(Geo.JI(source.Boundary, best.Boundary) > 0.99);
            Assert.True(Distance(best.Entrance.Point.ToIntPoint(), source.Entrance.Point) < 50);
            // The sorted room functions, without Circulation, must match those of the source plan.
            Assert.Equal(source.Rooms.Select(r => r.RoomFunction).Where(f => f != "Circulation").OrderBy(f => f),
                best.Rooms.Select(r => r.RoomFunction).Where(f => f != "Circulation").OrderBy(f => f));
        }

        [Fact]
        public void Batch_SearchesTheLeaderAndTransformsItsPlansOntoTheMirroredCopy()
        {
            Planlibrary library = Library();
            Outline a = OutlineOf(library.Floorplans[0], Math.PI / 6);
            Outline b = Placed(a, true, 0, Move);
            // Entries: an invalid copy of a, a valid a, the mirrored and moved b, and a null.
            // Results keep input positions, so slots 0 and 3 must be null.
            var inputs = new List<BatchInput> { BatchEntry(a, false), BatchEntry(a, true), BatchEntry(b, true), null };

            Result[] results = new FindPlansBatch(inputs, library, 0.8, 1.2, 5, false).Compute();

            Assert.Null(results[0]);
            Assert.Null(results[3]);
            Assert.Single(results[1].Plans);
            Assert.Single(results[2].Plans);
            // The leader's plans come back in its own (turned) orientation.
            Assert.True(Geo.JI(a.Boundary, results[1].Plans[0].Boundary) > 0.99);
            Assert.True(Distance(results[1].Plans[0].Entrance.Point.ToIntPoint(), a.Entrance) < 50);
            Assert.True(Distance(results[2].Plans[0].Entrance.Point.ToIntPoint(), b.Entrance) < 50);
            // Each plan returned for b must be the plan at the same index for a, mirrored and then
            // moved by Move. This holds because b was built with angle 0.
            for (int i = 0; i < results[1].Plans.Count; i++)
            {
                PFPolygon expected = results[1].Plans[i].Boundary.DeepCopy();
                expected.MirrorYZ();
                expected.Translate(Move);
                Assert.True(Geo.JI(expected, results[2].Plans[i].Boundary) > 0.99);
            }
        }

        [Fact]
        public void Fit_ScoresThePlanAtTheScaleItWasPlacedAt()
        {
            Planlibrary library = Library();
            // Plan 0 (9000 x 7000) stretched to 9900 wide fills the outline only at scale 1.1.
            PFPolygon boundary = new PFPolygon(new[] { new IntPoint(0, 0), new IntPoint(9900, 0), new IntPoint(9900, 7000), new IntPoint(0, 7000) });
            // A facade from the bottom-right corner over the right and top sides and down the left
            // side to y = 2600; the entrance at (4950, 0) is the middle of the bottom edge.
            PFPolyline[] facades = { new PFPolyline(new[] { new IntPoint(9900, 0), new IntPoint(9900, 7000), new IntPoint(0, 7000), new IntPoint(0, 2600) }) };

            Result result = Fit(library, new Outline(boundary, new PFPoint(4950, 0), facades), 2, 1, Country.NL).Compute();

            Assert.InRange(result.Plans[0].Meta.FitScore, 0.97, 1.0 + 1e-9);
        }

        [Fact]
        public void Fit_PrefersThePlanWhoseEntranceIsAtTheGivenPoint()
        {
            Planlibrary library = Library();
            // Plan 1 (7500 x 6000) has its entrance at (4900, 0), mirrored at (2600, 0); both fill
            // the outline. The entrance is given as a point only.
            foreach (long x in new long[] { 2600, 4900 })
            {
                PFPolygon boundary = new PFPolygon(new[] { new IntPoint(0, 0), new IntPoint(7500, 0), new IntPoint(7500, 6000), new IntPoint(0, 6000) });
                Result result = Fit(library, new Outline(boundary, new PFPoint(x, 0), new PFPolyline[0]), 1, 1, Country.NL).Compute();

                Assert.True(Distance(result.Plans[0].Entrance.Point.ToIntPoint(), new PFPoint(x, 0)) < 50);
            }
        }

        [Theory]
        [InlineData(3000, 3000, "Area of Boundary less than 10 square meters, try a larger boundary")]
        [InlineData(20000, 20000, "Area of Boundary more than 300 square meters, try a smaller boundary")]
        [InlineData(9000, 0, "Boundary of plan has less than 3 corners")]
        public void Fit_RefusesOutlinesOutsideTheLimits(long x, long y, string feedback)
        {
            // A y of 0 gives just two corners, which triggers the corner-count message. Otherwise
            // the rectangle is x by y, so 3000 x 3000 is 9 m² and 20000 x 20000 is 400 m², just
            // outside the limits named in the messages.
            IntPoint[] corners = y == 0
                ? new[] { new IntPoint(0, 0), new IntPoint(x, 0) }
                : new[] { new IntPoint(0, 0), new IntPoint(x, 0), new IntPoint(x, y), new IntPoint(0, y) };
            Outline outline = new Outline(new PFPolygon(corners), new PFPoint(x / 2, 0), new PFPolyline[0]);

            Result result = Fit(Library(), outline, 2, 1, Country.NL).Compute();

            Assert.Empty(result.Plans);
            Assert.Equal(feedback, result.Feedback);
        }

        [Theory]
        [InlineData(2, 1, Country.NL, new[] { 1 })]
        [InlineData(1, 1, Country.NL, new[] { 2 })]
        [InlineData(2, 2, Country.NL, new int[0])]
        [InlineData(2, 1, Country.DE, new int[0])]
        public void Fit_KeepsOnlyPlansWithTheWantedBedsBathsAndCountry(int beds, int baths, Country country, int[] libraryIds)
        {
            Planlibrary library = Library();

            // The outline of plan 0, unturned. The feedback is "Successful" even when the filter
            // keeps no plans, and an empty id list then means an empty result.
            Result result = Fit(library, OutlineOf(library.Floorplans[0], 0), beds, baths, country).Compute();

            Assert.Equal("Successful", result.Feedback);
            // Compares the distinct library indices of the kept plans, in the order they are
            // returned, with the expected ids.
            Assert.Equal(libraryIds, result.Plans.Select(p => p.Meta.LibIndex).Distinct());
        }

        [Fact]
        public void Fit_TakesIndexedPlansWhoseFacadePatternIsAtMostOneQuarterAway()
        {
            Planlibrary library = Library();
            // Plans that are not External are found through the index, facade patterns included.
            library.Floorplans[0].Meta.External = false;
            Outline outline = OutlineOf(library.Floorplans[0], 0);
            // Plan 0's facade runs down the left side to y = 2600, opening three of its quarters;
            // stopping at 3000 leaves two open, stopping at 4400 one.
            PFPolyline[] Facade(long end) => new[] { new PFPolyline(new[] { new IntPoint(9000, 0), new IntPoint(9000, 7000), new IntPoint(0, 7000), new IntPoint(0, end) }) };

            // Two open quarters against the plan's three is one quarter off, so the plan is kept;
            // stopping at 4400 leaves one, two off, so no plan is left.
            outline.Facades = Facade(3000);
            Assert.NotEmpty(Fit(library, outline, 2, 1, Country.NL).Compute().Plans);
            outline.Facades = Facade(4400);
            Assert.Empty(Fit(library, outline, 2, 1, Country.NL).Compute().Plans);
        }
    }
}
