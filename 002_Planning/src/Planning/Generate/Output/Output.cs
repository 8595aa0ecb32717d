/*
 * Holds the result of a layout run. It carries a success flag, feedback and error-code texts, room
 * polygons grouped by room name, the entrance point, usage counters, and period, reset-date and
 * tier strings. The constructor sets only the rooms and the entrance, so every other member keeps
 * its default of false, null or 0 until it is set through its property. GetFlatRooms turns the
 * grouped rooms into two parallel lists.
 */
namespace Planning.Generate.Output
{
    using System;
    using System.Collections.Generic;
    using global::Geometry;

    /// <summary>
    /// The output of a layout solution
    /// </summary>
    public class Output
    {
        private bool succeeded;
        private string feedbackText;
        private string errorCodeText;
        private Dictionary<string, PFPolygon[]> rooms;
        private PFPoint entrance;
        private int usageCount;
        private int usageLimit;
        private int remainingCount;
        private string periodName;
        private string resetDateText;
        private string tierName;

        public bool Succeeded { get => succeeded; set => succeeded = value; }
        public string feedback { get => feedbackText; set => feedbackText = value; }
        public string errorCode { get => errorCodeText; set => errorCodeText = value; }
        public Dictionary<string, PFPolygon[]> Rooms { get => rooms; set => rooms = value; }
        public PFPoint Entrance { get => entrance; set => entrance = value; }
        public int usage { get => usageCount; set => usageCount = value; }
        public int limit { get => usageLimit; set => usageLimit = value; }
        public int remaining { get => remainingCount; set => remainingCount = value; }
        public string period { get => periodName; set => periodName = value; }
        public string resetDate { get => resetDateText; set => resetDateText = value; }
        public string tier { get => tierName; set => tierName = value; }

        public Output(Dictionary<string, PFPolygon[]> rooms, PFPoint entrance)
        {
            Rooms = rooms;
            Entrance = entrance;
        }

        /// <summary>
        /// Repeats each room name once per polygon, so index i of both lists refers to the same
        /// room. For example, Bed with two polygons and Bath with one gives the names Bed, Bed,
        /// Bath. The order follows dictionary enumeration, and Rooms.Count is only a starting
        /// capacity, since the lists grow as polygons are added.
        /// </summary>
        public Tuple<List<string>, List<PFPolygon>> GetFlatRooms()
        {
            List<string> names = new(Rooms.Count);
            List<PFPolygon> polygons = new(Rooms.Count);
            foreach (var kvp in Rooms)
            {
                for (int i = 0; i < kvp.Value.Length; ++i)
                {
                    names.Add(kvp.Key);
                    polygons.Add(kvp.Value[i]);
                }
            }
            return Tuple.Create(names, polygons);
        }
    }
}
