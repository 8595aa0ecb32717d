using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// A dictionary whose indexer creates, stores and returns a new value for a missing key.
    /// </summary>
    public class DefaultDictionary<TKey, TValue> : Dictionary<TKey, TValue> where TValue : new()
    {
        public new TValue this[TKey key]
        {
            get
            {
                if (!TryGetValue(key, out TValue value))
                {
                    value = new TValue();
                    Add(key, value);
                }

                return value;
            }
            set => base[key] = value;
        }
    }
}
