/*
 * Pairs a point with a numeric weight, and both remain settable after construction.
 */
using Geometry;

namespace Dorvomex.Furnishing.Entities;

internal class WeightedPoint
{
    internal PFPoint Point { get; set; }
    internal double Weight { get; set; }

    public WeightedPoint(PFPoint point, double weight)
    {
        Point = point;
        Weight = weight;
    }
}
