using ClipperLib;
using Geometry;
using Dorvomex.Walls;

namespace Dorvomex.Entities
{
    public partial class Room
    {
        /// <summary>
        /// A vector perpendicular to the line, on the side of the room's mid point (the centre of
        /// its bounding box). Its length is the line's length; callers scale it.
        /// </summary>
        public IntPoint GetVectorTowardsMidPoint(PFLine line)
        {
            IntPoint start = line.Start();
            IntPoint end = line.End();
            IntPoint perpendicular = new IntPoint(start.Y - end.Y, end.X - start.X);

            IntPoint midPoint = Boundary.MakeBoundingBox().Centroid();
            IntPoint lineCentre = line.Centroid();
            double towardsMid = (double)perpendicular.X * (midPoint.X - lineCentre.X) + (double)perpendicular.Y * (midPoint.Y - lineCentre.Y);

            return towardsMid < 0 ? new IntPoint(-perpendicular.X, -perpendicular.Y) : perpendicular;
        }

        /// <summary>
        /// The walls on both sides of every boundary corner, telling plan walls (facade or back
        /// wall) from the rest.
        /// </summary>
        public AdjacentWalls GetAdjacentWalls()
        {
            List<PFPolyline> planWalls = new List<PFPolyline>();
            planWalls.AddRange(Facade);
            planWalls.AddRange(BackWall);
            return new AdjacentWalls(Boundary, planWalls);
        }
    }
}
