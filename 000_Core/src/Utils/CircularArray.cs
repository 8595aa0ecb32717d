using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// Items on a ring: indexes wrap round, so -1 is the last item.
    /// </summary>
    public class CircularArray<T>
    {
        private readonly List<T> items;

        public CircularArray(int capacity = 0)
        {
            items = new List<T>(capacity);
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        /// <summary>
        /// The to - from items from index from up to but not including index to, wrapping round
        /// the ring; e.g. (-2, 2) on 10 items gives items 8, 9, 0, 1.
        /// </summary>
        public T[] GetSubArray(int from, int to)
        {
            T[] result = new T[to - from];
            for (int i = 0; i < result.Length; i++)
            {
                int index = (from + i) % items.Count;
                result[i] = items[index < 0 ? index + items.Count : index];
            }

            return result;
        }
    }
}
