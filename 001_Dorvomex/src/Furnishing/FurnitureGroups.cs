/*
 * Sorts furniture types into overlapping named sets and turns a type into a ten-entry binary
 * vector, one entry per set in a fixed order. A type can belong to several sets, so its vector may
 * have more than one 1, and a type in none gives all zeros. The sets are public mutable static
 * fields, so adding or removing members changes every vector produced afterwards;
 * bathroomComponentOrder and cornerFurnitureTypes are not part of the vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvomex.Furnishing
{
    //Assign furniture types to a certain categozry
    public static class FurnitureGroups {
        
        /// <summary>
        /// Converts FurnitureType into a feature vector
        /// </summary>
        public static int[] ToFeatureVector(this FurnitureType furnitureType) {
            // Entry order is seating, sitting, dining tables, beds, coffee tables, kitchen
            // components, seating clusters, sinks, bathroom components, body washing; reordering
            // breaks anything that reads by position. SofaBed gives [1,1,0,1,0,0,0,0,0,0] and
            // KitchenSink gives [0,0,0,0,0,1,0,1,0,0].
            return new int[] {
                seating.Contains(furnitureType) ? 1 : 0,
                sitting.Contains(furnitureType) ? 1 : 0,
                diningTables.Contains(furnitureType) ? 1 : 0,
                beds.Contains(furnitureType) ? 1 : 0,
                coffeeTables.Contains(furnitureType) ? 1 : 0,
                kitchenComponents.Contains(furnitureType) ? 1 : 0,
                seatingClusters.Contains(furnitureType) ? 1 : 0,
                sinks.Contains(furnitureType) ? 1 : 0,
                bathroomComponents.Contains(furnitureType) ? 1 : 0,
                bodyWashing.Contains(furnitureType) ? 1 : 0
            };
        }

        //Related groups
        public static HashSet<FurnitureType> seating = new HashSet<FurnitureType>() {
            FurnitureType.Chair,
            FurnitureType.SofaSmall, FurnitureType.SofaLarge, FurnitureType.SofaCorner, FurnitureType.SofaBed,
            FurnitureType.CoffeeSmall, FurnitureType.CoffeeLarge, FurnitureType.SquareCoffeeTable, FurnitureType.TV
        };
        
        /// <summary>
        /// Same as seating without the coffee tables and the TV, so these two entries differ only
        /// for those types.
        /// </summary>
        public static HashSet<FurnitureType> sitting = new HashSet<FurnitureType>() { 
            FurnitureType.Chair, 
            FurnitureType.SofaSmall, FurnitureType.SofaLarge, FurnitureType.SofaCorner, FurnitureType.SofaBed
        };
        
        public static HashSet<FurnitureType> diningTables = new HashSet<FurnitureType>() {
            FurnitureType.DiningTwo, FurnitureType.DiningFour,FurnitureType.DiningSix,
            FurnitureType.DiningThree, FurnitureType.DiningRound, FurnitureType.DiningEight
        };
        
        /// <summary>
        /// SofaBed is also in seating and sitting.
        /// </summary>
        public static HashSet<FurnitureType> beds = new HashSet<FurnitureType>() {
            FurnitureType.Bed, FurnitureType.BedSingle,
            FurnitureType.BedWithoutSides, FurnitureType.SofaBed
        };
        
        public static HashSet<FurnitureType> coffeeTables = new HashSet<FurnitureType>() {
            FurnitureType.CoffeeSmall, FurnitureType.CoffeeLarge, 
            FurnitureType.SquareCoffeeTable
        };
        
        public static HashSet<FurnitureType> kitchenComponents = new HashSet<FurnitureType>() { 
            FurnitureType.KitchenFridge, FurnitureType.KitchenSink, 
            FurnitureType.KitchenStove
        };
        
        /// <summary>
        /// None of these cluster types appears in any other set, so each sets only the
        /// seating-cluster entry.
        /// </summary>
        public static HashSet<FurnitureType> seatingClusters = new HashSet<FurnitureType>() { 
            FurnitureType.SeatingXS, FurnitureType.SeatingXSWide, 
            FurnitureType.SeatingS, FurnitureType.SeatingSWide, 
            FurnitureType.SeatingM, FurnitureType.SeatingMDeep, 
            FurnitureType.SeatingMDeepest, FurnitureType.SeatingL, FurnitureType.SeatingLWithoutTV, 
            FurnitureType.SeatingXL 
        }; 
        
        /// <summary>
        /// Unlike bathroomComponents, this also holds KitchenSink and SinkToilet, so those set the
        /// sink entry but not the bathroom entry.
        /// </summary>
        public static HashSet<FurnitureType> sinks = new HashSet<FurnitureType>() {
            FurnitureType.Sink, FurnitureType.KitchenSink, 
            FurnitureType.SinkToilet, FurnitureType.DoubleSink,
        };

        public static HashSet<FurnitureType> bathroomComponents = new HashSet<FurnitureType>() {
            FurnitureType.Sink, FurnitureType.DoubleSink, FurnitureType.Toilet, 
            FurnitureType.Bath, FurnitureType.Shower, 
            FurnitureType.Laundry
        };

        //Provide the features not as binary vector as above, but as ordered list
        //Used to create multi-hot-vectors for wall placement with bath and shower on top
        public static FurnitureType[] bathroomComponentOrder = {
            FurnitureType.Bath, FurnitureType.Shower,
            FurnitureType.DoubleSink, FurnitureType.Sink,FurnitureType.Toilet, 
            FurnitureType.Laundry};

        /// <summary>
        /// Holds the same two types as cornerFurnitureTypes, but only this set feeds the vector.
        /// </summary>
        public static HashSet<FurnitureType> bodyWashing = new HashSet<FurnitureType>() {
            FurnitureType.Shower, FurnitureType.Bath
        };

        //For bathrooms it is useful to stick furniture in a corner because an open area is required for normal walking which does not exist then
        public static HashSet<FurnitureType> cornerFurnitureTypes = new HashSet<FurnitureType>() {
            FurnitureType.Shower, FurnitureType.Bath
        };
    }
}
