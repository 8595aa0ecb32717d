/*
 * Runs as a Rhino command: it reads the document's geometry and converts the selected interior and
 * exterior wall widths from millimetres into document units. It passes both to a Generator to add
 * the extra geometry, and returns Success once that call returns.
 */
using Dorvomex.Settings;
using Rhino;
using Rhino.Commands;

namespace FenvaLor.Parsing;

/// <summary>
/// Generates walls, windows, kitchens and closets from the centre lines of the active document.
/// </summary>
public class GenerateGeometryCommand : Command
{
    public override string EnglishName => "FenvaLorGenerate";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var documentGeometry = new DocumentGeometry();
        documentGeometry.GetGeometry();
        var conversion = new Conversion(doc);
        var settings = CustomSettingsPresenter.CustomSettings;
        new Generator(documentGeometry, conversion, conversion.DorvomexScalarToRhinoScalar(settings.SelectedWallWidthInterior),
            conversion.DorvomexScalarToRhinoScalar(settings.SelectedWallWidthExterior)).GenerateAdditionalGeometry();
        return Result.Success;
    }
}
