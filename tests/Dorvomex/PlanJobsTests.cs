/*
 * These tests run ParseInput on the sample plan.json and on small box plans built in code. They
 * cover splitting an outline into rooms, given or predicted room types, doors, furniture by room
 * type, the drawing, training-data rasters and the flagging of input that does not parse. The
 * MakePlan helper chooses between the full MakePlan, which adds doors, furniture and a drawing,
 * and the geometry-only MakePlanGeometry. The class shares the serial "CustomSettings" collection
 * with the other settings-dependent tests.
 */
using ClipperLib;
using Geometry;
using Newtonsoft.Json;
using Dorvomex;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Library;
using Dorvomex.Settings;
using Room = Dorvomex.Entities.Room;

namespace Tests
{
    /// <summary>
    /// ParseInput.MakePlan on examples/data/plan.json: rooms, room types, doors, furniture, drawing.
    /// </summary>
    [Collection("CustomSettings")]
    public class PlanJobsTests
    {
        /// <summary>
        /// The sample is read once per class. Each test builds its own ParseInput from it.
        /// </summary>
        private static readonly LibraryFloorplan Sample = Load();

        /// <summary>
        /// xUnit creates a new instance for each test, so the model directory is set before every
        /// test.
        /// </summary>
        public PlanJobsTests()
        {
            HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// CallerFilePath gives this source file's path, so the sample is found relative to the
        /// source tree, two levels up under examples/data.
        /// </summary>
        private static LibraryFloorplan Load([System.Runtime.CompilerServices.CallerFilePath] string file = "") =>
            JsonConvert.DeserializeObject<LibraryFloorplan>(File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "..", "..", "examples", "data", "plan.json")));

        /// <summary>
        /// The corners go (x0,y0), (x1,y0), (x1,y1), (x0,y1), so the box is counterclockwise when
        /// x0 &lt; x1 and y0 &lt; y1.
        /// </summary>
        private static PFPolygon Box(long x0, long y0, long x1, long y1) =>
            new PFPolygon(new[] { new IntPoint(x0, y0), new IntPoint(x1, y0), new IntPoint(x1, y1), new IntPoint(x0, y1) });

        /// <summary>
        /// Coordinates come as flat x, y pairs. Integer division drops an odd trailing value, so
        /// Wall(0, 0, 0, 7000, 9000, 7000) is a two-segment polyline.
        /// </summary>
        private static PFPolyline Wall(params long[] xy) =>
            new PFPolyline(Enumerable.Range(0, xy.Length / 2).Select(i => new IntPoint(xy[2 * i], xy[2 * i + 1])).ToList());

        private static Plan MakePlan(bool predict, bool complete = true)
        {
            var input = new ParseInput(Sample.Boundary, Sample.InternalWalls, Sample.Facades, Sample.Entrance.Point.ToIntPoint());
            var types = Sample.Rooms.Select(r => r.RoomFunction).ToList();
            var bounds = Sample.Rooms.Select(r => r.Boundary).ToList();
            // complete selects the full MakePlan, while false stops at the geometry. predict is
            // passed to both.
            return complete ? input.MakePlan(predict, types, bounds) : input.MakePlanGeometry(predict, types, bounds);
        }

        private static string GivenFunction(Room room) =>
            Sample.Rooms.Single(r => new PFBoundingBox(r.Boundary).Same(new PFBoundingBox(room.Boundary))).RoomFunction;

