namespace Utils.Data
{
    /// <summary>
    /// One block of training data: bytes and the shape they are laid out in (row-major).
    /// </summary>
    public class DataElement
    {
        public byte[] Values { get; }
        public int[] Shape { get; }

        public DataElement(byte value) : this(new[] { value })
        {
        }

        /// <summary>
        /// Without a shape the bytes form one row.
        /// </summary>
        public DataElement(byte[] values, int[] shape = null)
        {
            Values = values;
            Shape = shape ?? new[] { values.Length };
        }
    }
}
