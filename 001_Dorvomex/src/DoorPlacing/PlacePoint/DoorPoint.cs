/*
 * Describes one placed door: its location, whether it swings inwards, whether it is mirrored and
 * its furniture type. Two constructors derive Mirrored from a guiding polygon through
 * HingeOnRightSide, which reads Point, so Point has to be assigned first; the third constructor
 * takes the mirrored flag as given.
 */
using ClipperLib;
using Geometry;
using Dorvomex.Furnishing;

namespace Dorvomex.DoorPlacing.PlacePoint;

public class DoorPoint
{
    private PFPoint _point;

    private bool _inwards;

    private bool _mirrored;

    private FurnitureType _doorType;
    public PFPoint Point
    {
        get
        {
            return _point;
        }
        set
        {
            _point = value;
        }
    }

    public bool Inwards
    {
        get
        {
            return _inwards;
        }
        set
        {
            _inwards = value;
        }
    }

    public bool Mirrored
    {
        get
        {
            return _mirrored;
        }
        set
        {
            _mirrored = value;
        }
    }

    public FurnitureType DoorType
    {
        get
        {
            return _doorType;
        }
        set
        {
            _doorType = value;
        }
    }

    public DoorPoint(PFPoint point, PFPolygon boundaryForDoorGuiding, bool inwards, FurnitureType doorType)
    {
        Point = point;
        Inwards = inwards;
        // Must follow the Point assignment, since HingeOnRightSide measures every distance from
        // Point.
        Mirrored = HingeOnRightSide(boundaryForDoorGuiding);
        DoorType = doorType;
    }

    public DoorPoint(IntPoint point, PFPolygon boundaryForDoorGuiding, bool inwards, FurnitureType doorType)
    {
        Point = point.ToPFPoint();
        Inwards = inwards;
        Mirrored = HingeOnRightSide(boundaryForDoorGuiding);
        DoorType = doorType;
    }

    /// <summary>
    /// Used when the mirroring is already known, so no guiding polygon is consulted.
    /// </summary>
    public DoorPoint(PFPoint point, bool inwards, bool mirrored, FurnitureType doorType)
    {
        Point = point;
        Inwards = inwards;
        Mirrored = mirrored;
        DoorType = doorType;
    }

    public bool HingeOnRightSide(PFPolygon boundaryForDoorGuiding)
    {
        IntPoint perpVector = boundaryForDoorGuiding.FindPerpVector(Point.ToIntPoint());
        PFLine closestSegment = boundaryForDoorGuiding.ClosestSegment(Point.ToIntPoint());

        // The corner test runs only when the point lies more than 701 units from at least one end
        // of its closest segment. For example, 300 from the start and 1000 from the end: the start
        // is within 701, so a convex start corner returns true. A point 400 from both ends skips
        // to the furthest-point test.
        if (Math.Max(Geo.Distance(closestSegment.Start(), Point.ToIntPoint()), Geo.Distance(closestSegment.End(), Point.ToIntPoint())) > 701.0)
        {
            int cornerIndex = boundaryForDoorGuiding.IndexClosestPoint(closestSegment.Start());
           
            if (Geo.Distance(Point.ToIntPoint(), closestSegment.Start()) < 701.0 && boundaryForDoorGuiding.ConvexCorner(cornerIndex))
            {
                return true;
            }
           
            cornerIndex = boundaryForDoorGuiding.IndexClosestPoint(closestSegment.End());
            if (Geo.Distance(Point.ToIntPoint(), closestSegment.End()) < 701.0 && boundaryForDoorGuiding.ConvexCorner(cornerIndex))
            {
                return false;
            }
        }

        // Fallback: the sign of the angle between the perpendicular at the point and the direction
        // to the farthest boundary point picks the side, and zero counts as right.
        IntPoint furthestPoint = boundaryForDoorGuiding.FurthestPoint(Point.ToIntPoint());
        IntPoint toFurthest = Geo.VectorTwoPoint(Point.ToIntPoint(), furthestPoint);
        return Geo.AngleBetween(perpVector, toFurthest) <= 0.0;
    }

    public void Rotate(IntPoint anchor, double angle)
    {
        Point.Rotate(anchor, angle);
    }
}