        [Fact]
        public void RoomsAreTheAreasTheWallsEncloseWithTheirGivenFunctions()
        {
            Plan plan = MakePlan(false, complete: false);
            // moving a plan leaves the outline of the next plan from the same input in place
            var input = new ParseInput(Sample.Boundary, Sample.InternalWalls, Sample.Facades, Sample.Entrance.Point.ToIntPoint());
            // The first plan from this input is moved 1000 in x before the second one is made.
            input.MakePlanGeometry(false, Sample.Rooms.Select(r => r.RoomFunction).ToList(), Sample.Rooms.Select(r => r.Boundary).ToList()).Translate(new IntPoint(1000, 0));
            Plan next = input.MakePlanGeometry(false, Sample.Rooms.Select(r => r.RoomFunction).ToList(), Sample.Rooms.Select(r => r.Boundary).ToList());
            // Bounding boxes are compared, so the check covers the outline's extent, not its
            // vertex order.
            Assert.True(new PFBoundingBox(next.Boundary).Same(new PFBoundingBox(Sample.Boundary)));

            Assert.True(plan.Meta.ParsedInputToRoomsCorrectly);
            Assert.Equal(6, plan.Rooms.Length);
            // The room areas add up exactly to the outline's area, so the split leaves no area
            // uncovered and none counted twice.
            Assert.Equal(Sample.Boundary.Area(), plan.Rooms.Sum(r => r.Boundary.Area()));
            Assert.All(plan.Rooms, r => Assert.Equal(GivenFunction(r), r.RoomFunction));
            // The room at EntranceRoomIndex is the Circulation room.
            Assert.Equal("Circulation", plan.Rooms[plan.EntranceRoomIndex].RoomFunction);
            // the L-shaped living room: facade on the left and below its nook, back wall on top
            Room living = Assert.IsType<LivingRoom>(plan.Rooms.Single(r => r.RoomFunction == "Living"));
            // Worked numbers: 7000 + 2400 = 9400 of facade, and 4800 of back wall.
            Assert.Equal(7000 + 2400, living.Facade.Sum(f => f.Length()));
            Assert.Equal(4800, living.BackWall.Sum(f => f.Length()));
        }

        [Fact]
        public void PredictedRoomTypesAreKnownFunctionsWithOneLivingAndABath()
        {
            Plan plan = MakePlan(true);

            Assert.True(plan.Meta.ParsedInputToRoomsCorrectly);
            // Predicted types stay within RoomFunctions.Known.
            Assert.All(plan.Rooms, r => Assert.Contains(r.RoomFunction, Dorvomex.Utils.RoomFunctions.Known));
            // Exactly one room is predicted Living, and at least one is Bath.
            Assert.Single(plan.Rooms, r => r.RoomFunction == "Living");
            Assert.Contains(plan.Rooms, r => r.RoomFunction == "Bath");
        }

        [Fact]
        public void EveryRoomGetsADoorOnAWallItSharesWithANeighbour()
        {
            Plan plan = MakePlan(false);

            Room hall = plan.Rooms[plan.EntranceRoomIndex];
            // The hall's door is the given entrance, at its exact coordinates.
            Assert.Equal((Sample.Entrance.Point.X, Sample.Entrance.Point.Y), (hall.Entrance.Point.X, hall.Entrance.Point.Y));
            Assert.Equal(FurnitureType.DoorEntrance, hall.Entrance.DoorType);
            foreach (Room room in plan.Rooms.Where(r => r != hall))
            {
                IntPoint door = room.Entrance.Point.ToIntPoint();
                // Each other door lies on its own room's edge, on the edge of some other room, and
                // off the outline, so it sits in a shared interior wall.
                Assert.True(room.Boundary.Touches(door));
                Assert.Contains(plan.Rooms, other => other != room && other.Boundary.Touches(door));
                Assert.False(Sample.Boundary.Touches(door));
            }
        }

