/*
 * FitGeometry holds one boundary polygon plus lists of facade and entrance polylines, and each
 * operation is applied to the boundary and to every polyline in both lists, in place. Transform
 * runs the optional mirror, then the one-argument Rotate, then Translate, the same order
 * AssetDrawing.Transform uses, so an asset's fit geometry and drawing move together. DeepCopy
 * copies the boundary and each polyline into new lists.
 */
using System.Linq;
using Geometry.Float;

namespace Dorvomex.RevitAsset.Asset
{
    /// <summary>
    /// Class that holds geometry information for an asset such as boundaries that can be used when placing an asset
    /// Facades, Entrance Polylines
    /// </summary>
    public class FitGeometry
    {
        private Polygon2D _boundary;

        public Polygon2D Boundary { get =>_boundary; set => _boundary = value; }
        public System.Collections.Generic.List<Polyline2D> Facades { get; set; }
        public System.Collections.Generic.List<Polyline2D> EntrancePolylines { get; set; }
        
        /// <summary>
        /// No initializers exist here, so after this constructor Boundary, Facades and
        /// EntrancePolylines are null and every method throws until all three are set.
        /// </summary>
        public FitGeometry()
        {
            
        }

        public FitGeometry(Polygon2D boundary, System.Collections.Generic.List<Polyline2D> facades, System.Collections.Generic.List<Polyline2D> entrancePolylines)
        {
            Boundary = boundary;
            Facades = facades;
            EntrancePolylines = entrancePolylines;
        }

        public FitGeometry DeepCopy()
        {
            return new FitGeometry(Boundary.DeepCopy(),
                                    Facades.Select(x => x.DeepCopy()).ToList(),
                                    EntrancePolylines.Select(x => x.DeepCopy()).ToList());
        }

        public void MirrorYZ()
        {
            Boundary.MirrorYZ();
            for (var i = 0; i < Facades.Count; i++)
            {
                Facades[i].MirrorYZ();
            }
            
            for (var i = 0; i < EntrancePolylines.Count; i++)
            {
                EntrancePolylines[i].MirrorYZ();
            }
        }

        /// <summary>
        /// Unlike AssetDrawing.Rotate(angle), which passes an explicit (0, 0) anchor, this relies
        /// on each shape's own one-argument Rotate for the pivot.
        /// </summary>
        public void Rotate(double rotation)
        {
            Boundary.Rotate(rotation);
            for (var i = 0; i < Facades.Count; i++)
            {
                Facades[i].Rotate(rotation);
            }
            
            for (var i = 0; i < EntrancePolylines.Count; i++)
            {
                EntrancePolylines[i].Rotate(rotation);
            }
        }
        
        public void Rotate(Point2D anchor, double rotation)
        {
            Boundary.Rotate(anchor, rotation);
            for (var i = 0; i < Facades.Count; i++)
            {
                Facades[i].Rotate(anchor, rotation);
            }
            
            for (var i = 0; i < EntrancePolylines.Count; i++)
            {
                EntrancePolylines[i].Rotate(anchor, rotation);
            }
        }

        public void Translate(Point2D vector)
        {
            Boundary.Translate(vector);
            for (var i = 0; i < Facades.Count; i++)
            {
                Facades[i].Translate(vector);
            }
            
            for (var i = 0; i < EntrancePolylines.Count; i++)
            {
                EntrancePolylines[i].Translate(vector);
            }
        }

        /// <summary>
        /// Mirroring comes first and translation last, so the translation is never rotated or
        /// mirrored.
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
