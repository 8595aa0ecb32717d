using System.Collections.Generic;
using ClipperLib;
using Geometry;

namespace Research.Utils.CornerSnapping
{
    /// <summary>
    /// Snaps the end points of polylines cut from a boundary (such as a room's facade and back
    /// wall) onto the boundary's corners when they lie within a few units of one, so rounding in
    /// the cut leaves no slivers at the corners. The polylines are changed in place.
    /// </summary>
    public class CornerSnapper
    {
        /// <summary>
        /// Ends further than this from every corner are left where they are.
        /// </summary>
        private const double snapDistance = 10;

        public CornerSnapper(PFPolygon boundary, List<PFPolyline> polylines, List<PFPolyline> otherPolylines)
        {
            Snap(boundary, polylines);
            Snap(boundary, otherPolylines);
        }

        private static void Snap(PFPolygon boundary, List<PFPolyline> polylines)
        {
            foreach (PFPolyline polyline in polylines)
            {
                if (polyline.Points.Length == 0) continue;
                polyline.Points[0] = ClosestCorner(boundary, polyline.Points[0]);
                polyline.Points[polyline.Points.Length - 1] = ClosestCorner(boundary, polyline.Points[polyline.Points.Length - 1]);
            }
        }

        private static IntPoint ClosestCorner(PFPolygon boundary, IntPoint point)
        {
            IntPoint closest = point;
            double closestDistance = snapDistance;
            foreach (IntPoint corner in boundary.Points)
            {
                double distance = Geo.Distance(corner, point);
                if (distance <= closestDistance)
                {
                    closest = corner;
                    closestDistance = distance;
                }
            }
            return closest;
        }
    }
}
