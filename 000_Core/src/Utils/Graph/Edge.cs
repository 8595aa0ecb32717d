using System.Collections.Generic;

namespace Utils.Graph
{
    /// <summary>
    /// A directed edge between two node indexes.
    /// </summary>
    public class Edge
    {
        public int From { get; set; }
        public int To { get; set; }

        public Edge(int from, int to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// The indexes of both ends, From first.
        /// </summary>
        public IEnumerable<int> NodeIndices()
        {
            return new[] { From, To };
        }
    }
}
