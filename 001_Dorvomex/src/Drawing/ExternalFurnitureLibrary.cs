/*
 * Builds external furniture objects from a shared, settable list of block definitions, and pairs
 * polygons with a furniture type. The lookup takes the first definition whose identifier equals
 * the requested one. It puts a new list of that definition's flat polygons, each passed through
 * DeepCopy, into the new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Utils;
using Dorvomex.DrawingPlan;
using Dorvomex.Furnishing.Entities.Block;

namespace Dorvomex.Drawing;

public static class ExternalFurnitureLibrary
{
    /// <summary>
    /// Must be assigned before CreateFurniture runs, because the lookup enumerates it directly.
    /// </summary>
    public static List<BlockDefinition> Definitions { get; set; }

    internal static FurnitureObject CreateFurniture(BlockIdentifier identifier)
    {
        var definitions = Definitions.Where(i=> i.BlockIdentifier.Equals(identifier));
        // No matching definition gives null rather than an exception, so callers must check the
        // result.
        if (Common.None(definitions))
        {
            return null;
        }

        // If several definitions share the identifier, the earliest in list order is used.
        var definition = definitions.First();
        var polygons = definition.FlatRepresentation
            .Select(i => i.DeepCopy())
            .ToList();

        // The object is typed External, starts at a default-constructed PFPoint and keeps the
        // requested identifier.
        var furnitureObject = new FurnitureObject(
            Furnishing.FurnitureType.External,
            polygons,
            new PFPoint())
        { Identifier = identifier };
        return furnitureObject;
    }
}

public class FurniturePolygon
{
    private PFPolygon polygon;
    private Furnishing.FurnitureType name;

    public PFPolygon Polygon { get => polygon; set => polygon = value; }
    public Furnishing.FurnitureType Name { get => name; set => name = value; }

    public FurniturePolygon(PFPolygon polygon, Furnishing.FurnitureType name)
    {
        Polygon = polygon;
        Name = name;
    }

    /// <summary>
    /// Rotate and Translate work on the wrapped PFPolygon itself, so every holder of that same
    /// instance sees the change.
    /// </summary>
    public void Rotate(IntPoint anchor, double angle)
    {
        Polygon.Rotate(anchor, angle);
    }

    public void Translate(IntPoint vector)
    {
        Polygon.Translate(vector);
    }
}