        [Fact]
        public void LivingBedBathAndWcRoomsGetFurnitureOfTheirKindsAgainstTheirWalls()
        {
            Plan plan = MakePlan(false);
            // Only these three functions are limited to listed furniture types. Other rooms are
            // only checked for a non-empty first set inside their boundary.
            var kinds = new Dictionary<string, FurnitureType[]>
            {
                ["Bed"] = new[] { FurnitureType.Bed, FurnitureType.BedSingle },
                ["Bath"] = new[] { FurnitureType.Sink, FurnitureType.Shower, FurnitureType.Bath, FurnitureType.Toilet },
                ["WC"] = new[] { FurnitureType.Toilet },
            };

            // Circulation rooms are skipped, so they need no furniture.
            foreach (Room room in plan.Rooms.Where(r => r.RoomFunction != "Circulation"))
            {
                Assert.NotEmpty(room.FurnitureDesigner.FurnitureOptions);
                FurnitureSet set = room.FurnitureDesigner.FurnitureOptions[0];
                // Points on the boundary count as inside.
                Assert.All(set.Points, p => Assert.True(room.Boundary.Contains(p.Point.ToIntPoint())));
                if (kinds.TryGetValue(room.RoomFunction, out var allowed))
                    Assert.All(set.Points.Select(p => p.FurnitureType).Concat(set.Corners.Select(c => c.FurnitureType)), t => Assert.Contains(t, allowed));
            }

            Room living = plan.Rooms.Single(r => r.RoomFunction == "Living");
            var options = living.FurnitureDesigner.FurnitureOptions;
            var types = options[0].Points.Select(p => p.FurnitureType).ToList();
            Assert.Contains(types, t => Dorvomex.Settings.Furniture.seatingTypesSizes.Contains(t));
            // Dining furniture only has to appear in some option, not in the first one.
            Assert.Contains(options, o => o.Points.Any(p => p.FurnitureType.ToString().StartsWith("Dining")));
            Assert.Contains(FurnitureType.KitchenSink, types);
            Assert.Contains(FurnitureType.KitchenStove, types);
            // The first polyline of the first option is the kitchen.
            Assert.Equal(FurnitureType.Kitchen, options[0].Polys[0].FurnitureType);
            // the 2800 wall that the corner kitchen joins still gives a whole kitchen of its own,
            // and no kitchen runs along the facade from end to end
            Assert.Contains(options, o => o.Polys[0].Polyline.Length() == 2800);
            // In every option, at least one polyline has an end that touches no facade segment.
            Assert.All(options, o => Assert.Contains(o.Polys, l => !living.Facade.Any(f => f.Touches(l.Polyline.Start())) || !living.Facade.Any(f => f.Touches(l.Polyline.End()))));
            // a bed stands against one wall, clear of the room's corners
            foreach (Room bedroom in plan.Rooms.Where(r => r.RoomFunction == "Bed"))
            {
                // The first point of the first option is taken as the bed.
                IntPoint bed = bedroom.FurnitureDesigner.FurnitureOptions[0].Points[0].Point.ToIntPoint();
                Assert.True(bedroom.Boundary.Touches(bed));
                // Each corner of the bedroom is more than 400 away from the bed point.
                Assert.All(bedroom.Boundary.Points, c => Assert.True(Geo.Distance(c, bed) > 400));
            }
        }

        [Fact]
        public void ABedMayStandCloseBesideAnInteriorWall()
        {
            // the upper bedroom is 2900 wide: a 2400 bed against its top wall clears the interior
            // wall on its left only by the exterior wall's half width
            var types = new List<string> { "Living", "Bed", "Bed", "Circulation" };
            // The upper bedroom runs from x 5400 to 8300, giving the 2900 width. The circulation
            // strip runs from 8300 to 9900 and holds the entrance at (9100, 0).
            var rooms = new List<PFPolygon> { Box(0, 0, 5400, 7000), Box(5400, 3500, 8300, 7000), Box(5400, 0, 8300, 3500), Box(8300, 0, 9900, 7000) };
            var walls = new[] { Wall(5400, 0, 5400, 7000), Wall(5400, 3500, 8300, 3500), Wall(8300, 0, 8300, 7000) };
            // The facades are the left and top sides only. makeDrawing is false, so no drawing is
            // made.
            Plan plan = new ParseInput(Box(0, 0, 9900, 7000), walls, new[] { Wall(0, 0, 0, 7000, 9900, 7000) }, new IntPoint(9100, 0))
                .MakePlan(false, types, rooms, makeDrawing: false);

            Room upper = plan.Rooms.Single(r => r.RoomFunction == "Bed" && r.Boundary.Touches(new IntPoint(6000, 7000)));
            // A bed point at y 7000 lies on the top wall. X - 1200 is the left edge of the 2400
            // bed, and it must come within 100 of the interior wall at x 5400. Any option may show
            // this.
            Assert.Contains(upper.FurnitureDesigner.FurnitureOptions, o => o.Points[0].Point.Y == 7000 && o.Points[0].Point.X - 1200 - 5400 < 100);
        }

