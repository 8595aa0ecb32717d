using System.Collections.Generic;
using ClipperLib;
using Geometry;
using Dorvomex.DrawingPlan;
using Dorvomex.Furnishing.Entities.Block;
using Dorvomex.Settings;

namespace Dorvomex.Furnishing
{
    /// <summary>
    /// Sizes and outlines of the furniture the placers use, in millimetres. Width runs along the
    /// wall (local x, centred on the base point), depth away from it (local y, from 0 at the wall),
    /// so a piece with rotation 0 faces +y.
    /// </summary>
    public static class FurnitureLibrary
    {
        /// <summary>
        /// Dining table types from the smallest footprint to the largest; the dining placer steps
        /// down this list until a table fits.
        /// </summary>
        public static readonly FurnitureType[] diningSizesSorted =
        {
            FurnitureType.DiningTwo,
            FurnitureType.DiningThree,
            FurnitureType.DiningRound,
            FurnitureType.DiningFour,
            FurnitureType.DiningSix,
            FurnitureType.DiningSixB,
            FurnitureType.DiningEight,
        };

        /// <summary>
        /// Width and depth of every type placed at a point. Doors take their width from
        /// Furniture.doorWidths and line furniture its depth from Furniture.lineBasedFurnitureDepth.
        /// Dining tables and seating groups include the room around them (chairs, coffee table,
        /// TV); Bed includes a 400 wide night stand on each side.
        /// </summary>
        private static readonly Dictionary<FurnitureType, (int Width, int Depth)> sizes = new Dictionary<FurnitureType, (int Width, int Depth)>
        {
            { FurnitureType.Chair, (500, 500) },
            { FurnitureType.SofaSmall, (1800, 900) },
            { FurnitureType.SofaLarge, (2400, 900) },
            { FurnitureType.SofaCorner, (2400, 1600) },
            { FurnitureType.SofaBed, (2000, 1000) },
            { FurnitureType.CoffeeSmall, (600, 600) },
            { FurnitureType.CoffeeLarge, (1200, 600) },
            { FurnitureType.SquareCoffeeTable, (800, 800) },
            { FurnitureType.TV, (1400, 450) },
            { FurnitureType.Study, (1200, 700) },
            { FurnitureType.Piano, (1500, 600) },
            { FurnitureType.DiningTwo, (800, 1400) },
            { FurnitureType.DiningThree, (1000, 1500) },
            { FurnitureType.DiningRound, (1600, 1600) },
            { FurnitureType.DiningFour, (1400, 1800) },
            { FurnitureType.DiningSix, (1800, 2200) },
            { FurnitureType.DiningSixB, (2000, 2200) },
            { FurnitureType.DiningEight, (2400, 2200) },
            { FurnitureType.SeatingXS, (2000, 2400) },
            { FurnitureType.SeatingXSWide, (2400, 2400) },
            { FurnitureType.SeatingS, (2400, 2800) },
            { FurnitureType.SeatingSWide, (3000, 2800) },
            { FurnitureType.SeatingM, (2800, 3200) },
            { FurnitureType.SeatingMDeep, (2800, 3600) },
            { FurnitureType.SeatingMDeepest, (2800, 4000) },
            { FurnitureType.SeatingL, (3200, 3600) },
            { FurnitureType.SeatingLWithoutTV, (3200, 2800) },
            { FurnitureType.SeatingXL, (3600, 4000) },
            { FurnitureType.Bed, (2400, 2100) },
            { FurnitureType.BedWithoutSides, (1600, 2100) },
            { FurnitureType.BedSingle, (900, 2100) },
            { FurnitureType.KitchenSink, (800, 600) },
            { FurnitureType.KitchenStove, (600, 600) },
            { FurnitureType.KitchenFridge, (600, 650) },
            { FurnitureType.Shower, (900, 900) },
            { FurnitureType.Bath, (1700, 750) },
            { FurnitureType.Sink, (600, 500) },
            { FurnitureType.DoubleSink, (1200, 500) },
            { FurnitureType.Toilet, (400, 700) },
            { FurnitureType.SinkToilet, (900, 700) },
            { FurnitureType.Laundry, (600, 600) },
            { FurnitureType.Kitchen, (600, 600) },
            { FurnitureType.KitchenThicc, (600, 900) },
            { FurnitureType.Closet, (600, 600) },
            { FurnitureType.External, (1000, 1000) },
        };

        public static double GetFurnitureWidth(FurnitureType furnitureType)
        {
            if (Furniture.doorWidths.TryGetValue(furnitureType, out int doorWidth))
                return doorWidth;
            return sizes[furnitureType].Width;
        }

        public static double GetFurnitureDepth(FurnitureType furnitureType)
        {
            // A door's depth is the reach of its swing.
            if (Furniture.doorWidths.ContainsKey(furnitureType))
                return Furniture.doorDepth;
            if (Furniture.lineBasedFurnitureDepth.TryGetValue(furnitureType, out int lineDepth))
                return lineDepth;
            return sizes[furnitureType].Depth;
        }

        /// <summary>
        /// A new, unplaced piece with its base point at the origin: the outline of its width by
        /// depth rectangle.
        /// </summary>
        public static FurnitureObject GetFurniture(FurnitureType furnitureType)
        {
            long halfWidth = (long)(GetFurnitureWidth(furnitureType) / 2);
            long depth = (long)GetFurnitureDepth(furnitureType);
            PFPolyline outline = new PFPolyline(new List<IntPoint>
            {
                new IntPoint(-halfWidth, 0),
                new IntPoint(halfWidth, 0),
                new IntPoint(halfWidth, depth),
                new IntPoint(-halfWidth, depth),
                new IntPoint(-halfWidth, 0),
            });
            return new FurnitureObject(furnitureType, new List<PFPolyline> { outline }, new PFPoint());
        }

        /// <summary>
        /// With an identifier the piece is built from the matching external block definition; when
        /// there is none, or no identifier, from the type's rectangle.
        /// </summary>
        public static FurnitureObject GetFurniture(FurnitureType furnitureType, BlockIdentifier identifier)
        {
            if (identifier != null)
                return Drawing.ExternalFurnitureLibrary.CreateFurniture(identifier) ?? GetFurniture(furnitureType);
            return GetFurniture(furnitureType);
        }
    }
}
