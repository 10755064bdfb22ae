using System;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// A set of data units sent to or read from the data server as one list. The items are kept in
    /// a deque buffer, which the data unit reader fills and the writer sends as it is.
    /// </summary>
    [Serializable]
    public struct DataContainer<T> : IEnumerable<T>, IEquatable<DataContainer<T>>
    {
        public DequeBuffer<T> Items;

        public DataContainer(int capacity)
        {
            Items = new DequeBuffer<T>(capacity);
        }

        public DataContainer(IEnumerable<T> items)
        {
            Items = new DequeBuffer<T>(items);
        }

        public DataContainer(DequeBuffer<T> items)
        {
            Items = items;
        }

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public T GetAt(int index)
        {
            return Items[index];
        }

        public void Add(T item)
        {
            Items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            Items.AddRange(items);
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        public T[] ToArray()
        {
            return Items.ToArray();
        }

        public DequeBuffer<T>.Enumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public bool Equals(DataContainer<T> other)
        {
            return Items.Equals(other.Items);
        }

        public override bool Equals(object obj)
        {
            return obj is DataContainer<T> && Equals((DataContainer<T>)obj);
        }

        public override int GetHashCode()
        {
            return Count == 0 ? 0 : HashHelper.Combine(Count, Items[0].GetHashCode());
        }

        public static implicit operator DataContainer<T>(Null value) { return default(DataContainer<T>); }
    }
}