        [Fact]
        public void AFuseBoxGetsAMiniDoorOnWallsTooShortForAFullDoor()
        {
            // an 850 x 850 fuse box between the living room, the hall and the bedroom
            var types = new List<string> { "Living", "Bed", "Circulation", "FuseBox" };
            // The fuse box is 5400..6250 by 2650..3500, an 850 square in the bedroom's given box.
            // The walls below separate it from the bedroom.
            var rooms = new List<PFPolygon> { Box(0, 0, 5400, 7000), Box(5400, 2650, 9000, 7000), Box(5400, 0, 9000, 2650), Box(5400, 2650, 6250, 3500) };
            var walls = new[] { Wall(5400, 0, 5400, 7000), Wall(5400, 2650, 9000, 2650), Wall(5400, 3500, 6250, 3500, 6250, 2650) };
            Plan plan = new ParseInput(Box(0, 0, 9000, 7000), walls, new[] { Wall(0, 0, 0, 7000, 9000, 7000) }, new IntPoint(7200, 0))
                .MakePlan(false, types, rooms, makeDrawing: false);

            Room fuseBox = plan.Rooms.Single(r => r.RoomFunction == "FuseBox");
            Assert.NotNull(fuseBox.Entrance);
            Assert.Equal(FurnitureType.FuseBoxDoor, fuseBox.Entrance.DoorType);
            // The mini door opens onto the living room or the hall, never onto the bedroom.
            Assert.Contains(plan.Rooms, r => r.RoomFunction != "Bed" && r != fuseBox && r.Boundary.Touches(fuseBox.Entrance.Point.ToIntPoint()));
        }

        [Fact]
        public void TrainingDataIsCutFromThePlanItIsAskedFor()
        {
            Plan first = MakePlan(false, complete: false);
            Plan second = new ParseInput(Box(0, 0, 6000, 4000), new[] { Wall(3000, 0, 3000, 4000) }, new[] { Wall(0, 0, 6000, 0) }, new IntPoint(3000, 4000))
                .MakePlanGeometry(false, new List<string> { "Living", "Bed" }, new List<PFPolygon> { Box(0, 0, 3000, 4000), Box(3000, 0, 6000, 4000) });
            // This raster is made without a plan and then reused for both plans.
            var raster = new PlanRaster();

            // One training item comes out per room.
            Assert.Equal(first.Rooms.Length, raster.CreateTrainingDataPlan(first).Count());
            // After a call with the first plan, the shared raster gives the same data for the
            // second plan as a raster built on it, so nothing from the first call carries over.
            Assert.Equal(new PlanRaster(second).CreateTrainingDataPlan(second).Select(d => d.ToArray()), raster.CreateTrainingDataPlan(second).Select(d => d.ToArray()));
        }

        [Fact]
        public void DrawingHasWallsAlongTheOutlineWindowsDoorsAndFurniture()
        {
            Plan plan = MakePlan(false);
            var d = plan.Drawing;

            var solid = d.Walls.Concat(d.WindowFrames).Concat(d.ExteriorWallsAboveDoors).ToList();
            // Each outline edge is sampled at ten points, t = 0.05, 0.15 ... 0.95. Every sample
            // must lie in a wall, a window frame or the wall above a door.
            foreach (PFLine edge in Sample.Boundary.ExplodeToLines())
                for (double t = 0.05; t < 1; t += 0.1)
                    Assert.Contains(solid, w => w.Contains(edge.PointOnRelativeLength(t)));
            Assert.NotEmpty(d.InteriorWalls);
            // There are seven glass panes and seven frames.
            Assert.Equal((7, 7), (d.Glass.Count, d.WindowFrames.Count));
            // Every room has exactly one door, counting the entrance.
            Assert.Equal(plan.Rooms.Length, d.Doors.Count);
            // A room with no option counts zero. The drawing may hold more points than the rooms'
            // first options.
            Assert.True(d.FurniturePoints.Count >= plan.Rooms.Sum(r => r.FurnitureDesigner.FurnitureOptions.FirstOrDefault()?.Points.Count ?? 0));
        }

