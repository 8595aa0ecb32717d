using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.Library;

namespace Dorvomex.Entities
{
    public partial class Plan
    {
        /// <summary>
        /// Set once doors and furniture have been placed, so completing a plan twice does not redo
        /// them.
        /// </summary>
        private bool complete;

        public bool IsComplete()
        {
            return complete;
        }

        public void SetComplete(bool isComplete)
        {
            complete = isComplete;
        }

        /// <summary>
        /// Gives every room door (not the main entrance) the type of the library door standing at
        /// the same point, within 1 unit as when the doors were matched. Doors without a library
        /// door there keep their type.
        /// </summary>
        public void ChangeDoorTypes(LibraryFloorplan libraryFloorplan)
        {
            for (int i = 0; i < Rooms.Length; i++)
            {
                DoorPoint door = Rooms[i].Entrance;
                if (i == EntranceRoomIndex || door == null) continue;

                foreach (FurniturePoint libraryDoor in libraryFloorplan.Doors)
                {
                    if (Geo.Distance(libraryDoor.Point.ToIntPoint(), door.Point.ToIntPoint()) <= 1)
                        door.DoorType = libraryDoor.FurnitureType;
                }
            }
        }

        /// <summary>
        /// Points seating must keep clear of: every door and access point on the room's boundary.
        /// </summary>
        public IEnumerable<IntPoint> GenerateSeatingPotentialPoints(int roomIndex)
        {
            return FindAllEntrancePointsOnRoom(roomIndex).Select(point => point.ToIntPoint());
        }
    }
}
