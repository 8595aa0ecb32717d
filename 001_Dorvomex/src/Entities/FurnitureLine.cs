/*
 * Furniture drawn as a polyline with a furniture type. It supplies the copy, mirror, rotate and
 * check-point behaviour that FurnitureBase and its callers use, and each of these acts on or reads
 * the single Polyline.
 */
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;

namespace Dorvomex.Entities;

public class FurnitureLine : FurnitureBase
{
    public PFPolyline Polyline { get; set; }

    public FurnitureLine(PFPolyline polyline, FurnitureType furnitureType)
    {
        Polyline = polyline;
        FurnitureType = furnitureType;
    }

    public FurnitureLine DeepCopy()
    {
        return new FurnitureLine(Polyline.DeepCopy(), FurnitureType);
    }

    /// <summary>
    /// Zero points give null and one point gives that point. Otherwise the longest segment is
    /// taken, and the stable OrderByDescending picks the earliest one on a tie. That segment is
    /// offset by -11 and its centroid is returned, whereas FurnitureCorner offsets by +11.
    /// </summary>
    public override PFPoint CheckPoint()
    {
        switch (Polyline.Points.Length)
        {
            case 0:
                return null;
            case 1:
                return Polyline.Points.First().ToPFPoint();
            default:
                return Polyline.ExplodeToLines()
                    .OrderByDescending(line => line.Length())
                    .First()
                    .Offset(-11)
                    .Centroid()
                    .ToPFPoint();
        }
    }

    public override void MirrorYZ()
    {
        Polyline.MirrorYZ();
        // Reversing follows the mirror, as FurnitureCorner also does with its line.
        Polyline.Reverse();
    }

    public void Rotate(IntPoint anchor, double angle)
    {
        Polyline.Rotate(anchor, angle);
    }
}
