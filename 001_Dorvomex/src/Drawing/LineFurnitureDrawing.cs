/*
 * Describes furniture laid along a line by its type, the line and an offset domain. The base
 * footprint is a rectangle built from the line. Rotation and translation move only the line, so
 * each call to GetBasePolygon builds the rectangle again from the line's current position.
 */
using ClipperLib;
using System;
using Geometry;
using Dorvomex.Furnishing;
using global::Utils;

namespace Dorvomex.Drawing;

public class LineFurnitureDrawing
{
    private FurnitureType furnitureType;
    private PFLine line;
    private Domain offset;

    public FurnitureType FurnitureType { get => furnitureType; set => furnitureType = value; }
    public PFLine Line { get => line; set => line = value; }
    public Domain Offset { get => offset; set => offset = value; }

    public LineFurnitureDrawing(FurnitureType furnitureType, PFLine line, Domain offset)
    {
        FurnitureType = furnitureType;
        Line = line;
        Offset = offset;
    }

    public PFPolygon GetBasePolygon()
    {
        var depth = Settings.Furniture.lineBasedFurnitureDepth[FurnitureType];
        // The rectangle offset is the per-type depth plus the domain range cast to int. For
        // example, depth 600 and range 50.7 give 650.
        var poly = Line.RectangleByOffset(depth + (int)Offset.Range());
        return poly;
    }

    /// <summary>
    /// Both transforms change the stored line in place.
    /// </summary>
    public void Rotate(IntPoint anchor, double angle)
    {
        Line.Rotate(anchor, angle);
    }

    public void Translate(IntPoint vector)
    {
        Line.Translate(vector);
    }
}
