/*
 * Holds fixed settings for furnishing and file locations, shared as static state. Furniture turns
 * numeric furniture codes into FurnitureType values through furnitureByIndex, groups types into
 * sets for membership checks, and gives sizes in code units for doors and for furniture laid along
 * a line. HP keeps library and test file paths next to tuning values; some are const and some are
 * mutable statics that any code can reassign at run time, so a change made by one caller is seen
 * by every other caller. SettingSupportRevit is a plain holder for wall and door names and has no
 * logic of its own.
 */
using System;
using System.Collections.Generic;

namespace Dorvomex.Settings
{
    /// <summary>
    /// Static tables and sizes for furniture types. All members are static, so the tables are built
    /// once per process and shared by all callers.
    /// </summary>
    public static class Furniture
    {
        // In code units
        public const int doorDepth = 850;
        public const int widthCloset = 600;
        public const int widthKitchen = 600;
        /// <summary>
        /// Depth used for KitchenThicc through lineBasedFurnitureDepth, 300 units deeper than the
        /// 600 used for Kitchen and Closet.
        /// </summary>
        public const int widthKitchenThicc = 900;

        /// <summary>
        /// Furniture codes step by ten. Each index is a key in furnitureByIndex.
        /// </summary>
        private const int indexChair = 0;
        private const int indexSofaSmall = 10;
        private const int indexSofaLarge = 20;
        private const int indexCoffeeSmall = 30;
        private const int indexCoffeeLarge = 40;
        private const int indexTV = 50;
        private const int indexDiningTwo = 60;
        private const int indexDiningFour = 70;
        private const int indexDiningSix = 80;
        private const int indexStudy = 90;
        private const int indexBed = 100;
        private const int indexBedSingle = 110;
        private const int indexKitchenSink = 120;
        private const int indexKitchenStove = 130;
        private const int indexKitchenFridge = 140;
        /// <summary>
        /// indexShower and indexBath are the only public codes, so outside code can name these two
        /// directly. The other codes can be reached only through the keys of furnitureByIndex.
        /// </summary>
        public const int indexShower = 150;
        private const int indexSink = 160;
        private const int indexDoubleSink = 170;
        private const int indexToilet = 180;
        public const int indexBath = 190;
        private const int indexDoor = 200;
        private const int indexDoorEntrance = 210;
        private const int indexDiningThree = 220;
        private const int indexSofaCorner = 230;
        private const int indexSofaBed = 240;
        private const int indexSquareCoffeeTable = 250;
        private const int indexDiningRound = 260;
        private const int indexBedWithoutSides = 270;
        private const int indexSinkToilet = 280;
        private const int indexSeatingXS = 290;
        private const int indexSeatingS = 300;
        private const int indexSeatingSWide = 310;
        private const int indexSeatingM = 320;
        private const int indexSeatingMDeep = 330;
        private const int indexSeatingMDeepest = 340;
        private const int indexSeatingL = 350;
        private const int indexSeatingLWithoutTV = 360;
        private const int indexMiniDoor = 370;
        private const int indexSlidingDoor = 380;
        private const int indexDoubleDoor = 390;
        private const int indexSmallDoor = 400;
        private const int indexDiningEight = 410;
        private const int indexLaundry = 420;
        private const int indexPiano = 430;
        private const int indexSeatingXSWide = 440;
        private const int indexSeatingXL = 450;
        private const int indexDiningSixB = 460;

        /// <summary>
        /// These are mutable statics, not const, and they are separate from the doorWidths table.
        /// Reassigning doorWidth does not change the 900 stored for Door there, so the two can
        /// drift apart.
        /// </summary>
        public static int doorWidth = 900;
        public static int entranceDoorWidth = 1000;
        /// <summary>
        /// Depth of each furniture type that is laid along a line. The values are widthCloset,
        /// widthKitchen and widthKitchenThicc, and its keys are the same as
        /// lineBasedFurnitureTypes.
        /// </summary>
        public static Dictionary<Dorvomex.Furnishing.FurnitureType, int> lineBasedFurnitureDepth = new Dictionary<Dorvomex.Furnishing.FurnitureType, int>{
            { Dorvomex.Furnishing.FurnitureType.Closet, widthCloset },
            { Dorvomex.Furnishing.FurnitureType.Kitchen, widthKitchen },
            { Dorvomex.Furnishing.FurnitureType.KitchenThicc, widthKitchenThicc }};

