/*
 * Common base: furniture type plus abstract mirror and check-point operations.
 */
using Geometry;

namespace Dorvomex.Furnishing.Entities;

public abstract class FurnitureBase
{
    public FurnitureType FurnitureType { get; set; }

    public abstract void MirrorYZ();

    public abstract PFPoint CheckPoint();
}
