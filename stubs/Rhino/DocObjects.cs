// Stand-in for the Rhino CAD host's API (RhinoCommon): document objects, their attributes, layers and
// the object and layer tables of a document.
using System.Collections;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType
    {
        None = 0,
        Curve = 4,
        Annotation = 512,
        InstanceReference = 4096,
    }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
    }

    public class Layer
    {
        public string Name { get; set; }
        public int Index { get; internal set; }
    }

    public class RhinoObject
    {
        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; }
        public virtual ObjectType ObjectType => ObjectType.None;
    }

    public class CurveObject : RhinoObject
    {
        internal CurveObject(Curve curve, ObjectAttributes attributes) : base(curve, attributes)
        {
        }

        public override ObjectType ObjectType => ObjectType.Curve;
    }

    /// <summary>
    /// A block definition: its geometry is placed relative to the insertion point.
    /// </summary>
    public class InstanceDefinition
    {
        public InstanceDefinition(string name, IEnumerable<GeometryBase> geometry)
        {
            Name = name;
            Geometry = geometry.ToArray();
        }

        public string Name { get; }
        public GeometryBase[] Geometry { get; }
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(InstanceDefinition definition, Point3d insertionPoint, ObjectAttributes attributes)
            : base(new InstanceReferenceGeometry(definition, insertionPoint), attributes)
        {
            InstanceDefinition = definition;
            InsertionPoint = insertionPoint;
        }

        public InstanceDefinition InstanceDefinition { get; }
        public Point3d InsertionPoint { get; }
        public override ObjectType ObjectType => ObjectType.InstanceReference;
    }

    /// <summary>
    /// A text; the plug-in looks for them, the stand-in's documents hold none.
    /// </summary>
    public class TextObject : RhinoObject
    {
        private TextObject() : base(null, null)
        {
        }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new();

        public int Add(string layerName, Color layerColor)
        {
            // Ignores the colour and adds a second layer with a name already in use, where Rhino
            // sets the colour and refuses a duplicate name, returning -1.
            layers.Add(new Layer { Name = layerName, Index = layers.Count });
            return layers.Count - 1;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            // Matches only a layer's own name, so a nested path like Parent::Child finds nothing
            // here, unlike Rhino, which matches full paths.
            return layers.FirstOrDefault(layer => layer.Name == layerPath)?.Index ?? notFoundReturnValue;
        }

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ObjectTable
    {
        private readonly RhinoDoc doc;
        private readonly List<RhinoObject> objects = new();

        internal ObjectTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        public Guid AddCurve(Curve curve, ObjectAttributes attributes)
        {
            return Add(new CurveObject(curve, attributes));
        }

        public Guid AddInstanceObject(InstanceDefinition definition, Point3d insertionPoint, ObjectAttributes attributes)
        {
            return Add(new InstanceObject(definition, insertionPoint, attributes));
        }

        /// <summary>
        /// The objects on the layer with this name; none when there is no such layer.
        /// </summary>
        public RhinoObject[] FindByLayer(string layerName)
        {
            var index = doc.Layers.FindByFullPath(layerName, -1);
            return objects.Where(obj => index >= 0 && obj.Attributes.LayerIndex == index).ToArray();
        }

        private Guid Add(RhinoObject obj)
        {
            objects.Add(obj);
            return obj.Id;
        }
    }
}