        /// <summary>
        /// Turns a numeric furniture code into its type. Every key is one of the index constants,
        /// so valid codes are multiples of ten from 0 to 460. A code such as 5 or 470 has no entry,
        /// and the indexer throws KeyNotFoundException for it, while TryGetValue returns false. If
        /// a constant were added twice, the initializer would throw when the class first loads.
        /// </summary>
        public static Dictionary<int, Dorvomex.Furnishing.FurnitureType> furnitureByIndex = new Dictionary<int, Dorvomex.Furnishing.FurnitureType>{
            { indexChair, Furnishing.FurnitureType.Chair },
            { indexSofaSmall, Furnishing.FurnitureType.SofaSmall},
            { indexSofaLarge, Furnishing.FurnitureType.SofaLarge},
            { indexCoffeeSmall, Furnishing.FurnitureType.CoffeeSmall},
            { indexCoffeeLarge, Furnishing.FurnitureType.CoffeeLarge},
            { indexTV, Furnishing.FurnitureType.TV},
            { indexDiningTwo, Furnishing.FurnitureType.DiningTwo},
            { indexDiningFour, Furnishing.FurnitureType.DiningFour},
            { indexDiningSix, Furnishing.FurnitureType.DiningSix},
            { indexStudy, Furnishing.FurnitureType.Study},
            { indexBed, Furnishing.FurnitureType.Bed},
            { indexBedSingle, Furnishing.FurnitureType.BedSingle},
            { indexKitchenSink, Furnishing.FurnitureType.KitchenSink},
            { indexKitchenStove, Furnishing.FurnitureType.KitchenStove},
            { indexKitchenFridge, Furnishing.FurnitureType.KitchenFridge},
            { indexShower, Furnishing.FurnitureType.Shower},
            { indexSink, Furnishing.FurnitureType.Sink},
            { indexDoubleSink, Furnishing.FurnitureType.DoubleSink},
            { indexToilet, Furnishing.FurnitureType.Toilet},
            { indexBath, Furnishing.FurnitureType.Bath},
            { indexDoor, Furnishing.FurnitureType.Door},
            { indexDoorEntrance, Furnishing.FurnitureType.DoorEntrance},
            { indexDiningThree, Furnishing.FurnitureType.DiningThree},
            { indexSofaCorner, Furnishing.FurnitureType.SofaCorner},
            { indexSofaBed, Furnishing.FurnitureType.SofaBed},
            { indexSquareCoffeeTable, Furnishing.FurnitureType.SquareCoffeeTable},
            { indexDiningRound, Furnishing.FurnitureType.DiningRound},
            { indexBedWithoutSides, Furnishing.FurnitureType.BedWithoutSides},
            { indexSinkToilet, Furnishing.FurnitureType.SinkToilet},
            { indexSeatingXS, Dorvomex.Furnishing.FurnitureType.SeatingXS },
            { indexSeatingS, Dorvomex.Furnishing.FurnitureType.SeatingS },
            { indexSeatingSWide, Dorvomex.Furnishing.FurnitureType.SeatingSWide },
            { indexSeatingM, Dorvomex.Furnishing.FurnitureType.SeatingM },
            { indexSeatingMDeep, Dorvomex.Furnishing.FurnitureType.SeatingMDeep },
            { indexSeatingMDeepest, Dorvomex.Furnishing.FurnitureType.SeatingMDeepest },
            { indexSeatingL, Dorvomex.Furnishing.FurnitureType.SeatingL },         
            { indexSeatingLWithoutTV, Dorvomex.Furnishing.FurnitureType.SeatingLWithoutTV },
            { indexMiniDoor, Dorvomex.Furnishing.FurnitureType.MiniDoor },
            { indexSlidingDoor, Dorvomex.Furnishing.FurnitureType.SlidingDoor },
            { indexDoubleDoor, Furnishing.FurnitureType.DoubleDoor},
            { indexSmallDoor, Furnishing.FurnitureType.SmallDoor},
            { indexDiningEight, Furnishing.FurnitureType.DiningEight},
            { indexLaundry, Furnishing.FurnitureType.Laundry},
            { indexPiano, Furnishing.FurnitureType.Piano},
            { indexSeatingXSWide, Dorvomex.Furnishing.FurnitureType.SeatingXSWide },
            { indexSeatingXL, Furnishing.FurnitureType.SeatingXL},
            { indexDiningSixB, Furnishing.FurnitureType.DiningSixB},
        };
        /// <summary>
        /// Seating types kept in list order, XS, S, M, L. The Wide, Deep, WithoutTV and XL variants
        /// are not in it, so code that walks this list only ever meets these four.
        /// </summary>
        public static List<Furnishing.FurnitureType> seatingTypesSizes = new List<Furnishing.FurnitureType>
        {
            Furnishing.FurnitureType.SeatingXS,
            Furnishing.FurnitureType.SeatingS,
            Furnishing.FurnitureType.SeatingM,
            Furnishing.FurnitureType.SeatingL
        };
        /// <summary>
        /// Single kitchen units, as opposed to the line-laid Kitchen and KitchenThicc types in
        /// kitchenLines.
        /// </summary>
        public static HashSet<Furnishing.FurnitureType> kitchenFurniture = new HashSet<Furnishing.FurnitureType> { Furnishing.FurnitureType.KitchenFridge, Furnishing.FurnitureType.KitchenStove, Furnishing.FurnitureType.KitchenSink };
        /// <summary>
        /// Every member of this set has an entry in doorWidths, so a width lookup for any door
        /// found here succeeds.
        /// </summary>
        public static HashSet<Furnishing.FurnitureType> doors = new HashSet<Furnishing.FurnitureType> { Furnishing.FurnitureType.Door, Furnishing.FurnitureType.DoorEntrance, Furnishing.FurnitureType.MiniDoor, Furnishing.FurnitureType.SlidingDoor, Furnishing.FurnitureType.DoubleDoor, Furnishing.FurnitureType.SmallDoor };
        public static HashSet<Furnishing.FurnitureType> dinings = new HashSet<Furnishing.FurnitureType> { Furnishing.FurnitureType.DiningTwo, Furnishing.FurnitureType.DiningThree, Furnishing.FurnitureType.DiningFour, Furnishing.FurnitureType.DiningRound, Furnishing.FurnitureType.DiningSix, Furnishing.FurnitureType.DiningSixB };
        public static HashSet<Furnishing.FurnitureType> kitchenLines = new HashSet<Furnishing.FurnitureType> { Furnishing.FurnitureType.Kitchen, Furnishing.FurnitureType.KitchenThicc };
        /// <summary>
        /// Door width in code units per door type. It also covers FuseBoxDoor, which is not in the
        /// doors set. For example, DoubleDoor looks up 1700 and MiniDoor looks up 700.
        /// </summary>
        public static Dictionary<Furnishing.FurnitureType, int> doorWidths = new Dictionary<Furnishing.FurnitureType, int>{
            { Furnishing.FurnitureType.MiniDoor, 700 },
            { Furnishing.FurnitureType.FuseBoxDoor, 700 },
            { Furnishing.FurnitureType.SmallDoor, 700 },
            { Furnishing.FurnitureType.Door, 900 },
            { Furnishing.FurnitureType.SlidingDoor, 900 },
            { Furnishing.FurnitureType.DoorEntrance, 1000 },
            { Furnishing.FurnitureType.DoubleDoor, 1700 },
        };
        /// <summary>
        /// Same keys as lineBasedFurnitureDepth, so any type that passes this membership test can
        /// be looked up there for its depth.
        /// </summary>
        public static HashSet<Dorvomex.Furnishing.FurnitureType> lineBasedFurnitureTypes = new HashSet<Dorvomex.Furnishing.FurnitureType>{
            Dorvomex.Furnishing.FurnitureType.Kitchen,
            Dorvomex.Furnishing.FurnitureType.KitchenThicc,
            Dorvomex.Furnishing.FurnitureType.Closet};
    }

