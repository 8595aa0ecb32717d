/*
 * AssetDrawing keeps a drawing as four lists of shapes: plain polygons and polylines, and separate
 * fit polygons and fit polylines. Every operation walks all four lists and applies the same change
 * to each shape in place. GetBoundingBox pools the points of all four lists. Transform chains
 * mirror, rotation about (0, 0) and translation in a fixed order. Callers that need the untouched
 * drawing should DeepCopy first.
 */
using System.Collections.Generic;
using System.Linq;
using Geometry.Float;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Utils;

namespace Dorvomex.RevitAsset.Asset
{
    public class AssetDrawing
    {
        /// <summary>
        /// The initializers give the parameterless constructor four empty lists; the four-argument
        /// constructor replaces them with whatever lists it is given, so passing null there makes
        /// the loops below throw.
        /// </summary>
        public List<Polygon2D> Polygons { get; set; } = new();
        public List<Polyline2D> Polylines { get; set; } = new();
        public List<Polygon2D> FitPolygons { get; set; } = new();
        public List<Polyline2D> FitPolylines { get; set; } = new();
        
        public AssetDrawing(List<Polygon2D> polygons, List<Polyline2D> polylines, List<Polygon2D> fitPolygons, List<Polyline2D> fitPolylines)
        {
            Polygons = polygons;
            Polylines = polylines;
            FitPolygons = fitPolygons;
            FitPolylines = fitPolylines;
        }

        public AssetDrawing()    
        {
            
        }

        /// <summary>
        /// Points come from all four lists, so the box covers fit shapes as well as drawn ones.
        /// </summary>
        public Domain2D? GetBoundingBox()
        {
            var points = Polygons.SelectMany(x => x.Points).ToList();
            points.AddRange(Polylines.SelectMany(x => x.Points));
            points.AddRange(FitPolygons.SelectMany(x => x.Points));
            points.AddRange(FitPolylines.SelectMany(x => x.Points));
            
            // When None() reports no collected points, for example all lists empty, the method
            // returns null instead of building a Domain2D from an empty array.
            if (points.None()) return null;
            
            return new Domain2D(points.ToArray());
        }

        public void Translate(Point2D vector)
        {
            for (var i = 0; i < Polygons.Count; i++)
            {
                Polygons[i].Translate(vector);
            }
            
            for (var i = 0; i < Polylines.Count; i++)
            {
                Polylines[i].Translate(vector);
            }
            
            for (var i = 0; i < FitPolygons.Count; i++)
            {
                FitPolygons[i].Translate(vector);
            }
            
            for (var i = 0; i < FitPolylines.Count; i++)
            {
                FitPolylines[i].Translate(vector);
            }
        }

        /// <summary>
        /// New lists are built from each shape's DeepCopy, so mirroring or moving the copy leaves
        /// this drawing's lists untouched.
        /// </summary>
        public AssetDrawing DeepCopy()
        {
            return new AssetDrawing(Polygons.Select(x => x.DeepCopy()).ToList(),
                                    Polylines.Select(x => x.DeepCopy()).ToList(),
                                    FitPolygons.Select(x => x.DeepCopy()).ToList(),
                                    FitPolylines.Select(x => x.DeepCopy()).ToList());
        }

        public void MirrorYZ()
        {
            for (var i = 0; i < Polygons.Count; i++)
            {
                Polygons[i].MirrorYZ();
            }
            
            for (var i = 0; i < Polylines.Count; i++)
            {
                Polylines[i].MirrorYZ();
            }
            
            for (var i = 0; i < FitPolygons.Count; i++)
            {
                FitPolygons[i].MirrorYZ();
            }
            
            for (var i = 0; i < FitPolylines.Count; i++)
            {
                FitPolylines[i].MirrorYZ();
            }
        }

        /// <summary>
        /// This overload pivots explicitly on (0, 0), which is what Transform uses.
        /// </summary>
        public void Rotate(double angle)
        {
            Rotate(new Point2D(0, 0), angle);
        }
        
        public void Rotate(Point2D anchor, double angle)
        {
            for (var i = 0; i < Polygons.Count; i++)
            {
                Polygons[i].Rotate(anchor, angle);
            }
            
            for (var i = 0; i < Polylines.Count; i++)
            {
                Polylines[i].Rotate(anchor, angle);
            }
            
            for (var i = 0; i < FitPolygons.Count; i++)
            {
                FitPolygons[i].Rotate(anchor, angle);
            }
            
            for (var i = 0; i < FitPolylines.Count; i++)
            {
                FitPolylines[i].Rotate(anchor, angle);
            }
        }

        /// <summary>
        /// Order matters: the rotation pivots on (0, 0) before the translation is added, so
        /// rotating after translating would swing the shapes around the origin from their new
        /// position and land them elsewhere.
        /// </summary>
        internal void Transform(Transform transform)
        {
            if (transform.MirrorYZ)
            {
                MirrorYZ();
            }
            
            Rotate(transform.Rotation);
            Translate(transform.Translation);
        }
    }
}
