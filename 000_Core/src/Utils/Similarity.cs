using System;
using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// Compares sequences item by item with a tolerance-aware equality, also as rings that may be
    /// rotated or read backwards.
    /// </summary>
    public static class Similarity
    {
        /// <summary>
        /// True when both sequences have the same length and equal items at each position.
        /// </summary>
        public static bool Same<T>(IList<T> a, IList<T> b, Func<T, T, double, bool> equal, double tolerance)
        {
            if (a.Count != b.Count)
            {
                return false;
            }

            for (int i = 0; i < a.Count; i++)
            {
                if (!equal(a[i], b[i], tolerance))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds where ring a lies on ring b. Without reflection a[i] matches b[matchIndex + i];
        /// reflected, a[i] matches b[matchIndex - i] (indexes wrap round). Forward matches are
        /// tried first. found is false, with index -1, when no rotation or reflection matches.
        /// </summary>
        public static (bool found, int matchIndex, bool reflected) CircularReflectedMatchIndex(
            double[] a, double[] b, Func<double, double, double, bool> equal, double tolerance)
        {
            if (a.Length != b.Length || a.Length == 0)
            {
                return (false, -1, false);
            }

            foreach (bool reflected in new[] { false, true })
            {
                for (int start = 0; start < b.Length; start++)
                {
                    if (MatchesFrom(a, b, start, reflected ? -1 : 1, equal, tolerance))
                    {
                        return (true, start, reflected);
                    }
                }
            }

            return (false, -1, false);
        }

        /// <summary>
        /// True when ring a equals ring b up to rotation and reflection.
        /// </summary>
        public static bool SameCircularReflected(double[] a, double[] b, Func<double, double, double, bool> equal, double tolerance)
        {
            return CircularReflectedMatchIndex(a, b, equal, tolerance).found;
        }

        private static bool MatchesFrom(double[] a, double[] b, int start, int direction,
            Func<double, double, double, bool> equal, double tolerance)
        {
            int n = b.Length;
            for (int i = 0; i < n; i++)
            {
                int j = ((start + direction * i) % n + n) % n;
                if (!equal(a[i], b[j], tolerance))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
