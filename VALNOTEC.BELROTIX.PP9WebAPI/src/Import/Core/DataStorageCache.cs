/*
 * Holds DTOs keyed by a reference-type key so that each key yields one shared instance, created on
 * first request. Add works as get-or-create: a new value gets a fresh Guid Id and runs its
 * initializer once, while later calls with an equal key return the stored value untouched.
 * ExtractAll hands back every stored value and empties the cache, so a second call returns an
 * empty array.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Core
{
    using System;
    using System.Collections.Generic;
    using DTOs;
    public class DataStorageCache<TKey, TValue>
        where TValue : BaseDTO, new()
        where TKey : class
    {
        private IDictionary<TKey, TValue> cache;

        public DataStorageCache()
        {
            this.cache = new Dictionary<TKey, TValue>();
        }

        public int Count
        {
            get
            {
                return this.cache.Count;
            }
        }

        /// <summary>
        /// Example: Add("A", init) twice returns the same object and runs init only on the first
        /// call. Both arguments are checked before any lookup.
        /// </summary>
        public TValue Add(TKey key, Action<TValue> initialize)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (initialize == null)
            {
                throw new ArgumentNullException("initialize");
            }

            TValue value;
            // Key equality follows the dictionary default comparer, which for strings is
            // case-sensitive and for Tuple keys compares components.
            if (!this.cache.TryGetValue(key, out value))
            {
                value = new TValue();
                // The Id is set before initialize runs, so the initializer can read it or
                // overwrite it.
                value.Id = Guid.NewGuid();
                initialize(value);
                this.cache.Add(key, value);
            }

            return value;
        }

        public TValue[] ExtractAll()
        {
            // An empty cache yields a new zero-length array, not null.
            if (this.cache.Count == 0)
            {
                return new TValue[0];
            }

            var items = new TValue[this.cache.Count];
            // The copy follows the dictionary's value enumeration order, which is not tied to
            // insertion order.
            this.cache.Values.CopyTo(items, 0);

            this.cache.Clear();

            return items;
        }

        public void Clear()
        {
            this.cache.Clear();
        }
    }
}
