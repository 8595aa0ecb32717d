using System.Linq;

namespace Utils.Data
{
    /// <summary>
    /// One training sample: its data elements in a fixed order (e.g. input, meta, label).
    /// </summary>
    public class DataPoint
    {
        public DataElement[] Elements { get; }

        public DataPoint(params DataElement[] elements)
        {
            Elements = elements;
        }

        /// <summary>
        /// The bytes of all elements, one element after the other.
        /// </summary>
        public byte[] ToArray()
        {
            return Elements.SelectMany(e => e.Values).ToArray();
        }
    }
}
