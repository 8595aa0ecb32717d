using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public partial class Domain
    {
        /// <summary>
        /// The length Vb - Va.
        /// </summary>
        public double Range()
        {
            return Vb - Va;
        }

        /// <summary>
        /// The parts of this domain covered by the others, merged and sorted; parts of zero
        /// length are left out.
        /// </summary>
        public List<Domain> Intersection(List<Domain> others)
        {
            return MultiDomain.IntersectDomains(new List<Domain> { this }, others).ToList();
        }

        /// <summary>
        /// The parts of this domain not covered by the others, sorted; parts of zero length are
        /// left out.
        /// </summary>
        public List<Domain> Subtract(List<Domain> others)
        {
            List<Domain> result = new List<Domain>();
            long start = Va;
            foreach (Domain other in MultiDomain.UnionDomains(others))
            {
                if (other.Vb <= start)
                {
                    continue;
                }

                if (other.Va >= Vb)
                {
                    break;
                }

                if (other.Va > start)
                {
                    result.Add(new Domain(start, other.Va));
                }

                start = Math.Max(start, other.Vb);
            }

            if (start < Vb)
            {
                result.Add(new Domain(start, Vb));
            }

            return result;
        }

        /// <summary>
        /// count consecutive parts of (nearly) equal length, from Va to Vb.
        /// </summary>
        public Domain[] Split(int count)
        {
            Domain[] parts = new Domain[count];
            for (int i = 0; i < count; i++)
            {
                parts[i] = new Domain(PointAt(i, count), PointAt(i + 1, count));
            }

            return parts;
        }

        private long PointAt(int index, int count)
        {
            return Va + (long)Math.Round((Vb - Va) * (double)index / count);
        }
    }
}
