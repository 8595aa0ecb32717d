/*
 * AssetPlan pairs an Asset with an AssetReference holding a score, an asset index and a Transform.
 * Its Transform and Translate move the asset's geometry and pass the same rotation or vector to
 * the reference's Transform through Transforms, so the stored transform follows the geometry.
 */
using System.Runtime.CompilerServices;
using Geometry.Float;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dorvomex.RevitAsset.Asset
{
    public class AssetPlan
    {
        private  Asset _asset;
        private AssetReference _assetReference;
        public  Asset Asset { get => _asset; set => _asset = value; }
        public  AssetReference AssetReference { get => _assetReference; set => _assetReference = value; }

        public AssetPlan(Asset asset, AssetReference assetReference)
        {
            Asset = asset;
            AssetReference = assetReference;
        }

        /// <summary>
        /// Despite its name this only rotates, about anchor; no mirror or translation is applied.
        /// </summary>
        internal void Transform(Point2D anchor, double angle)
        {
            Asset.Rotate(anchor, angle);
            AssetReference.Transform.Transforms(anchor, angle);
        }

        public void Translate(Point2D vector)
        {
            Asset.Translate(vector);
            AssetReference.Transform.Transforms(vector);
        }
    }
    
    public class AssetReference
    {
        private double _score;
        private Transform _transform;
        private int _assetIndex;
        public double Score { get => _score; set => _score = value; }
        public Transform Transform { get { return _transform; } set => _transform = value; }
        public int AssetIndex { get => _assetIndex; set => _assetIndex = value; }

        /// <summary>
        /// The Transform is built once from the mirror flag, rotation and translation passed in;
        /// later moves go through AssetPlan.
        /// </summary>
        public AssetReference(double score, bool mirror, double rotation, Point2D translation, int assetIndex)
        {
            this.Score = score;
            Transform = new Transform(mirror, rotation, translation);
            AssetIndex = assetIndex;
        }
    }
}
