// Stand-in for the Rhino CAD host's API (RhinoCommon): the document, its units and the command line.
// A document holds its layers and objects in memory; there is no .3dm file reading.
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public enum UnitSystem
    {
        Millimeters = 2,
        Centimeters = 3,
        Meters = 4,
        Inches = 8,
        Feet = 9,
    }

    public class RhinoDoc
    {
        public RhinoDoc()
        {
            Objects = new ObjectTable(this);
        }

        /// <summary>
        /// The document the commands work on; the host sets it.
        /// </summary>
        public static RhinoDoc ActiveDoc { get; set; }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; } = new LayerTable();
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
    }

    public static class RhinoApp
    {
        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }
    }

    public static class RhinoMath
    {
        /// <summary>
        /// The factor that turns a length in one unit system into the other.
        /// </summary>
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            return Metres(from) / Metres(to);
        }

        private static double Metres(UnitSystem units)
        {
            return units switch
            {
                UnitSystem.Millimeters => 0.001,
                UnitSystem.Centimeters => 0.01,
                UnitSystem.Meters => 1,
                UnitSystem.Inches => 0.0254,
                UnitSystem.Feet => 0.3048,
                _ => throw new ArgumentOutOfRangeException(nameof(units)),
            };
        }
    }
}
