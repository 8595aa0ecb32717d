/*
 * Links inputs whose geometry matches up to rotation, reflection and translation into a graph
 * whose edges carry the transform between the two inputs. Each input's boundary corners, entrance
 * points and facade points are merged into kind-flagged points and ordered by angle around the
 * boundary centroid. Each point becomes a distance-plus-kind value, and two inputs match when
 * these cyclic sequences agree after shifting or reversing. The matched index and reflection flag
 * from that comparison then fix the rotation and translation stored on the edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Planning;
using Geometry.Float;
using Utils;
using Utils.Graph;
using Dorvomex.RevitAsset.Asset;

namespace Planning.Cluster;

public static class ClusterInputs
{  
    /// <summary>
    /// Allowed difference when comparing attribute values, used both for deciding a match and for
    /// finding the matched index.
    /// </summary>
    const double Tolerance = 0.1;
    

    /// <summary>
    /// For inputs 0, 1 and 2 that all match, index 0 yields edges 0-1 and 0-2, then 1 and 2 yield
    /// none because 2 is already linked, so each group hangs off its first member.
    /// </summary>
    public static DAG<Tuple<InputGeometryFloat,int, int, int >, EnrichedEdge<TransformFloat>> Run(List<Tuple<InputGeometryFloat,int, int, int>> inputs )
    {
        List<EnrichedEdge<TransformFloat>> edges = new ();
        for (int clusterAIndex = 0; clusterAIndex < inputs.Count; clusterAIndex++)
        {
            // The lazy query is evaluated against the edges collected so far, so any input at
            // either end of an earlier edge is skipped as a new target.
            var linkedIndexes = edges.SelectMany( e => e.NodeIndices() );
            List<EnrichedEdge<TransformFloat>> templateEdges = CreateEdgesForInput(clusterAIndex, inputs, linkedIndexes );
            edges.AddRange(templateEdges);
        }

        return new DAG<Tuple<InputGeometryFloat,int, int, int >, EnrichedEdge<TransformFloat>>( inputs, edges );
    }

    /// <summary>
    /// Only later indices are tried, so each unordered pair is considered at most once.
    /// </summary>
    private static List<EnrichedEdge<TransformFloat>> CreateEdgesForInput( int clusterAIndex, List<Tuple<InputGeometryFloat,int, int, int >> inputs, IEnumerable<int> skipIndexes )
    {
        List<EnrichedEdge<TransformFloat>> edges = new ();
        for (int clusterBIndex = clusterAIndex + 1; clusterBIndex < inputs.Count; clusterBIndex++)
        {
            if (skipIndexes.Contains( clusterBIndex )) continue;
            // Cheap tuple-item equality tests run before the geometric comparison.
            if ( inputs[clusterAIndex].Item3 != inputs[clusterBIndex].Item3 ||
                 inputs[clusterAIndex].Item4 != inputs[clusterBIndex].Item4 ||
                 !SameUcsCircularAttributes( inputs[clusterAIndex].Item1, inputs[clusterBIndex].Item1 ) ) continue;
            
            TransformFloat matchTransform =  FindTransform( inputs[clusterAIndex].Item1, inputs[clusterBIndex].Item1 );
            EnrichedEdge<TransformFloat> consolidateEdge = new ( clusterAIndex, clusterBIndex, matchTransform );
            edges.Add( consolidateEdge );
        }

        return edges;
    }

    /// <summary>
    /// Returns the transform that carries A's first sorted point onto the matched point in B.
    /// </summary>
    private static TransformFloat FindTransform( InputGeometryFloat geometryA, InputGeometryFloat geometryB )
    {
        double[]? aAttributeCircle = GetCircularAttributesConcentric( geometryA );
        double[]? bAttributeCircle = GetCircularAttributesConcentric( geometryB );
        (bool ignore, int matchIndex, bool reflected) = Similarity.CircularReflectedMatchIndex( aAttributeCircle, bAttributeCircle, Common.EqualDoubles, Tolerance );
        // The same sorting as the attribute sequences keeps matchIndex valid for sortedB; sortedA
        // needs at least two points for u.
        List<LabeledPoint> sortedA = GetSortedPointList(geometryA).ToList();
        List<LabeledPoint> sortedB = GetSortedPointList(geometryB).ToList();
        var u = sortedA[1].Point - sortedA[0].Point;
        double originalRotation = geometryA.Boundary.MainRotation();
        // Folds the main rotation so values above pi/4 are shifted down by pi/2, e.g. 1.2 becomes
        // about -0.37.
        if (originalRotation > Constants.Half_Pi / 2)//pi / 4
            originalRotation = -( Constants.Half_Pi - originalRotation );
        if ( !reflected )
        {
            // Without reflection, the outgoing edge at the matched point corresponds to u, and the
            // angle between them is the rotation.
            var v = Common.Next( sortedB, matchIndex ).Point - sortedB[matchIndex].Point;
            double rotationIndependentAngle = GeoFloat.Angle(new Point2D(), u, v);
            var paBeforeTransformation = sortedA[0].Point.DeepCopy();
            paBeforeTransformation.Rotate( rotationIndependentAngle );
            
            // A's first point after rotation is moved onto B's matched point.
            var translation = sortedB[matchIndex].Point - paBeforeTransformation;
            return new TransformFloat( reflected, rotationIndependentAngle + originalRotation, translation );
        }
        else
        {
            // In a reflected match the order runs backwards, so the edge into the matched point is
            // used instead of the edge out of it. That edge runs against u's mirror image (x to -x),
            // as does u mirrored y to -y, so the angle between them is the rotation.
            var v = sortedB[matchIndex].Point - Common.Prev( sortedB, matchIndex ).Point;
            Point2D uReflected = u.DeepCopy();
            uReflected.ReflectXZ();
            double rotationIndependentAngle = GeoFloat.Angle(new Point2D(), uReflected, v);
            var pa = sortedA[0].Point.DeepCopy();
            pa.ReflectYZ();
            pa.Rotate(rotationIndependentAngle);
            var translation = sortedB[matchIndex].Point - pa;
            return new TransformFloat( reflected, rotationIndependentAngle - originalRotation, translation );
        }
    }

    /// <summary>
    /// Counts of corners, facades, entrance points and entrance lines must agree before the more
    /// costly sequence comparison.
    /// </summary>
    private static bool SameUcsCircularAttributes( InputGeometryFloat geometryA, InputGeometryFloat geometryB )
    {
        if (geometryA.Boundary.Points.Length != geometryB.Boundary.Points.Length) return false;
        if (geometryA.Facades.Count  != geometryB.Facades.Count) return false;
        if (geometryA.GetEntrancePoints().Count  != geometryB.GetEntrancePoints().Count) return false;
        if (geometryA.GetEntranceLines().Count  != geometryB.GetEntranceLines().Count) return false;
        double[]? circularAttributesA = GetCircularAttributesConcentric( geometryA );
        double[]? circularAttributesB = GetCircularAttributesConcentric( geometryB );
        if ( circularAttributesA.Length != circularAttributesB.Length ) return false;
        // Accepts a shifted or reversed order, matching the cyclic, mirrored forms that
        // FindTransform later resolves.
        return Similarity.SameCircularReflected( circularAttributesA, circularAttributesB, Common.EqualDoubles, Tolerance );
    }
    
    /// <summary>
    /// Adds 100000 times the kind code to each centroid distance, so a wall point at distance 2500
    /// gives 202500; while distances stay under 100000, points of different kinds cannot fall
    /// within Tolerance of each other.
    /// </summary>
    private static double[]? GetCircularAttributesConcentric( InputGeometryFloat geometry )
    {
        Point2D boundaryCentroid = geometry.Boundary.Centroid();
        var sorted = GetSortedPointList(geometry);
        double[]? distanceSequenceConcentric = sorted.Select( p => p.Point.Distance( boundaryCentroid ) ).ToArray();
        double[]? kindSequenceConcentric = sorted.Select( p => p.ToBinaryValue() ).ToArray();
        double[] resultArray = new double[distanceSequenceConcentric.Length];
        
        for ( int i = 0; i < resultArray.Length; i++ )
        {
           resultArray[i] = distanceSequenceConcentric[i] + 100000 * kindSequenceConcentric[i];
        }
        return resultArray;
    }
    
    /// <summary>
    /// Orders points by angle from a ray pointing along +x from the centroid, with distance
    /// breaking ties between points at the same angle.
    /// </summary>
    private static IOrderedEnumerable<LabeledPoint> GetSortedPointList( InputGeometryFloat geometry )
    {
        Point2D boundaryCentroid = geometry.Boundary.Centroid();
         return  GetPointList(geometry).OrderBy( p =>  GeoFloat.Angle( boundaryCentroid, new Point2D( boundaryCentroid.X + 10, boundaryCentroid.Y ), p.Point ) ).ThenBy( p => p.Point.Distance( boundaryCentroid ) );
    }

    /// <summary>
    /// Boundary corners come first, then entrance points and entrance line points as walls, then
    /// facade points; coincident points are merged into one entry with several flags.
    /// </summary>
    private static List<LabeledPoint> GetPointList( InputGeometryFloat geometry )
    {
        var allPoints = geometry.Boundary.Points.Select( p => new LabeledPoint( p, Common.OneHot( (int)VertexKind.Corner, 3 ) ) ).ToList();
        // Entrance points are copied so the labeled list does not share them with the geometry.
        List<Point2D> outsidePoints = geometry.GetEntrancePoints().Select( p => p.DeepCopy() ).ToList();
        outsidePoints.AddRange( geometry.GetEntranceLines().SelectMany( p => p.Points ) );
        
        AddPointsIfNotAlreadyInList( outsidePoints, allPoints, VertexKind.Wall);
        AddPointsIfNotAlreadyInList( geometry.Facades.SelectMany( p => p.Points ), allPoints, VertexKind.Facade );

        return allPoints;
    }

    /// <summary>
    /// New points are collected separately and appended at the end, so a point given twice in one
    /// call is still checked against the earlier copy.
    /// </summary>
    private static void AddPointsIfNotAlreadyInList(IEnumerable<Point2D> givenPoints, List<LabeledPoint> allPoints, VertexKind kind )
    {
        List<LabeledPoint> newPoints = new List<LabeledPoint>();
        foreach (var p in givenPoints)
        {
            bool requiresAdd = true;
            foreach ( LabeledPoint a in allPoints.Concat( newPoints ) )
            {
                if ( a.Point.Same( p ) )
                {
                    // A point that is already listed, or given earlier in this call, gets the
                    // extra kind flag instead of a duplicate entry.
                    a.OneHot[(int)kind] = 1;
                    requiresAdd = false;
                    break;
                }
            }

            if (requiresAdd) newPoints.Add(new LabeledPoint(p, Common.OneHot((int)kind, 3)));
        }
        allPoints.AddRange(newPoints);
    }
}