    /// <summary>
    /// Static class with paths to folders, files, etc.
    /// </summary>
    public static class HP
    {
        // port to machine you run stuff on
        public const string repositoryFolder = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/";
        /// <summary>
        /// Each location below repeats this folder in full rather than building on it, so changing
        /// libraryFolder does not move those files.
        /// </summary>
        public const string libraryFolder = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/";
        public const string locationLibrary = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library.json";
        /// <summary>
        /// Same path string as locationLibraryDecrypted, so both names refer to one file: writing
        /// through either one overwrites what the other reads.
        /// </summary>
        public const string locationLibraryEnriched = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/decrypted.json";
        /// <summary>
        /// Matches the file name at the end of locationLibraryEncrypted.
        /// </summary>
        public const string libraryName = "doNotRemove.txt";
        public const string locationLibraryEncrypted = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/doNotRemove.txt";
        public const string locationLibraryDecrypted = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/decrypted.json";
        public const string locationPlansRaw = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_raw.json";
        public const string locationTestFurnished = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_furnished.json";
        public const string locationTestFurnishedOnlyFit = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_test_furnished_only_fit.json";
        public const string locationTestMinimal = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_test_minimal.json";
        public const string locationTestMinimalBetter = "C:/Users/Designer/My Drive/TELDATIX/Algorithm/machine_learning_algorithms/Dorvomex/Rhino/GH_encryption_library/library_test_minimal_better_parsing.json";

