using System.Drawing;
using Rhino;
using Rhino.DocObjects;

namespace RhinoUtils;

/// <summary>
/// Reads objects of the active document by layer and makes attributes for new objects.
/// </summary>
public static class DocUtils
{
    /// <summary>
    /// The geometry of type T on the layer.
    /// </summary>
    public static IEnumerable<T> GetGeometryByLayer<T>(string layerName)
    {
        return RhinoDoc.ActiveDoc.Objects.FindByLayer(layerName).Select(obj => obj.Geometry).OfType<T>();
    }

    /// <summary>
    /// The objects on the layer whose geometry is of type T.
    /// </summary>
    public static IEnumerable<RhinoObject> GetRhinoObjectsLayerByGeometryType<T>(string layerName)
    {
        return RhinoDoc.ActiveDoc.Objects.FindByLayer(layerName).Where(obj => obj.Geometry is T);
    }

    public static IEnumerable<RhinoObject> GetRhinoObjectsLayerByObjectType(string layerName, ObjectType objectType)
    {
        return RhinoDoc.ActiveDoc.Objects.FindByLayer(layerName).Where(obj => obj.ObjectType == objectType);
    }

    /// <summary>
    /// Attributes that put an object on the layer, which is added to the document when missing.
    /// </summary>
    public static ObjectAttributes AttributesFromLayer(this RhinoDoc doc, string layerName)
    {
        var index = doc.Layers.FindByFullPath(layerName, -1);
        if (index < 0) index = doc.Layers.Add(layerName, Color.Black);
        return new ObjectAttributes { LayerIndex = index };
    }
}
