// Plays the Rhino host for the plug-in: draws centre lines, a window, a door block, kitchen and closet
// lines on the layers the plug-in reads, runs its command and prints what it added.
using System.Drawing;
using FenvaLor.Parsing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };

void Draw(string layer, params double[] xy)
{
    var points = Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0));
    doc.Objects.AddCurve(new PolylineCurve(points), OnLayer(layer));
}

ObjectAttributes OnLayer(string layer)
{
    var index = doc.Layers.FindByFullPath(layer, -1);
    return new ObjectAttributes { LayerIndex = index >= 0 ? index : doc.Layers.Add(layer, Color.Black) };
}

// A 10 m x 8 m flat: two rooms parted by an interior wall with a door, a window in the south facade,
// a kitchen along the north facade and a closet along the interior wall.
Draw("Frame", -1000, -1000, 11000, -1000, 11000, 9000, -1000, 9000, -1000, -1000);
Draw("Exterior", 0, 0, 10000, 0, 10000, 8000, 0, 8000, 0, 0);
Draw("Interior", 6000, 0, 6000, 8000);
Draw("Window", 3000, 0, 5000, 0);
Draw("Kitchen", 0, 8000, 4500, 8000);
Draw("Closet", 6000, 6000, 6000, 8000);
var door = new InstanceDefinition("Door", new[] { new LineCurve(new Point3d(-450, 0, 0), new Point3d(450, 900, 0)) });
doc.Objects.AddInstanceObject(door, new Point3d(6000, 4000, 0), OnLayer("Door"));
// Outside the frame: ignored.
Draw("Interior", 20000, 0, 20000, 5000);

RhinoDoc.ActiveDoc = doc;
var command = new GenerateGeometryCommand();
Console.WriteLine($"{command.EnglishName}: {command.Run(doc, RunMode.Interactive)}");

foreach (var layer in doc.Layers.Where(l => l.Name.StartsWith("Generated")))
{
    var curves = doc.Objects.FindByLayer(layer.Name).Select(o => (Curve)o.Geometry).ToList();
    Console.WriteLine($"{layer.Name}: {curves.Count} curves");
    foreach (var curve in curves)
    {
        var box = curve.GetBoundingBox(true);
        Console.WriteLine($"  area {AreaMassProperties.Compute(curve).Area:0} mm², box ({box.Min.X:0}, {box.Min.Y:0}) - ({box.Max.X:0}, {box.Max.Y:0})");
    }
}
