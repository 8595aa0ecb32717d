/*
 * Pairs a room boundary polygon with a function name string.
 */
using Geometry;

namespace Dorvomex.PlanLibrary
{
    public class RoomBase
    {
        private PFPolygon _boundary;

        public PFPolygon Boundary
        {
            get { return _boundary; }
            set { _boundary = value; }
        }

        private string _roomFunction;

        public string RoomFunction
        {
            get { return _roomFunction; }
            set { _roomFunction = value; }
        }

        public RoomBase(PFPolygon polygon, string roomFunction)
        {
            Boundary = polygon;
            RoomFunction = roomFunction;
        }

        /// <summary>
        /// Leaves both Boundary and RoomFunction null for derived classes to fill.
        /// </summary>
        protected RoomBase()
        {
        }
    }
}
