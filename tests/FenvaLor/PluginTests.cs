using System;
using System.Drawing;
using System.Linq;
using Dorvomex.Settings;
using FenvaLor.Parsing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Tests.Plugin
{
    [Collection("CustomSettings")]
    public class PluginTests
    {
        // Interior walls 100 mm, exterior walls 200 mm.
        public PluginTests()
        {
            CustomSettingsPresenter.CustomSettings = new CustomSettings { SelectedWallWidthInterior = 100, SelectedWallWidthExterior = 200 };
        }

        static void Draw(RhinoDoc doc, string layer, params double[] xy)
        {
            var points = Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0));
            doc.Objects.AddCurve(new PolylineCurve(points), OnLayer(doc, layer));
        }

        static ObjectAttributes OnLayer(RhinoDoc doc, string layer)
        {
            var index = doc.Layers.FindByFullPath(layer, -1);
            return new ObjectAttributes { LayerIndex = index >= 0 ? index : doc.Layers.Add(layer, Color.Black) };
        }

        static void PlaceDoor(RhinoDoc doc, string block, double x, double y)
        {
            var definition = new InstanceDefinition(block, new[] { new LineCurve(new Point3d(-0.4, 0, 0), new Point3d(0.4, 0.8, 0)) });
            doc.Objects.AddInstanceObject(definition, new Point3d(x, y, 0), OnLayer(doc, "Door"));
        }

        static RhinoDoc Run(RhinoDoc doc)
        {
            RhinoDoc.ActiveDoc = doc;
            Assert.Equal(Result.Success, new GenerateGeometryCommand().Run(doc, RunMode.Interactive));
            return doc;
        }

        // Each curve on the layer as (area, min x, min y, max x, max y), rounded, sorted.
        static (double, double, double, double, double)[] Outlines(RhinoDoc doc, string layer, int digits = 0)
        {
            return doc.Objects.FindByLayer(layer).Select(o => (Curve)o.Geometry)
                .Select(c => (c, box: c.GetBoundingBox(true)))
                .Select(x => (Math.Round(AreaMassProperties.Compute(x.c).Area, digits), Math.Round(x.box.Min.X, digits), Math.Round(x.box.Min.Y, digits), Math.Round(x.box.Max.X, digits), Math.Round(x.box.Max.Y, digits)))
                .OrderBy(x => x).ToArray();
        }

        // 10 m x 8 m in millimetres: a window in the south facade, an interior wall with a door at
        // y 4000, a kitchen line along the north facade from the west corner, a closet line on the
        // interior wall, and an interior line outside the frame.
        [Fact]
        public void CommandGeneratesWallsWindowsAndFurnitureInsideTheFrame()
        {
            var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };
            Draw(doc, "Frame", -1000, -1000, 11000, -1000, 11000, 9000, -1000, 9000, -1000, -1000);
            Draw(doc, "Exterior", 0, 0, 10000, 0, 10000, 8000, 0, 8000, 0, 0);
            Draw(doc, "Interior", 6000, 0, 6000, 8000);
            Draw(doc, "Interior", 20000, 0, 20000, 5000);
            Draw(doc, "Window", 3000, 0, 5000, 0);
            Draw(doc, "Kitchen", 0, 8000, 4500, 8000);
            Draw(doc, "Closet", 6000, 6000, 6000, 8000);
            PlaceDoor(doc, "Door", 6000, 4000);
            Run(doc);

            // One united exterior wall band 200 wide without the 2000 of window; interior walls stop at
            // the exterior faces (y 100, 7900) and leave the 900 door open around y 4000.
            Assert.Equal(new[]
            {
                (345000.0, 5950.0, 100.0, 6050.0, 3550.0),
                (345000.0, 5950.0, 4450.0, 6050.0, 7900.0),
                (10200.0 * 8200 - 9800 * 7800 - 2000 * 200, -100.0, -100.0, 10100.0, 8100.0),
            }, Outlines(doc, "Generated Wall"));
            Assert.Equal(new[] { (2000.0 * 60, 3000.0, -30.0, 5000.0, 30.0), (2000.0 * 200, 3000.0, -100.0, 5000.0, 100.0) }, Outlines(doc, "Generated Window"));
            // 600 deep from the wall faces, clipped by the west and north walls.
            Assert.Equal(new[] { (4400.0 * 600, 100.0, 7300.0, 4500.0, 7900.0) }, Outlines(doc, "Generated Kitchen"));
            Assert.Equal(new[] { (600.0 * 1900, 6050.0, 6000.0, 6650.0, 7900.0) }, Outlines(doc, "Generated Closet"));
        }

        // A room walled only by interior walls, in the west of the flat, with a closet line along
        // its south wall: the closet lies inside it, 600 deep from the wall face.
        [Fact]
        public void ClosetInsideARoomOfInteriorWalls()
        {
            var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };
            Draw(doc, "Frame", -1000, -1000, 11000, -1000, 11000, 9000, -1000, 9000, -1000, -1000);
            Draw(doc, "Exterior", 0, 0, 10000, 0, 10000, 8000, 0, 8000, 0, 0);
            Draw(doc, "Interior", 500, 1000, 2500, 1000, 2500, 3000, 500, 3000, 500, 1000);
            Draw(doc, "Closet", 2500, 1000, 500, 1000);
            Run(doc);

            Assert.Equal(new[] { (1900.0 * 600, 550.0, 1050.0, 2450.0, 1650.0) }, Outlines(doc, "Generated Closet"));
        }

        // A kitchen line drawn with its first point twice has a segment of no length, which the
        // offset can't move: the rest of the kitchen, the walls and the window are still made.
        [Fact]
        public void KitchenLineWithARepeatedPointStillMakesTheKitchen()
        {
            var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };
            Draw(doc, "Frame", -1000, -1000, 11000, -1000, 11000, 9000, -1000, 9000, -1000, -1000);
            Draw(doc, "Exterior", 0, 0, 10000, 0, 10000, 8000, 0, 8000, 0, 0);
            Draw(doc, "Window", 3000, 0, 5000, 0);
            Draw(doc, "Kitchen", 0, 8000, 0, 8000, 4500, 8000);
            Run(doc);

            Assert.Equal(new[] { (4400.0 * 600, 100.0, 7300.0, 4500.0, 7900.0) }, Outlines(doc, "Generated Kitchen"));
            Assert.Single(Outlines(doc, "Generated Wall"));
            Assert.Equal(2, Outlines(doc, "Generated Window").Length);
        }

        // A circle is not a polyline: on the Interior layer it makes no wall.
        [Fact]
        public void CircleOnAWallLayerIsSkipped()
        {
            var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };
            Draw(doc, "Frame", -1000, -1000, 11000, -1000, 11000, 9000, -1000, 9000, -1000, -1000);
            Draw(doc, "Exterior", 0, 0, 10000, 0, 10000, 8000, 0, 8000, 0, 0);
            doc.Objects.AddCurve(new Circle(new Point3d(3000, 4000, 0), 1000).ToNurbsCurve(), OnLayer(doc, "Interior"));
            Run(doc);

            // Only the exterior ring: its inner and outer outlines.
            Assert.Equal(new[] { (9800.0 * 7800, 100.0, 100.0, 9900.0, 7900.0), (10200.0 * 8200, -100.0, -100.0, 10100.0, 8100.0) }, Outlines(doc, "Generated Wall"));
        }

        // The same facade in metres without a window: an entrance door opens the exterior wall
        // (1.0 m) and the widths are converted (0.2 m).
        [Fact]
        public void EntranceDoorOpensTheExteriorWallInDocumentUnits()
        {
            var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Meters };
            Draw(doc, "Frame", -1, -1, 11, -1, 11, 9, -1, 9, -1, -1);
            Draw(doc, "Exterior", 0, 0, 10, 0, 10, 8, 0, 8, 0, 0);
            PlaceDoor(doc, "DoorEntrance", 2, 0);
            Run(doc);

            Assert.Equal(new[] { (Math.Round(10.2 * 8.2 - 9.8 * 7.8 - 1.0 * 0.2, 6), -0.1, -0.1, 10.1, 8.1) }, Outlines(doc, "Generated Wall", 6));
            Assert.Empty(Outlines(doc, "Generated Window"));
        }
    }
}
