namespace Utils
{
    /// <summary>
    /// A closed interval [Va, Vb] of whole millimetres.
    /// </summary>
    public partial class Domain
    {
        public long Va { get; set; }
        public long Vb { get; set; }

        public Domain()
        {
        }

        public Domain(long va, long vb)
        {
            Va = va;
            Vb = vb;
        }
    }
}
