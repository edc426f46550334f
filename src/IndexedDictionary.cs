using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Hydro.CommonBase
{
    public class IndexedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Parallel key list records insertion order for the positional indexer; Add, Remove,
        /// Clear and the key indexer keep it in sync.
        /// </summary>
        List<TKey> keys = new List<TKey>();

        public new TValue this[int index]
        {
            get { return base[keys[index]]; }
            set { base[keys[index]] = value; }
        }

        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set { if (!ContainsKey(key)) keys.Add(key); base[key] = value; }
        }

        public new void Clear()
        {
            base.Clear();
            keys.Clear();
        }

        public void Add(TKey key, TValue value)
        {
            // The base Add runs first so a duplicate key throws before the order list changes.
            base.Add(key, value);
            keys.Add(key);
        }

        public new bool Remove(TKey key)
        {
            if (base.Remove(key))
            {
                keys.Remove(key);
                return true;
            }

            return false;
        }
    }
}
