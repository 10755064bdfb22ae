using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// The reference form of MapBuffer: one shared, insertion-ordered map.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public class Map<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private MapBuffer<TKey, TValue> buffer;

        public Map()
            : this(0)
        {
        }

        public Map(int capacity)
        {
            buffer = new MapBuffer<TKey, TValue>(capacity);
        }

        public Map(IEqualityComparer<TKey> comparer)
        {
            buffer = new MapBuffer<TKey, TValue>(0, comparer);
        }

        public int Count => buffer.Count;

        public IEqualityComparer<TKey> KeyComparer => buffer.KeyComparer;

        public IEnumerable<TKey> Keys => buffer.Keys;

        public IEnumerable<TValue> Values => buffer.Values;

        public TValue this[TKey key]
        {
            get { return buffer[key]; }
            set { buffer[key] = value; }
        }

        public KeyValuePair<TKey, TValue> GetAt(int index) => buffer.GetAt(index);

        public void SetValueAt(int index, TValue value) => buffer.SetValueAt(index, value);

        public int IndexOfKey(TKey key) => buffer.IndexOfKey(key);

        public bool ContainsKey(TKey key) => buffer.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => buffer.TryGetValue(key, out value);

        public Optional<TValue> Find(TKey key) => buffer.Find(key);

        public void Add(TKey key, TValue value) => buffer.Add(key, value);

        public bool Remove(TKey key) => buffer.Remove(key);

        public bool Remove(TKey key, out TValue value) => buffer.Remove(key, out value);

        public void RemoveAt(int index) => buffer.RemoveAt(index);

        public void RemoveRangeFromBack(int count) => buffer.RemoveRangeFromBack(count);

        public void Clear() => buffer.Clear();

        public void TrimToZero() => buffer.TrimToZero();

        /// <summary>
        /// A map with its own copy of the entries.
        /// </summary>
        public Map<TKey, TValue> Clone() => new Map<TKey, TValue> { buffer = buffer.Clone() };

        public MapBuffer<TKey, TValue>.Enumerator GetEnumerator() => buffer.GetEnumerator();

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
