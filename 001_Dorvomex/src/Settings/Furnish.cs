/*
 * Fixed measures and rules for placing doors, closets, kitchens and seating, plus static tables
 * keyed by room function name: which functions a door may connect to, which have furnishing, and
 * which count as public. The tables are mutable static collections shared by all callers, and
 * their string keys compare case-sensitively. widthDoorCutterKitchen is computed once from
 * Furniture.doorWidths when the class is first used.
 */
using System.Collections.Generic;
using System.Drawing;
using Dorvomex.Furnishing;
using Point = Geometry.Point;
using Vector = Geometry.Vector;

namespace Dorvomex.Settings
{
    /// <summary>
    /// Values that determine position and orientiation of furniture and doors (amongst others).
    /// </summary>
    public static class Furnish
    {
        #region Fields - Measures

        public const long minLengthToConsiderConnectivity = 900; //short distance of 800 (max depth e.g. doors) + 100 millimetre(s)
        public const double minOffsetDoorOption = 200;
        public const double maxLengthToPutDoorInMidOption = 500;

        /// <summary>
        /// Ammount of millimeters as offset when determining the way a door can open. Lower value indicates more strict rules.
        /// </summary>
        public const double maxDistToDecideHingeRotationOn = 200 + 500 + 1;

        #endregion

        #region Fields - Rules

        public const int minWidthToiletWall = 800; //closet width plus two half walls

        public const int minAreaRoomLargeCloset = 15000000;
        /// <summary>
        /// The door width from Furniture.doorWidths plus 1410, so a door width of 900 would give
        /// 2310. The 1200 and 10 match the depth and offset in depthDoorCutterKitchen, and the
        /// value is not recomputed if the door width entry changes.
        /// </summary>
        public static int widthDoorCutterKitchen = Furniture.doorWidths[FurnitureType.Door] + 1200 + 200 + 10;

        public const int maxHallwayWidthLarge = 2410;
        public const int maxHallwayWidthSmall = 2000;

        public const int minClosetLengthSmallRoom = 900;
        public const int minClosetLengthLargeRoom = 1200;

        internal const int windowCutoffMinMaxDistance = 130;
        internal const int boundaryMinMaxDistance = 140;
        internal const int collisionObjectMinMaxDistance = 250;

        public const int minWalkingWidthKitchen = 700;
        public const int paddingSeatingCutterAtTV = 1000;
        public const int minKitchenOptionLength = 1400;

        public const int offsetDoorCutterKitchen = 10;
        /// <summary>
        /// Equals 1210.
        /// </summary>
        public const int depthDoorCutterKitchen = 1200 + offsetDoorCutterKitchen;
        public const int doorOnLineCutterKitchenAdditionOneSide = 300;

        public const int depthSeatingXS = 1500;
        public const int depthSeatingXSWide = 2100;
        public const int depthSeatingS = 1700;
        public const int depthSeatingSWide = 2500;
        public const int depthSeatingM = 2400;
        public const int depthSeatingMDeep = 2100;
        public const int depthSeatingL = 2400;

        /// <summary>
        /// Desired maximum length for a closet.
        /// </summary>
        public const int maxClosetLength = 4400;

        #endregion

        #region Fields - Positions

        /// <summary>
        /// Maps each room function to the functions its door may open onto. The relation is not
        /// symmetric: Bath lists Bed but Bed does not list Bath, and Bed lists Living while Living
        /// lists only Circulation. Shaft and Solid get empty sets, so they allow no connection, and
        /// Circulation appears in every other set. Indexing a function that is not a key throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, HashSet<string>> allowedDoorConnections =
            new Dictionary<string, HashSet<string>>()
            {
                {"Circulation", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Living", new HashSet<string>(new string[] {"Circulation"}) },
                {"Bed", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Bath", new HashSet<string>(new string[] {"Circulation", "Living", "Bed"}) },
                {"WC", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Storage", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Kitchen", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"WalkInCloset", new HashSet<string>(new string[] {"Circulation", "Bed"}) },
                {"FuseBox", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Shaft", new HashSet<string>()},
                {"VerticalCirculation", new HashSet<string>(new string[] {"Circulation", "Living"}) },
                {"Solid", new HashSet<string>()}
            };

        /// <summary>
        /// Holds the same six functions as baseFunctions; Kitchen, WalkInCloset and FuseBox are
        /// absent.
        /// </summary>
        public static HashSet<string> implementedFurnishing =
            new HashSet<string>() { "Circulation", "Living", "Bed", "Bath", "WC", "Storage" };

        /// <summary>
        /// Circulation and Living, the two functions that most sets in allowedDoorConnections
        /// contain.
        /// </summary>
        public static HashSet<string> publicRoomFunctions = new HashSet<string>()
            { "Circulation", "Living" };
        public static HashSet<string> baseFunctions = new HashSet<string>()
            { "Circulation", "Living", "Bed", "Bath", "WC", "Storage" };

        #endregion
    }
}
