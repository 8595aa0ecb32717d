/*
 * Tags a point with yes/no properties: facade, back wall, boundary, door, convex corner and
 * kitchen. The constructor sets every flag except Candidate, which stays false until assigned.
 */
using ClipperLib;
using Utils;

namespace Dorvomex.Furnishing.FurniturePlacing.FurnitureLivingPlacing
{
    public class EnrichedPoint
    {
        public IntPoint Point { get; set; }
        public bool Facade { get; set; }
        public bool BackWall { get; set; }
        public bool Boundary { get; set; }
        public bool Door { get; set; }
        public bool ConvexCorner { get; set; }
        public bool Kitchen { get; set; }
        public bool Candidate { get; set; }
        public EnrichedPoint(IntPoint point, bool facade, bool backWall, bool boundary, bool door, bool convexCorner, bool kitchen)
        {
            Point = point;
            Facade = facade;
            BackWall = backWall;
            Boundary = boundary;
            Door = door;
            ConvexCorner = convexCorner;
            Kitchen = kitchen;
        }
    }
}
