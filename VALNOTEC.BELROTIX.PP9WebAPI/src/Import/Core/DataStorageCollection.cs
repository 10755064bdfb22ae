/*
 * Base for append-only lists of DTOs. Each Add creates a new item with a fresh Guid Id, runs the
 * caller's initializer on it, and appends it, so duplicates are allowed. ExtractAll returns the
 * items in insertion order and empties the list.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Core
{
    using System;
    using System.Collections.Generic;
    using DTOs;
    public abstract class DataStorageCollection<T> where T : BaseDTO, new()
    {
        private IList<T> items;

        protected DataStorageCollection()
        {
            this.items = new List<T>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public T Add(Action<T> initialize)
        {
            // No key or lookup is involved, so every call produces a distinct item.
            var item = new T();
            item.Id = Guid.NewGuid();

            // If initialize throws, including when it is null, the item has not yet been appended
            // and the list stays unchanged.
            initialize(item);

            this.items.Add(item);

            return item;
        }

        public T[] ExtractAll()
        {
            // An empty list returns a fresh zero-length array rather than null.
            if (this.items.Count == 0)
            {
                return new T[0];
            }

            var array = new T[this.items.Count];
            this.items.CopyTo(array, 0);

            this.items.Clear();

            return array;
        }

        public void Clear()
        {
            this.items.Clear();
        }
    }
}