        [Fact]
        public void ABathWhoseBestWallHoldsTheShowerStillGetsASinkClearOfIt()
        {
            // bath 2400 x 2600 in the corner of a 9 x 7 m plan, its door to the living room above
            var types = new List<string> { "Living", "Bed", "Bed", "Bath", "WC", "Circulation" };
            // The bath is Box(0, 0, 2400, 2600). The WC and the hall follow it to the east along
            // the bottom, with the living room above.
            var rooms = new List<PFPolygon> { Box(0, 2600, 5400, 7000), Box(5400, 3500, 9000, 7000), Box(5400, 0, 9000, 3500),
                Box(0, 0, 2400, 2600), Box(2400, 0, 3600, 2600), Box(3600, 0, 5400, 2600) };
            var walls = new[] { Wall(0, 2600, 5400, 2600), Wall(5400, 0, 5400, 7000), Wall(5400, 3500, 9000, 3500), Wall(2400, 0, 2400, 2600), Wall(3600, 0, 3600, 2600) };
            // The facade polyline covers all four sides, from (9000, 0) round to (0, 0).
            Plan plan = new ParseInput(Box(0, 0, 9000, 7000), walls, new[] { Wall(9000, 0, 9000, 7000, 0, 7000, 0, 0) }, new IntPoint(4500, 0))
                .MakePlan(false, types, rooms, makeDrawing: false);

            // FirstOrDefault gives null when the bath has no option, which the NotNull check then
            // catches.
            FurnitureSet set = Assert.Single(plan.Rooms, r => r.RoomFunction == "Bath").FurnitureDesigner.FurnitureOptions.FirstOrDefault();
            Assert.NotNull(set);
            // Exactly one corner item is a shower or a bath. The start of its line is used as the
            // corner.
            IntPoint corner = set.Corners.Single(c => c.FurnitureType == FurnitureType.Shower || c.FurnitureType == FurnitureType.Bath).Line.Start();
            IntPoint sink = set.Points.Single(p => p.FurnitureType == FurnitureType.Sink).Point.ToIntPoint();
            // a 900 shower and a 600 sink side by side on one wall, or on different walls
            Assert.True(Geo.Distance(corner, sink) >= 900 + 300);
        }

        [Fact]
        public void GeometryThatDoesNotGiveTheRoomsIsFlagged()
        {
            var facades = new[] { Wall(0, 0, 6000, 0) };

            // one wall splits the outline in two rooms, but three types are given
            var split = new ParseInput(Box(0, 0, 6000, 4000), new[] { Wall(3000, 0, 3000, 4000) }, facades, new IntPoint(3000, 4000))
                .MakePlan(false, new List<string> { "Living", "Bed", "Bath" }, new List<PFPolygon> { Box(0, 0, 3000, 4000), Box(3000, 0, 6000, 4000), Box(0, 0, 1, 1) });
            Assert.Equal(2, split.Rooms.Length);
            Assert.False(split.Meta.ParsedInputToRoomsCorrectly);
            // A plan that fails to parse gets no drawing.
            Assert.Null(split.Drawing);

            // an outline of no area encloses nothing
            var flat = new ParseInput(Box(0, 0, 6000, 0), new PFPolyline[0], facades, new IntPoint(3000, 0))
                .MakePlanGeometry(false, new List<string>(), new List<PFPolygon>());
            Assert.Empty(flat.Rooms);
            Assert.False(flat.Meta.ParsedInputToRoomsCorrectly);
        }

        [Fact]
        public void ASingleRoomPlanIsPredictedLivingWithoutTheModel()
        {
            // Prediction is on, with null types and null boundaries and no interior walls. The
            // whole outline becomes one room, typed Living.
            Plan plan = new ParseInput(Box(0, 0, 6000, 4000), new PFPolyline[0], new[] { Wall(0, 0, 6000, 0) }, new IntPoint(3000, 4000))
                .MakePlanGeometry(true, null, null);

            Assert.True(plan.Meta.ParsedInputToRoomsCorrectly);
            Assert.Equal("Living", Assert.Single(plan.Rooms).RoomFunction);
        }
    }
}