        /// <summary>
        /// No initial value, so it stays null until some caller assigns it; path code that reads it
        /// before then gets null.
        /// </summary>
        public static string modelDirectory;

        public const int RevitMinHeightNextLevel = 2100; // The height that is enough for a normal person to stand without hitting

        /// <summary>
        /// Mutable flag defaulting to true, shared by every reader of HP.
        /// </summary>
        public static bool closetContents = true;

        public const int AmountPlansFit = 10; // The amount of plans we select in the FurnishAndFinalize module when only allowing the set of plans that fit in a room (as opposed to all  plans)

        /// <summary>
        /// A long, so arithmetic with it is carried out in 64-bit integers.
        /// </summary>
        public const long snapScalingUnit = 50;

        public const int defaultTextSize = 100;
        
        /// <summary>
        /// Bounds for the scale applied to a plan while it is furnished. For example, a length of
        /// 10000 may become anything from 9800 to 10500.
        /// </summary>
        public const double minimalScalingFit = 0.98; // If a plan is selected to be scaled while being furnished, these are the minimal and maximal scaling values.
        public const double maximalScalingFit = 1.05;

        public static double ScaleFactor1 = 0.204066930620031;// Scaling factor for annealing - penalty between area penalty and all other penalties it should have
        public static double ScaleFactor2 = 0.373456258686938;// Scaling factor for annealing - area penalty
        /// <summary>
        /// Like the first two factors, these are mutable statics, so they can be reassigned at run
        /// time instead of being fixed in the code.
        /// </summary>
        public static double ScaleFactor3 = 0.272251727093128;
        public static double ScaleFactor4 = 0.336419687856184;
        public static double ScaleFactor5 = 0.672442105725613;
        public static double ScaleFactor6 = 0.975457407150165;
        public static double ScaleFactor7 = 0.975031530286666;
    }

    /// <summary>
    /// Name data kept as plain fields and properties, with no checks on what is stored.
    /// </summary>
    public class SettingSupportRevit
    {
        /// <summary>
        /// Starts as an empty list, unlike the list properties below, which stay null until they
        /// are assigned.
        /// </summary>
        public List<Tuple<string, int>> doorNames = new List<Tuple<string, int>>();
        public List<Tuple<string, int>> RevitWallNames = new List<Tuple<string, int>>();
        /// <summary>
        /// The internal setter lets only code in the same assembly assign these names, while any
        /// caller can read them.
        /// </summary>
        public string RevitInteriorWallName { get; internal set; }
        public string RevitInteriorDoorName { get; internal set; }
        public string RevitExteriorDoorName { get; internal set; }
        /// <summary>
        /// WallNames and DoorNames each have a Copy partner of the same type; nothing here keeps a
        /// list and its copy in step.
        /// </summary>
        public List<string> WallNames { get; set; }
        public List<string> WallNamesCopy { get; set; }
        public List<string> DoorNames { get; set; }
        public List<string> DoorNamesCopy { get; set; }
    }
}
