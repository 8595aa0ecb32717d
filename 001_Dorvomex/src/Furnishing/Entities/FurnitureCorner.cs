/*
 * Furniture defined by one line and a Mirrored flag. MirrorYZ mirrors and reverses the line and
 * toggles the flag, so mirroring twice leaves Mirrored as it started.
 */
using System;
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.Furnishing.Entities;


namespace Dorvomex.Furnishing.Entities
{
    public class FurnitureCorner : FurnitureBase
    {
        public PFLine Line { get; set; }
        public bool Mirrored { get; set; }

        public FurnitureCorner(PFLine line, FurnitureType furnitureType, bool mirrored)
        {
            FurnitureType = furnitureType;
            Line = line;
            Mirrored = mirrored;
        }



        public override void MirrorYZ()
        {
            Line.MirrorYZ();
            Line.Reverse();
            Mirrored = !Mirrored;
        }

        public FurnitureCorner DeepCopy()
        {
            return new FurnitureCorner(Line.DeepCopy(), FurnitureType, Mirrored);
        }

        public override PFPoint CheckPoint()
        {
            // The line is offset by +11 before its centroid is taken, the opposite sign to the -11
            // that FurnitureLine uses.
            return Line.Offset(11).Centroid().ToPFPoint();
        }

        public void Rotate(IntPoint anchor, double angle)
        {
            Line.Rotate(anchor, angle);
        }
    }
}
