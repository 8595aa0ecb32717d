/*
 * Pairs a block identifier with the polylines that draw the block flat. The constructor stores the
 * given sequence as is.
 */
using Geometry;
using System.Collections.Generic;

namespace Dorvomex.Furnishing.Entities.Block;

public class BlockDefinition
{
    public BlockIdentifier BlockIdentifier { get; set; }

    public IEnumerable<PFPolyline> FlatRepresentation { get; set; }


    public BlockDefinition(BlockIdentifier identifier, IEnumerable<PFPolyline> flatRepresentation)
    {
        BlockIdentifier = identifier;
        FlatRepresentation = flatRepresentation;
    }
}
