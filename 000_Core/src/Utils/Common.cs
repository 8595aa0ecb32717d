using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    /// <summary>
    /// Small helpers on numbers, arrays and collections shared by the libraries.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Tolerance of AlmostEqualsZero and the default tolerance of EqualDoubles.
        /// </summary>
        public const double Epsilon = 1e-6;

        /// <summary>
        /// True when the value lies within Epsilon of zero.
        /// </summary>
        public static bool AlmostEqualsZero(double value)
        {
            return Math.Abs(value) < Epsilon;
        }

        /// <summary>
        /// The value clamped into [min, max].
        /// </summary>
        public static int CapValue(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// True when a and b differ by at most tolerance.
        /// </summary>
        public static bool EqualDoubles(this double a, double b, double tolerance = Epsilon)
        {
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// Maps value linearly so that min gives 0 and max gives 1.
        /// </summary>
        public static double Normalize(this double value, double min, double max)
        {
            return (value - min) / (max - min);
        }

        public static double Normalize(this long value, double min, double max)
        {
            return ((double)value).Normalize(min, max);
        }

        public static int ToRoundedInt(this double value)
        {
            return (int)Math.Round(value);
        }

        public static long ToRoundedLong(double value)
        {
            return (long)Math.Round(value);
        }

        public static byte ToRoundedByte(this double value)
        {
            return (byte)Math.Round(value);
        }

        /// <summary>
        /// Every value rounded to a byte.
        /// </summary>
        public static byte[] ToByteArray(this double[] values)
        {
            return values.Select(v => v.ToRoundedByte()).ToArray();
        }

        /// <summary>
        /// Snaps value to the nearest multiple of step (halves round away from zero).
        /// </summary>
        public static uint NearestValue(this long value, int step)
        {
            return (uint)(Math.Round(value / (double)step, MidpointRounding.AwayFromZero) * step);
        }

        /// <summary>
        /// The domain center ± center * fraction, e.g. (1000, 0.2) gives [800, 1200].
        /// </summary>
        public static Domain DomainFromCenter(long center, double fraction)
        {
            long deviation = (long)Math.Round(center * fraction);
            return new Domain(center - deviation, center + deviation);
        }

        /// <summary>
        /// start, start + step, ... below end.
        /// </summary>
        public static int[] Steps(int start, int end, int step)
        {
            List<int> steps = new List<int>();
            for (int i = start; i < end; i += step)
            {
                steps.Add(i);
            }

            return steps.ToArray();
        }

        /// <summary>
        /// Counts the values in each of binCount equal-width bins between the smallest and the
        /// largest value; the largest value falls in the last bin.
        /// </summary>
        public static int[] Bin(List<double> values, int binCount)
        {
            int[] counts = new int[binCount];
            if (values.Count == 0)
            {
                return counts;
            }

            double min = values.Min();
            double width = (values.Max() - min) / binCount;
            foreach (double value in values)
            {
                int bin = width > 0 ? (int)((value - min) / width) : 0;
                counts[Math.Min(bin, binCount - 1)]++;
            }

            return counts;
        }

        /// <summary>
        /// An array of length with a 1 at index.
        /// </summary>
        public static double[] OneHot(int index, int length)
        {
            double[] result = new double[length];
            result[index] = 1;
            return result;
        }

        /// <summary>
        /// One entry per category, 1 where the category equals value.
        /// </summary>
        public static double[] OneHot(int value, int[] categories)
        {
            return categories.Select(c => c == value ? 1.0 : 0.0).ToArray();
        }

        /// <summary>
        /// One entry per category, 1 where the category equals value.
        /// </summary>
        public static double[] OneHot(this string value, string[] categories)
        {
            return categories.Select(c => c == value ? 1.0 : 0.0).ToArray();
        }

        public static byte[] OneHotToByte(this string value, string[] categories)
        {
            return categories.Select(c => c == value ? (byte)1 : (byte)0).ToArray();
        }

        /// <summary>
        /// Index of the largest value (the first one on ties).
        /// </summary>
        public static int MaxIndex(this double[] values)
        {
            int index = 0;
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > values[index])
                {
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// The rows of a 2D array one after the other.
        /// </summary>
        public static double[] Flatten(this double[,] values)
        {
            int rows = values.GetLength(0);
            int columns = values.GetLength(1);
            double[] result = new double[rows * columns];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    result[i * columns + j] = values[i, j];
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the ushort as 16 flags, bit i giving flag i.
        /// </summary>
        public static bool[] ToBoolArray(this ushort value)
        {
            bool[] flags = new bool[16];
            for (int i = 0; i < 16; i++)
            {
                flags[i] = (value >> i & 1) == 1;
            }

            return flags;
        }

        /// <summary>
        /// Packs up to 16 flags into a ushort, flag i giving bit i.
        /// </summary>
        public static ushort ToUShort(this bool[] flags)
        {
            int value = 0;
            for (int i = 0; i < flags.Length; i++)
            {
                if (flags[i])
                {
                    value |= 1 << i;
                }
            }

            return (ushort)value;
        }

        /// <summary>
        /// The item after index, wrapping from the last to the first.
        /// </summary>
        public static T Next<T>(this IList<T> list, int index)
        {
            return list[(index + 1) % list.Count];
        }

        /// <summary>
        /// The item before index, wrapping from the first to the last.
        /// </summary>
        public static T Prev<T>(this IList<T> list, int index)
        {
            return list[(index - 1 + list.Count) % list.Count];
        }

        public static bool AllSame<T>(this IEnumerable<T> source)
        {
            return source.Distinct().Count() <= 1;
        }

        public static bool None<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return !source.Any(predicate);
        }

        /// <summary>
        /// The largest selected value, or 0 for an empty source.
        /// </summary>
        public static double MaxIfAny<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return source.Any() ? source.Max(selector) : 0;
        }

        /// <summary>
        /// The smallest selected value, or 0 for an empty source.
        /// </summary>
        public static double MinIfAny<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return source.Any() ? source.Min(selector) : 0;
        }

        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// The items at the given indexes, in the order of the indexes.
        /// </summary>
        public static IEnumerable<T> SelectByIndexes<T>(this IEnumerable<T> source, IEnumerable<int> indexes)
        {
            IList<T> list = source as IList<T> ?? source.ToList();
            return indexes.Select(i => list[i]);
        }

        /// <summary>
        /// The items ordered by their keys, ascending or, with descending, from the largest key.
        /// </summary>
        public static List<T> SortListByOtherList<T>(IEnumerable<T> items, IEnumerable<double> keys, bool descending = false)
        {
            var pairs = items.Zip(keys, (item, key) => (item, key));
            var sorted = descending ? pairs.OrderByDescending(p => p.key) : pairs.OrderBy(p => p.key);
            return sorted.Select(p => p.item).ToList();
        }

        public static IEnumerable<T> TakeAllButLast<T>(this IEnumerable<T> source)
        {
            return source.SkipLast(1);
        }

        public static void RemoveLast<T>(this List<T> list)
        {
            list.RemoveAt(list.Count - 1);
        }

        /// <summary>
        /// Keeps only the first count items of the list.
        /// </summary>
        public static void Cap<T>(this List<T> list, int count)
        {
            if (list.Count > count)
            {
                list.RemoveRange(count, list.Count - count);
            }
        }

        /// <summary>
        /// A new array with at most the first count items.
        /// </summary>
        public static T[] Cap<T>(this T[] array, int count)
        {
            return array.Take(count).ToArray();
        }

        public static T[] DeepCopyArray<T>(this T[] array)
        {
            return (T[])array.Clone();
        }

        public static T[] ConcatenateArrays<T>(T[] first, T[] second)
        {
            return first.Concat(second).ToArray();
        }

        /// <summary>
        /// All values of all arrays in the dictionary.
        /// </summary>
        public static IEnumerable<TV> GetFlattenedValues<TK, TV>(Dictionary<TK, TV[]> dictionary)
        {
            return dictionary.Values.SelectMany(v => v);
        }

        /// <summary>
        /// Adds the item unless the set holds it already.
        /// </summary>
        public static void SafeAdd<T>(this HashSet<T> set, T item)
        {
            set.Add(item);
        }

        public static void SafeAdd<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            set.UnionWith(items);
        }

        /// <summary>
        /// Adds the item unless the list holds it already.
        /// </summary>
        public static void SafeAdd<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Adds each item that the list does not hold yet.
        /// </summary>
        public static void SafeAdd<T>(this List<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                list.SafeAdd(item);
            }
        }
    }
}
