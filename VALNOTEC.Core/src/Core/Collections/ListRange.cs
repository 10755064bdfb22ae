using System;
using System.Collections;
using System.Collections.Generic;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// A view of the items of a list from start up to, but not including, end. Items are read and
    /// set through the list; the view cannot change its size.
    /// </summary>
    public struct ListRange<T> : IList<T>, IReadOnlyList<T>, ICountedEnumerable<T>
    {
        private readonly IList<T> list;
        private readonly int start;
        private readonly int end;

        public ListRange(IList<T> list, int start, int end)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            if (start < 0 || end < start || end > list.Count)
                throw new ArgumentOutOfRangeException(nameof(start));
            this.list = list;
            this.start = start;
            this.end = end;
        }

        public ListRange(IList<T> list, IndexRange range)
            : this(list, range.Start, range.End)
        {
        }

        public int Count => end - start;

        public bool IsReadOnly => true;

        public T this[int index]
        {
            get { return list[GetListIndex(index)]; }
            set { list[GetListIndex(index)] = value; }
        }

        private int GetListIndex(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            return start + index;
        }

        public int IndexOf(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = start; i < end; i++)
                if (comparer.Equals(list[i], item))
                    return i - start;
            return -1;
        }

        public bool Contains(T item) => IndexOf(item) >= 0;

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = start; i < end; i++)
                array[arrayIndex++] = list[i];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = start; i < end; i++)
                yield return list[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

        void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

        void ICollection<T>.Add(T item) => throw new NotSupportedException();

        void ICollection<T>.Clear() => throw new NotSupportedException();

        bool ICollection<T>.Remove(T item) => throw new NotSupportedException();
    }
}
