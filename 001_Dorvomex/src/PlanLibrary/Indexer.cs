/*
 * Inverted indexes that map a snapped plan property to the set of plan positions having that
 * value; facade patterns map instead to orientation ids.
 */
using System.Collections.Generic;
using Utils;

namespace Dorvomex.PlanLibrary
{
    /// <summary>
    /// Data structure
    /// </summary>
    public class Indexer
    {
        public DefaultDictionary<uint, HashSet<ushort>> Areas { get; set; }
        public DefaultDictionary<uint, HashSet<ushort>> XDims { get; set; }
        public DefaultDictionary<uint, HashSet<ushort>> YDims { get; set; }
        public DefaultDictionary<byte, HashSet<ushort>> Beds { get; set; }
        public DefaultDictionary<byte, HashSet<ushort>> Baths { get; set; }
        public DefaultDictionary<byte, HashSet<ushort>> Countries { get; set; }
        /// <summary>
        /// Keys are 16-bit facade patterns and values are orientation ids of the form planId * 8 +
        /// variant, as built in Planlibrary.CreateIndexer.
        /// </summary>
        public DefaultDictionary<ushort, HashSet<ushort>>FacadeOrientationTypes { get; set; }

        /// <summary>
        /// Snapping steps passed to Common.NearestValue by IndexerInfo for areas and bounding-box
        /// dimensions, so that nearby values share one key.
        /// </summary>
        public const int snappingDistanceArea = 1000000;
        public const int snappingDistanceDim = 1000;

        public Indexer()
        {
            Areas = new DefaultDictionary<uint, HashSet<ushort>>();
            XDims = new DefaultDictionary<uint, HashSet<ushort>>();
            YDims = new DefaultDictionary<uint, HashSet<ushort>>();
            Beds = new DefaultDictionary<byte, HashSet<ushort>>();
            Baths = new DefaultDictionary<byte, HashSet<ushort>>();
            Countries =new DefaultDictionary<byte, HashSet<ushort>>();
            FacadeOrientationTypes=new DefaultDictionary<ushort, HashSet<ushort>>();
        }
    }
}
