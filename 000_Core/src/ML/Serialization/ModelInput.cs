namespace ML.Serialization
{
    /// <summary>
    /// One named input of a model file. Size is the element count the caller passes; when
    /// Channels is above 0 the input is an image whose last dimension has that many channels and
    /// it is reduced to its channel means (global average pooling), giving Channels values.
    /// </summary>
    public class ModelInput
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public int Channels { get; set; }

        /// <summary>
        /// The number of values this input contributes to the first layer.
        /// </summary>
        public int FeatureCount => Channels > 0 ? Channels : Size;
    }
}
