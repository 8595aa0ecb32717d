using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    /// <summary>
    /// Operations on sets of domains read as unions of intervals.
    /// </summary>
    public static class MultiDomain
    {
        /// <summary>
        /// Merges overlapping or touching domains; the result is sorted by Va.
        /// </summary>
        public static IEnumerable<Domain> UnionDomains(List<Domain> domains)
        {
            List<Domain> result = new List<Domain>();
            foreach (Domain domain in domains.OrderBy(d => d.Va))
            {
                Domain last = result.Count > 0 ? result[result.Count - 1] : null;
                if (last != null && domain.Va <= last.Vb)
                {
                    last.Vb = Math.Max(last.Vb, domain.Vb);
                }
                else
                {
                    result.Add(new Domain(domain.Va, domain.Vb));
                }
            }

            return result;
        }

        /// <summary>
        /// The parts covered by both sets, sorted by Va; parts of zero length are left out.
        /// </summary>
        public static IEnumerable<Domain> IntersectDomains(List<Domain> a, List<Domain> b)
        {
            List<Domain> unionB = UnionDomains(b).ToList();
            List<Domain> result = new List<Domain>();
            foreach (Domain x in UnionDomains(a))
            {
                foreach (Domain y in unionB)
                {
                    long start = Math.Max(x.Va, y.Va);
                    long end = Math.Min(x.Vb, y.Vb);
                    if (start < end)
                    {
                        result.Add(new Domain(start, end));
                    }
                }
            }

            return result;
        }
    }
}
