using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// Options of a map buffer made without a capacity.
    /// </summary>
    public enum MapBufferOptions
    {
        None = 0,
    }

    /// <summary>
    /// A map that keeps its entries in insertion order, so they can also be read, replaced and
    /// removed by index. Keys are unique under the key comparer; a null key is allowed. Like the
    /// other buffers it is a struct: copies share the entries until one of them is cloned.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public struct MapBuffer<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IEquatable<MapBuffer<TKey, TValue>>
    {
        private Table table;

        /// <summary>
        /// maxStaticCount is the number of entries the map takes before it first grows.
        /// </summary>
        public MapBuffer(int maxStaticCount)
            : this(maxStaticCount, null)
        {
        }

        public MapBuffer(IEqualityComparer<TKey> comparer)
            : this(0, comparer)
        {
        }

        public MapBuffer(MapBufferOptions options)
            : this(0, null)
        {
        }

        public MapBuffer(int capacity, IEqualityComparer<TKey> comparer)
        {
            if (capacity < 0) { throw new ArgumentOutOfRangeException(nameof(capacity)); }
            table = new Table(capacity, comparer ?? EqualityComparer<TKey>.Default);
        }

        private Table Items => table ?? (table = new Table(0, EqualityComparer<TKey>.Default));

        public int Count => table == null ? 0 : table.Keys.Count;

        /// <summary>
        /// Setting the capacity only ever grows the storage.
        /// </summary>
        public int Capacity
        {
            get { return table == null ? 0 : table.Keys.Capacity; }
            set { EnsureCapacity(value); }
        }

        public IEqualityComparer<TKey> KeyComparer => table == null ? EqualityComparer<TKey>.Default : table.Comparer;

        public IEnumerable<TKey> Keys => Items.Keys;

        public IEnumerable<TValue> Values => Items.Values;

        public TValue this[TKey key]
        {
            get
            {
                int index = IndexOfKey(key);
                if (index < 0) { throw new KeyNotFoundException(); }
                return table.Values[index];
            }
            set
            {
                int index = IndexOfKey(key);
                if (index < 0) { Add(key, value); }
                else { table.Values[index] = value; }
            }
        }

        public KeyValuePair<TKey, TValue> GetAt(int index)
        {
            return new KeyValuePair<TKey, TValue>(table.Keys[index], table.Values[index]);
        }

        public void SetValueAt(int index, TValue value)
        {
            table.Values[index] = value;
        }

        public int IndexOfKey(TKey key)
        {
            return table == null ? -1 : table.IndexOf(key);
        }

        public bool ContainsKey(TKey key)
        {
            return IndexOfKey(key) >= 0;
        }

        public bool Contains(TKey key)
        {
            return IndexOfKey(key) >= 0;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int index = IndexOfKey(key);
            if (index < 0)
            {
                value = default(TValue);
                return false;
            }
            value = table.Values[index];
            return true;
        }

        /// <summary>
        /// Returns the value stored for the key, or no value when there is none.
        /// </summary>
        public Optional<TValue> Find(TKey key)
        {
            TValue value;
            return TryGetValue(key, out value) ? new Optional<TValue>(value) : new Optional<TValue>();
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> FindAll(Func<KeyValuePair<TKey, TValue>, bool> match)
        {
            for (int i = 0; i < Count; i++)
            {
                var item = GetAt(i);
                if (match(item)) { yield return item; }
            }
        }

        /// <summary>
        /// A key already in the map throws ArgumentException. Entries keep the order they were
        /// added in, so the new entry's index is the last one, which is returned.
        /// </summary>
        public int Add(TKey key, TValue value)
        {
            if (IndexOfKey(key) >= 0) { throw new ArgumentException(null, nameof(key)); }
            Items.Add(key, value);
            return Count - 1;
        }

        public int Add(KeyValuePair<TKey, TValue> item)
        {
            return Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            int index = IndexOfKey(key);
            if (index < 0) { return false; }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the key and gives back the value it had.
        /// </summary>
        public bool Remove(TKey key, out TValue value)
        {
            int index = IndexOfKey(key);
            if (index < 0) { value = default(TValue); return false; }
            value = RemoveAt(index).Value;
            return true;
        }

        /// <summary>
        /// Removes the entry at the index and returns it.
        /// </summary>
        public KeyValuePair<TKey, TValue> RemoveAt(int index)
        {
            var item = GetAt(index);
            table.RemoveAt(index);
            return item;
        }

        public KeyValuePair<TKey, TValue> RemoveFromBack()
        {
            var item = GetAt(Count - 1);
            RemoveAt(Count - 1);
            return item;
        }

        public void RemoveRangeFromBack(int count)
        {
            for (int i = 0; i < count; i++) { RemoveAt(Count - 1); }
        }

        public void Clear()
        {
            if (table != null) { table.Clear(); }
        }

        public void EnsureCapacity(int minCapacity)
        {
            Items.Keys.EnsureCapacity(minCapacity);
            table.Values.EnsureCapacity(minCapacity);
        }

        public void TrimToSize()
        {
            if (table == null) { return; }
            table.Keys.TrimToSize();
            table.Values.TrimToSize();
        }

        public void TrimToZero()
        {
            if (table == null) { return; }
            table.Clear();
            table.Keys.TrimToZero();
            table.Values.TrimToZero();
        }

        public MapBuffer<TKey, TValue> Clone()
        {
            var clone = new MapBuffer<TKey, TValue>();
            if (table != null) { clone.table = table.Clone(); }
            return clone;
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks the entries in order.
        /// </summary>
        public struct Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
        {
            private readonly MapBuffer<TKey, TValue> map;
            private int index;

            internal Enumerator(MapBuffer<TKey, TValue> map)
            {
                this.map = map;
                this.index = -1;
            }

            public KeyValuePair<TKey, TValue> Current => map.GetAt(index);

            object IEnumerator.Current => Current;

            public bool MoveNext()
            {
                return ++index < map.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Two maps are equal when they hold the same keys, in the same order, with equal values.
        /// </summary>
        public bool Equals(MapBuffer<TKey, TValue> other)
        {
            if (Count != other.Count) { return false; }
            var valueComparer = EqualityComparer<TValue>.Default;
            for (int i = 0; i < Count; i++)
            {
                if (!KeyComparer.Equals(table.Keys[i], other.table.Keys[i])) { return false; }
                if (!valueComparer.Equals(table.Values[i], other.table.Values[i])) { return false; }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is MapBuffer<TKey, TValue> && Equals((MapBuffer<TKey, TValue>)obj);
        }

        public override int GetHashCode()
        {
            return Count == 0 ? 0 : HashHelper.Combine(Count, KeyComparer.GetHashCode(table.Keys[0]));
        }

        public static implicit operator MapBuffer<TKey, TValue>(Null value) { return default(MapBuffer<TKey, TValue>); }

        /// <summary>
        /// Keys and values by position, plus the position of every key; the null key, which the
        /// index cannot hold, keeps its position apart.
        /// </summary>
        [Serializable]
        private sealed class Table
        {
            public readonly IEqualityComparer<TKey> Comparer;
            public DequeBuffer<TKey> Keys;
            public DequeBuffer<TValue> Values;
            private Dictionary<TKey, int> index;
            private int nullIndex = -1;

            public Table(int capacity, IEqualityComparer<TKey> comparer)
            {
                Comparer = comparer;
                Keys = new DequeBuffer<TKey>(capacity);
                Values = new DequeBuffer<TValue>(capacity);
                index = new Dictionary<TKey, int>(capacity, comparer);
            }

            public int IndexOf(TKey key)
            {
                if (key == null) { return nullIndex; }
                int position;
                return index.TryGetValue(key, out position) ? position : -1;
            }

            public void Add(TKey key, TValue value)
            {
                if (key == null) { nullIndex = Keys.Count; }
                else { index.Add(key, Keys.Count); }
                Keys.Add(key);
                Values.Add(value);
            }

            public void RemoveAt(int position)
            {
                Keys.RemoveAt(position);
                Values.RemoveAt(position);
                Reindex();
            }

            public void Clear()
            {
                Keys.Clear();
                Values.Clear();
                index.Clear();
                nullIndex = -1;
            }

            public Table Clone()
            {
                var clone = new Table(Keys.Count, Comparer);
                for (int i = 0; i < Keys.Count; i++) { clone.Add(Keys[i], Values[i]); }
                return clone;
            }

            private void Reindex()
            {
                index.Clear();
                nullIndex = -1;
                for (int i = 0; i < Keys.Count; i++)
                {
                    if (Keys[i] == null) { nullIndex = i; }
                    else { index.Add(Keys[i], i); }
                }
            }
        }
    }
}
