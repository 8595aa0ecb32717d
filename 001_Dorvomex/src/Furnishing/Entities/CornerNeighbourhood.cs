/*
 * For each boundary corner, builds two probe points and records whether any line in either list
 * touches each probe. The flags are computed once, in the constructor. Later changes to the
 * boundary or the lists do not update them unless TouchFlags is reassigned.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Utils;
using static Geometry.Geo;

namespace Dorvomex.Furnishing.Entities;

internal class CornerNeighbourhood
{
    private readonly PFPolygon boundary;
    private readonly List<PFPolyline> firstLines;
    private readonly List<PFPolyline> secondLines;

    public bool[][] TouchFlags { get; set; }

    public CornerNeighbourhood(PFPolygon boundary, List<PFPolyline> firstLines, List<PFPolyline> secondLines)
    {
        this.boundary = boundary;
        this.firstLines = firstLines;
        this.secondLines = secondLines;
        ComputeTouchFlags();
    }

    private void ComputeTouchFlags()
    {
        var points = boundary.Points;
        TouchFlags = new bool[points.Length][];
        for (int i = 0; i < points.Length; i++)
        {
            IntPoint corner = points[i];
            // One probe lies toward the previous vertex and one toward the next, each from a
            // vector scaled to 10. TouchFlags[i][0] therefore describes the edge to the previous
            // corner and TouchFlags[i][1] the edge to the next.
            List<IntPoint> probes = new List<IntPoint>
            {
                TranslatePoint(corner, ScaleVectorToAbsoluteLength(VectorTwoPoint(corner, Common.Prev(points, i)), 10)),
                TranslatePoint(corner, ScaleVectorToAbsoluteLength(VectorTwoPoint(corner, Common.Next(points, i)), 10))
            };

            bool[] flags = new bool[2];
            for (int j = 0; j < probes.Count; j++)
            {
                IntPoint probe = probes[j];
                // The first list is checked before the second, and Any stops at the first touching
                // line.
                flags[j] = firstLines.Any(line => line.Touches(probe)) || secondLines.Any(line => line.Touches(probe));
            }

            TouchFlags[i] = flags;
        }
    }
}
