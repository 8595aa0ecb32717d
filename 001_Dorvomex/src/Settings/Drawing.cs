/*
 * Shared drawing sizes: constant glass and default wall widths, plus mutable static facade,
 * window, kitchen and closet measures.
 */
using static Utils.Common;

namespace Dorvomex.Settings
{
    /// <summary>
    /// Global object with values for drawing measurements.
    /// </summary>
    public static class Drawing
    {
        public const int glassWidth = 60;

        public const int defaultWallWidthInterior = 100;
        public const int defaultWallWidthExterior = 200;
        
      
        public static int facadeExtension = 300;

        public static int minWindowWidth = 300;
        /// <summary>
        /// Computed once at type initialization as 300 × 2 + 300 = 900, so changing facadeExtension
        /// or minWindowWidth later does not update it.
        /// </summary>
        public static int minFacadeLengthForWindow = Drawing.facadeExtension * 2 + Drawing.minWindowWidth;

        public static int kitchenHeight = 920;
        public static int closetHeight = 1800;
    }
}
