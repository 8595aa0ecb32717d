/*
 * Ranks library assets against the rotated input geometry. Every asset that passes the filter, or
 * every asset when no filter is given, is tried in 32 placements: unmirrored and mirrored, four
 * quarter turns, and four bounding-box corner alignments. Each placement is scored by boundary
 * overlap minus an entrance-distance penalty, and the best placement per asset and mirror state is
 * kept, up to ten overall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry.Float;
using Utils;
using Dorvomex.RevitAsset.Asset;
using Dorvomex.RevitAsset.Filter;

namespace Planning.FitRevitAsset;

public class Fit
{
    public Input Input { get; set; }
    public Library Library { get; set; }

    public Fit(Input input, Library library)
    {
        Input = input;
        Library = library;
    }

    public List<AssetReference> Run(FilterManager filterManager)
    {
        List<AssetReference> assetReferences = new();
        Point2D[] boundingBoxCorners = Input.RotatedFitGeometry.Boundary.MakeBoundingBox().Corners();
        for (int i = 0; i < Library.Assets.Count; i++)
        {
            Asset asset = Library.Assets[i];
            if (filterManager != null && !filterManager.Passes(asset)) continue;
            
            FitGeometry fitGeometryOrigin = asset.FitGeometry;
            for (int mirror = 0; mirror < 2; mirror++)//mirror
            {
                for (int rotationQuarter = 0; rotationQuarter < 4; rotationQuarter++)//rotation
                {
                    FitGeometry rotatedFitGeometry = fitGeometryOrigin.DeepCopy();
                    if (mirror == 1) rotatedFitGeometry.MirrorYZ();
                    double rotation = Math.PI * rotationQuarter / 2;
                    rotatedFitGeometry.Rotate( rotation );
                    Point2D[] rotatedBoundingBoxCorners = rotatedFitGeometry.Boundary.MakeBoundingBox().Corners();
                    for (int j = 0; j < 4; j++)//translation
                    {
                        // Aligns corner j of the placed asset's box with corner j of the input's
                        // box.
                        Point2D translation = boundingBoxCorners[j] - rotatedBoundingBoxCorners[j];
                        // A fresh copy per corner keeps translations from piling up on the rotated
                        // geometry.
                        FitGeometry rotatedTranslatedFitGeometry = rotatedFitGeometry.DeepCopy();
                        rotatedTranslatedFitGeometry.Translate( translation );
                        AssetReference assetReference = new (
                            EvaluateReference( rotatedTranslatedFitGeometry ),
                            mirror == 1,
                            rotation,
                            translation,
                            i );
                        assetReferences.Add( assetReference );
                    }
                }
            }
        }

        // GroupBy keeps the sorted order inside each group and orders groups by first appearance,
        // so Take(1) picks each group's best and the groups stay ordered by that best score.
        return assetReferences
        .OrderByDescending( a => a.Score ).GroupBy( a => (a.AssetIndex, a.Transform.MirrorYZ ) )
        .SelectMany( a => a.Take( 1 ) )
        .Take( 10 )
        .ToList();
    }

    private double EvaluateReference( FitGeometry assetFitGeometry )
    {
        double generalMatching = GeoFloat.JI( Input.RotatedFitGeometry.Boundary, assetFitGeometry.Boundary );
        double distance          = GetEntranceDistance( assetFitGeometry );
        // The penalty grows faster than linearly; a scaled distance of 3.005 costs about 0.32.
        double distanceReduction = 0.05 * Math.Pow( distance, 1.7 );
        return generalMatching - distanceReduction;
    }

    private double GetEntranceDistance( FitGeometry assetFitGeometry )
    {
        double distance = Common.MinIfAny( Input.RotatedFitGeometry.EntrancePolylines, p => p.Distance( assetFitGeometry.EntrancePolylines ) );
        // Distances beyond 3000 add only 0.001 per unit, so 5000 scales to (3000 + 5) / 1000 =
        // 3.005.
        return ( Math.Min( distance, 3000 ) + distance * 0.001 ) / 1000;
    }
}
