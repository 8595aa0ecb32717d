/*
 * Holds one point-placed furniture item: a position, a facing angle in radians, a mirror flag, a
 * wall-snap flag and an optional block identifier. Rotate and MirrorYZ change the position and the
 * angle together, so the facing follows the moved point. CheckPoint derives a point 11 units ahead
 * along that facing.
 */
using ClipperLib;
using Geometry;
using Dorvomex.Furnishing.Entities;
using Dorvomex.Furnishing;

namespace Dorvomex.Entities;

public class FurniturePoint : FurnitureBase
{
    private PFPoint _point;
    private double _rotation; // on radians
    private bool _mirrored = false;
    /// <summary>
    /// Starts true, so the four-argument JSON constructor, which never sets it, leaves deserialized
    /// items snapping to a wall.
    /// </summary>
    private bool _snapToWall = true;
    private double _rotationAddition = 0;
    private Dorvomex.Furnishing.Entities.Block.BlockIdentifier _identifier;

    public PFPoint Point
    {
        get => _point;
        set => _point = value;
    }
    public double Rotation
    {
        get => _rotation;
        set => _rotation = value;
    }
    public bool Mirrored
    {
        get => _mirrored;
        set => _mirrored = value;
    }
    public bool SnapToWall
    {
        get => _snapToWall;
        set => _snapToWall = value;
    }
    public double RotationAddition
    {
        get => _rotationAddition;
        set => _rotationAddition = value;
    }
    public Dorvomex.Furnishing.Entities.Block.BlockIdentifier Identifier
    {
        get => _identifier;
        set => _identifier = value;
    }    

    /// <summary>
    /// The only constructor that sets SnapToWall.
    /// </summary>
    public FurniturePoint(PFPoint point, FurnitureType furnitureType, bool mirrored, double rotation, bool snapToWall)
    {
        Point = point;
        FurnitureType = furnitureType;
        Mirrored = mirrored;
        Rotation = rotation;
        SnapToWall = snapToWall;
    }

    /// <summary>
    /// Unrotated; the placers set Rotation afterwards for points that snap to a wall.
    /// </summary>
    public FurniturePoint(PFPoint point, FurnitureType furnitureType, bool mirrored = false) : this(point, furnitureType, mirrored, 0)
    {
    }

    [Newtonsoft.Json.JsonConstructor]
    public FurniturePoint(PFPoint point, FurnitureType furnitureType, bool mirrored, double rotation)
    {
        Point = point;
        FurnitureType = furnitureType;
        Mirrored = mirrored;
        Rotation = rotation;
    }

    /// <summary>
    /// Rotates the position about the anchor in place, then wraps the angle with the C# remainder,
    /// which keeps the sign, e.g. 0.5 + (-1.0) gives -0.5.
    /// </summary>
    public void Rotate(IntPoint anchor, double angle)
    {
        Point.Rotate(anchor, angle);
        Rotation = (Rotation + angle) % (2 * Math.PI);
    }

    /// <summary>
    /// Builds a new item from a deep-copied position and carries RotationAddition in both branches.
    /// </summary>
    public FurniturePoint DeepCopy()
    {
        // Only External items carry an Identifier into the copy.
        if(FurnitureType == FurnitureType.External)
            return new FurniturePoint(Point.DeepCopy(), FurnitureType, Mirrored, Rotation, SnapToWall){Identifier = Identifier, RotationAddition = RotationAddition};
        else
            return new FurniturePoint(Point.DeepCopy(), FurnitureType, Mirrored, Rotation, SnapToWall){RotationAddition = RotationAddition};
    }

    public override PFPoint CheckPoint()
    {
        // Turns Rotation into a direction vector scaled by 11 and offsets the integer position by
        // it.
        var vector = Geo.ScaleVector(Geo.RotationToVector(Rotation), 11);
        return Geo.TranslatePoint(Point.ToIntPoint(), vector).ToPFPoint();
    }

    public override void MirrorYZ()
    {
        Point.MirrorYZ();
        Mirrored = !Mirrored;
        // Negates the angle, then adds 2π before the remainder so the result is not negative, e.g.
        // π/2 becomes 3π/2.
        Rotation = ((Rotation *= -1) + 2*Math.PI) % (2*Math.PI);
    }
}
