/*
 * Collects the input drawing for parsing. GetGeometry takes the bounding box of the first polyline
 * on the "Frame" layer and widens it in Z. It then keeps only the polyline curves, door and
 * furniture blocks and text annotations on named layers that lie inside that frame. Results are
 * deferred LINQ queries whose filters read the box field each time they are enumerated. The
 * properties stay empty arrays until GetGeometry runs.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using RhinoUtils;
using Dorvomex.Furnishing;

namespace FenvaLor.Parsing;

internal class DocumentGeometry
{
    /// <summary>
    /// Frame extent that every filter tests against; GetGeometry sets it, and the queries it builds
    /// read it when they are enumerated.
    /// </summary>
    private BoundingBox box;

    private static bool AllowedInputCurveType(Curve curve)
    {
        return curve.IsPolyline();
    }

    private IEnumerable<Curve> GetAllowedCurvesLayer(string layerName)
    {
        return DocUtils.GetGeometryByLayer<Curve>(layerName).Where(AllowedInputCurveType);
    }

    private IEnumerable<Curve> GetAllowedBIMCurves(string layerName)
    {
        // The curve's whole bounding box must lie inside the frame, so a curve crossing the frame
        // edge is dropped.
        return GetAllowedCurvesLayer(layerName).Where(curve => box.Contains(curve.GetBoundingBox(false)));
    }

    internal void GetGeometry()
    {
        // First() throws when the Frame layer has no polyline, and only the first frame is used
        // even if the layer holds more.
        box = GetAllowedCurvesLayer("Frame").First().GetBoundingBox(false);
        // Z is reset to -1..1 so that curves drawn near z = 0 pass Contains whatever the frame's
        // own Z is; X and Y keep the frame's extent.
        box = new BoundingBox(new Point3d(box.Min.X, box.Min.Y, -1), new Point3d(box.Max.X, box.Max.Y, 1));
        CenterLinesInteriorWalls = GetAllowedBIMCurves("Interior");
        CenterLinesExteriorWalls = GetAllowedBIMCurves("Exterior");
        CenterLinesWindow = GetAllowedBIMCurves("Window");
        CenterLinesVirtual = GetAllowedBIMCurves("Virtual");
        ClosetLines = GetAllowedBIMCurves("Closet");
        KitchenLines = GetAllowedBIMCurves("Kitchen");
        KitchenDeepLines = GetAllowedBIMCurves("Kitchen 900mm");
        DoorPoints = DocUtils.GetRhinoObjectsLayerByGeometryType<InstanceReferenceGeometry>("Door").Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));
        // Furniture is tested by insertion point only, so a block may stick out of the frame;
        // doors need their whole bounding box inside.
        FurniturePoints = DocUtils.GetRhinoObjectsLayerByGeometryType<InstanceReferenceGeometry>("Furniture").Where(obj => box.Contains(((InstanceObject)obj).InsertionPoint));
        TextObjects = DocUtils.GetRhinoObjectsLayerByObjectType("Function", ObjectType.Annotation)
            .Select(anno => (TextObject)anno)
            .Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));
        MetaTexts = DocUtils.GetRhinoObjectsLayerByObjectType("Meta", ObjectType.Annotation)
            .Select(anno => (TextObject)anno)
            .Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));
    }

    internal IEnumerable<Curve> CenterLinesInteriorWalls { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> CenterLinesExteriorWalls { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> CenterLinesWindow { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> CenterLinesVirtual { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> ClosetLines { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> KitchenLines { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<Curve> KitchenDeepLines { get; set; } = Array.Empty<Curve>();
    internal IEnumerable<RhinoObject> DoorPoints { get; set; } = Array.Empty<RhinoObject>();
    internal IEnumerable<RhinoObject> FurniturePoints { get; set; } = Array.Empty<RhinoObject>();
    internal IEnumerable<TextObject> TextObjects { get; set; } = Array.Empty<TextObject>();
    internal IEnumerable<TextObject> MetaTexts { get; set; } = Array.Empty<TextObject>();
}
