/*
 * Checks small general helpers: one-dimensional domains, snapping to multiples, 16-bit flag arrays
 * with wrap-around neighbours, a circular buffer, a dictionary that creates missing entries,
 * binning and one-hot encoding, tolerant JSON reading, a directed graph, and the refusing
 * decryption entry point. Each test is independent and uses literal inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Utils.Graph;

namespace Tests.Core
{
    public class UtilsTests
    {
        [Fact]
        public void DomainIntersectionSubtractionAndRange()
        {
            Domain side = new Domain(0, 4000);
            List<Domain> open = new List<Domain> { new Domain(500, 1500), new Domain(1000, 2000), new Domain(3500, 5000) };

            // The overlapping 500..1500 and 1000..2000 merge into 500..2000, and 3500..5000 is
            // clipped to 3500..4000. Their ranges sum to 1500 + 500 = 2000.
            List<Domain> covered = side.Intersection(open);
            Assert.Equal(new[] { (500L, 2000L), (3500L, 4000L) }, covered.Select(d => (d.Va, d.Vb)));
            Assert.Equal(2000, covered.Sum(d => d.Range()));
            // The gaps left are 0..500 and 2000..3500, and nothing remains after 4000.
            Assert.Equal(new[] { (0L, 500L), (2000L, 3500L) }, side.Subtract(open).Select(d => (d.Va, d.Vb)));
        }

        [Fact]
        public void NearestValueSnapsToTheNearestMultiple()
        {
            // Rounds to the nearest multiple with halves going up: 1500000 becomes 2000000 and 499
            // becomes 0.
            Assert.Equal(1000000u, 1499999L.NearestValue(1000000));
            Assert.Equal(2000000u, 1500000L.NearestValue(1000000));
            Assert.Equal(0u, 499L.NearestValue(1000));
        }

        [Fact]
        public void FacadeFlagsRoundTripAndWrapRound()
        {
            bool[] flags = ((ushort)0b1000_0000_0000_0001).ToBoolArray();
            Assert.Equal(16, flags.Length);
            // Bits 0 and 15 are set. Prev(0) wraps to index 15 and Next(15) wraps to 0, while
            // Next(0) reads index 1.
            Assert.True(flags.Prev(0));
            Assert.True(flags.Next(15));
            Assert.False(flags.Next(0));
            Assert.Equal((ushort)0b1000_0000_0000_0001, flags.ToUShort());
        }

        [Fact]
        public void CircularArrayWindowWrapsWithExclusiveEnd()
        {
            CircularArray<int> ring = new CircularArray<int>(10);
            for (int i = 0; i < 10; i++)
            {
                ring.Add(i);
            }

            // Indexes wrap modulo 10 and the end is exclusive: -2..2 gives slots 8, 9, 0, 1, and
            // 7..15 stops before slot 5.
            Assert.Equal(new[] { 8, 9, 0, 1 }, ring.GetSubArray(-2, 2));
            Assert.Equal(new[] { 7, 8, 9, 0, 1, 2, 3, 4 }, ring.GetSubArray(7, 15));
        }

        [Fact]
        public void DefaultDictionaryCreatesAndKeepsMissingValues()
        {
            DefaultDictionary<ushort, HashSet<ushort>> index = new DefaultDictionary<ushort, HashSet<ushort>>();
            ushort seven = 7, eight = 8;
            // Reading key 3 creates its set on first use. The repeated 7 is stored once, and only
            // one key exists afterwards.
            index[3].SafeAdd(seven);
            index[3].SafeAdd(seven);
            index[3].SafeAdd(eight);

            Assert.Equal(new ushort[] { 7, 8 }, index[3].OrderBy(v => v));
            Assert.Single(index);
        }

        [Fact]
        public void BinCountsPerBinAndOneHotMarksTheCategory()
        {
            // 10 and 12 share the first bin, 55 falls in the middle bin, and the top values 99 and
            // 100 share the last bin.
            Assert.Equal(new[] { 2, 0, 1, 0, 2 }, Common.Bin(new List<double> { 10, 12, 55, 100, 99 }, 5));
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, Common.OneHot(1, 3));
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, "Bath".OneHot(new[] { "Living", "Bed", "Bath" }));
            // The value 4 is matched against the listed categories, so position 0 is set.
            Assert.Equal(new[] { 1.0, 0.0 }, Common.OneHot(4, new[] { 4, 6 }));
        }

        [Fact]
        public void SafeDeserializeReportsBrokenJson()
        {
            // The truncated text yields false and null instead of throwing.
            Domain broken = IO.SafeDeserialize<Domain>("{\"Va\": 1, \"Vb\":", true, out bool brokenOk);
            Domain good = IO.SafeDeserialize<Domain>("{\"Va\": 1, \"Vb\": 5}", true, out bool goodOk);

            Assert.False(brokenOk);
            Assert.Null(broken);
            Assert.True(goodOk);
            Assert.Equal(5, good.Vb);
        }

        [Fact]
        public void DagFindsNodesWithoutIncomingEdges()
        {
            List<EnrichedEdge<string>> edges = new List<EnrichedEdge<string>>
            {
                new EnrichedEdge<string>(0, 2, "a"),
                new EnrichedEdge<string>(0, 3, "b"),
                new EnrichedEdge<string>(1, 4, "c"),
            };
            DAG<int, EnrichedEdge<string>> dag = new DAG<int, EnrichedEdge<string>>(Enumerable.Range(0, 5).ToList(), edges);

            // The edges 0 to 2, 0 to 3 and 1 to 4 leave only 0 and 1 without incoming edges.
            Assert.Equal(new[] { 0, 1 }, dag.NodesWithoutIncomingEdges());
            Assert.Equal(new[] { "a", "b" }, dag.GetOutgoingEdges(0).Select(e => e.Data));
        }

        [Fact]
        public void DecryptRefuses()
        {
            NotSupportedException e = Assert.Throws<NotSupportedException>(() => Encryption.Decrypt("abc"));
            Assert.Contains("encrypted", e.Message);
        }
    }
}
