using System.Collections.Generic;
using System.Linq;

namespace Utils.Graph
{
    /// <summary>
    /// A directed acyclic graph; edges refer to nodes by their index in Nodes.
    /// </summary>
    public class DAG<TNode, TEdge> where TEdge : Edge
    {
        public List<TNode> Nodes { get; }
        public List<TEdge> Edges { get; }

        public DAG(List<TNode> nodes, List<TEdge> edges)
        {
            Nodes = nodes;
            Edges = edges;
        }

        /// <summary>
        /// The indexes of the nodes that no edge points to, ascending.
        /// </summary>
        public IEnumerable<int> NodesWithoutIncomingEdges()
        {
            HashSet<int> targets = new HashSet<int>(Edges.Select(e => e.To));
            return Enumerable.Range(0, Nodes.Count).Where(i => !targets.Contains(i));
        }

        public IEnumerable<TEdge> GetOutgoingEdges(int nodeIndex)
        {
            return Edges.Where(e => e.From == nodeIndex);
        }
    }
}
