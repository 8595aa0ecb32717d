using Rhino;

namespace FenvaLor.Parsing;

/// <summary>
/// Turns Dorvomex lengths (millimetres) into lengths in the document's units.
/// </summary>
internal class Conversion
{
    private readonly double scale;

    public Conversion(RhinoDoc doc)
    {
        scale = RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
    }

    internal double DorvomexScalarToRhinoScalar(long value)
    {
        return value * scale;
    }
}
