/*
 * Attaches a three-slot kind flag array to a point and reduces the flags to one number for
 * comparing labeled points.
 */
using Geometry.Float;

namespace App.Planning;

internal class LabeledPoint
{
    internal Point2D Point { get; set; }
    internal double[] OneHot { get; set; }

    public LabeledPoint( Point2D point, double[] oneHot )
    {
        Point = point;
        OneHot = oneHot;
    }
    
    /// <summary>
    /// Reads slots 0 to 2 as bits of weight 1, 2 and 4, so flags [1,1,0] (corner and wall) give 3;
    /// OneHot needs at least three entries.
    /// </summary>
    internal double ToBinaryValue()
    {
        double enumInt = 0;
        int p2        = 1;
        for ( int i = 0; i < 3; i++ )
        {
            enumInt += ( OneHot[i] * p2 );
            p2      *= 2;
        }

        return enumInt;
    }
}
