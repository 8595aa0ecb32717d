/*
 * Pairs a block identifier with a Transform, describing one placement of that block rather than
 * its geometry.
 */
using Geometry;
using Dorvomex.RevitAsset;

namespace Dorvomex.Furnishing.Entities.Block;

public class BlockInstance
{
    public BlockIdentifier Identifier { get; set; }

    public Transform Transform { get; set; }

    public BlockInstance(BlockIdentifier identifier, Transform transform)
    {
        Identifier = identifier;
        Transform = transform;
    }
}
