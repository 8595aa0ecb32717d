using System.Collections.Generic;
using System.Linq;
using Geometry;

namespace Dorvomex.DrawingPlan
{
    public partial class Drawing
    {
        /// <summary>
        /// Squares of the given half width centred on both ends of every line, filling the corners
        /// where thickened wall segments meet.
        /// </summary>
        private static IEnumerable<PFPolygon> CreateWallSquares(List<PFLine> lines, int halfWallWidth)
        {
            return Geo.CreateSquares(lines.SelectMany(x => x.Points), halfWallWidth);
        }
    }
}
