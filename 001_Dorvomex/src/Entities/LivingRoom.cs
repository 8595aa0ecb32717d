/*
 * Represents a room labelled Living whose door and wall tests use the polygons in
 * LivingRepresentation instead of the plain Boundary, and which can be cut into one Living part
 * and several Circulation parts. The constructor does not set LivingRepresentation, so it must be
 * assigned before these members run.
 */
using ClipperLib;
using Geometry;
using System.Collections.Generic;
using System.Linq;
using Dorvomex.FurniturePlacing.FurnitureLivingPlacing;
using Dorvomex.PlanLibrary;

namespace Dorvomex.Entities
{
    public class LivingRoom : Room
    {
        public LivingRoom(Room original) : base(original)
        {
            this.RoomFunction = "Living";
        }

        public LivingRepresentation LivingRepresentation { get; set; }

        public override bool DoesConnectingDoorInfluenceFurniture(IntPoint connectingRoomDoor) 
            => LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls.Touches(connectingRoomDoor);

        internal override IntPoint GetOutwardFacingVector(PFLine line)
        {
            long absoluteLength = GetAbsoluteWallThickness(line.Centroid());
            if (absoluteLength == 0) return new IntPoint();
            return Geo.ScaleVectorToAbsoluteLength(LivingRepresentation.BoundaryWithNonRoomWalls.FindPerpVector(line), absoluteLength);
        }

        public IEnumerable<RoomBase> SplitByVirtualEntrances()
        {

            List<PFLine> livingBoundaries = new List<PFLine>();
            livingBoundaries.AddRange(LivingRepresentation.VirtualEntrances);
            livingBoundaries.AddRange(NonRoomWall);
            // Cuts Boundary along virtual entrances and non-room walls; after sorting by area, the
            // largest piece comes last as Living and every other piece as Circulation. Pieces are
            // produced lazily on enumeration.
            IEnumerable<PFPolygon> polies = Boundary.Split(livingBoundaries);

            // Define the big ass living room as the Polyon with max Area
            List<PFPolygon> thisPolies = polies.OrderBy(i => i.Area()).ToList();

            for (int i = 0; i < thisPolies.Count - 1; i++)
            {
                yield return new RoomBase(thisPolies[i], "Circulation");
            }
            yield return new RoomBase(thisPolies.Last(), "Living");
        }
    }
}
