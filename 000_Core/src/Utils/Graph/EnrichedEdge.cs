namespace Utils.Graph
{
    /// <summary>
    /// A directed edge that carries a value.
    /// </summary>
    public class EnrichedEdge<T> : Edge
    {
        public T Data { get; set; }

        public EnrichedEdge(int from, int to, T data) : base(from, to)
        {
            Data = data;
        }
    }
}
