/*
 * Wraps a DequeBuffer ring buffer in a class and forwards list, stack and queue calls to it. Each
 * call that changes the items increments a version counter. The nested Enumerator records that
 * version when it is created and throws from MoveNext or Reset once the version differs. Stack
 * members work at the front, so Pop returns the latest Push, while queue members add at the back
 * and take from the front. Capacity changes and writes through the ref indexer leave the version
 * alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// The buffer is a mutable struct held in a non-readonly field, so forwarded calls change it in
    /// place; a readonly field would make each call act on a copy. The parameterless constructor
    /// leaves it at its default, an empty buffer with no array.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public sealed class Deque<T> : ICountProvider, IList<T>, IReadOnlyList<T>, ICloneable, ICloneable<Deque<T>>, ICountedEnumerable<T>, IIndexable<T> // <<-- ***REMEMBER TO KEEP THE DEFAULT CTOR !! ****
    {
        // ICollection<T>

        public bool IsReadOnly { get { return buffer.IsReadOnly; } }

        // IIndexable<T>, IReadOnlyList<T>

        public int Capacity
        {
            // Setting capacity reallocates but keeps the items and their order, so it does not
            // touch version.
            get { return buffer.Capacity; }
            set { buffer.Capacity = value; }
        }

        public int Count { get { return buffer.Count; } }

        /// <summary>
        /// Returns a reference into the buffer's current array. Writes through it bypass version,
        /// so live enumerators keep running. A reference taken before a reallocation (growth or
        /// trim) still points at the old array.
        /// </summary>
        public ref T this[int index] { get { return ref buffer[index]; } }

        // IAccessibleIndexableCollection<T>

        public ref T GetAtFront() { return ref buffer.GetAtFront(); }

        public ref T GetAtBack() { return ref buffer.GetAtBack(); }

        public int IndexOf(T value) { return buffer.IndexOf(value); }

        public bool BinarySearch(T value, out int index)
        {
            return buffer.BinarySearch(value, out index);
        }

        public bool BinarySearch(T value, IComparer<T> comparer, out int index)
        {
            return buffer.BinarySearch(value, comparer, out index);
        }

        public bool Contains(T value) { return buffer.Contains(value); }

        // IChangeableIndexableCollection<T>

        public void Insert(int index, T value)
        {
            buffer.Insert(index, value);
            // version is bumped only after the buffer call returns, so a call that throws, such as
            // one with a bad index, leaves enumerators valid.
            version++;
        }

        public void InsertRange(int index, IEnumerable<T> values)
        {
            buffer.InsertRange(index, values);
            version++;
        }

        public void Add(T value)
        {
            buffer.Add(value);
            version++;
        }

        public void AddToFront(T value)
        {
            buffer.AddToFront(value);
            version++;
        }

        public void AddToBack(T value)
        {
            buffer.AddToBack(value);
            version++;
        }

        public void AddRange(IEnumerable<T> values)
        {
            buffer.AddRange(values);
            version++;
        }

        public void AddRangeToFront(IEnumerable<T> values)
        {
            buffer.AddRangeToFront(values);
            version++;
        }

        public void AddRangeToBack(IEnumerable<T> values)
        {
            buffer.AddRangeToBack(values);
            version++;
        }

        public T RemoveAt(int index)
        {
            var result = buffer.RemoveAt(index);
            version++;
            return result;
        }

        public T RemoveFromFront()
        {
            var result = buffer.RemoveFromFront();
            version++;
            return result;
        }

        public T RemoveFromBack()
        {
            var result = buffer.RemoveFromBack();
            version++;
            return result;
        }

        public bool TryRemoveFromFront(out T item)
        {
            // A failed attempt on an empty deque changes nothing, so version stays.
            if (!buffer.TryRemoveFromFront(out item)) return false;
            version++;
            return true;
        }

        public bool TryRemoveFromBack(out T item)
        {
            if (!buffer.TryRemoveFromBack(out item)) return false;
            version++;
            return true;
        }

        public void RemoveRange(int index, int count)
        {
            buffer.RemoveRange(index, count);
            // A zero count is a no-op and leaves enumerators valid. The buffer still validates
            // index before its zero check, so a bad index throws here first.
            if (count != 0) version++;
        }

        public void RemoveRangeFromFront(int count)
        {
            buffer.RemoveRangeFromFront(count);
            if (count != 0) version++;
        }

        public void RemoveRangeFromBack(int count)
        {
            buffer.RemoveRangeFromBack(count);
            if (count != 0) version++;
        }

        public bool Remove(T value)
        {
            if (!buffer.Remove(value)) return false;
            version++;
            return true;
        }

        public void Clear()
        {
            // Clearing an already empty deque does not invalidate enumerators.
            if (buffer.Count > 0)
            {
                buffer.Clear();
                version++;
            }
        }

        // IMovableIndexableCollection<T> 

        public bool Move(int sourceIndex, int destinationIndex)
        {
            // Equal indices make the buffer return false without moving anything, so version
            // stays.
            if (!buffer.Move(sourceIndex, destinationIndex)) return false;
            version++;
            return true;
        }

        // IExtensibleCollection<T>

        public void EnsureCapacity(int minCapacity)
        {
            buffer.EnsureCapacity(minCapacity);
        }

        public void TrimToSize()
        {
            buffer.TrimToSize();
        }

        public void TrimExcess()
        {
            buffer.TrimExcess();
        }

        public void TrimToZero()
        {
            // Count is read before the call because TrimToZero sets it to zero.
            var any = Count > 0;
            buffer.TrimToZero();
            if (any) version++;
        }

        // General Calls.

        public void CopyTo(T[] array, int arrayIndex)
        {
            buffer.CopyTo(array, arrayIndex);
        }

        public T[] ToArray()
        {
            return buffer.ToArray();
        }

        // IStackProvider<T>

        public void Push(T item) { AddToFront(item); }

        /// <summary>
        /// Push adds and Pop removes at the front, giving last-in first-out order.
        /// </summary>
        public T Pop() { return RemoveFromFront(); }

        public bool TryPop(out T item) { return TryRemoveFromFront(out item); }

        // IQueueProvider<T>

        public void Enqueue(T item) { AddToBack(item); }

        /// <summary>
        /// Enqueue adds at the back and Dequeue takes from the front, giving first-in first-out
        /// order. Dequeue and Pop make the same call.
        /// </summary>
        public T Dequeue() { return RemoveFromFront(); }

        public bool TryDequeue(out T item) { return TryRemoveFromFront(out item); }

        // IPeekableQueueProvider<T>

        public ref T Peek() { return ref buffer.Peek(); }

        public bool TryPeek(out T item) { return buffer.TryPeek(out item); }

        // IEnumerable<T>

        public Enumerator GetEnumerator() { return new Enumerator(this); }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        // ICloneable<Deque<T>>

        private Deque(Deque<T> source)
        {
            // Only the buffer is duplicated, through its own Clone. The new deque's version starts
            // at zero and is independent of the source.
            this.buffer = source.buffer.Clone();
        }

        public Deque<T> Clone() { return new Deque<T>(this); }

        object ICloneable.Clone() { return Clone(); }

        // Construction.

        public Deque()
        {
        }

        public Deque(int capacity)
        {
            // A negative capacity throws from the buffer's Capacity setter.
            buffer = new DequeBuffer<T>(capacity);
        }

        public Deque(T[] values, bool takeOwnership)
            : this()
        {
            // With takeOwnership the caller's array becomes the storage itself, until the buffer
            // reallocates.
            buffer = new DequeBuffer<T>(values, takeOwnership);
        }

        public Deque(IEnumerable<T> values)
        {
            buffer = new DequeBuffer<T>(values);
        }

        // Private.

        private DequeBuffer<T> buffer;
        /// <summary>
        /// Incremented by mutating calls and compared by Enumerator to detect changes during
        /// enumeration.
        /// </summary>
        private int version;

        /// <summary>
        /// Pairs a snapshot of the deque's version with the buffer's own enumerator. The buffer
        /// enumerator has no change detection of its own, so this wrapper supplies it.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private Deque<T> enumerable;
            private int version;
            private DequeBuffer<T>.Enumerator enumerator;

            internal Enumerator(Deque<T> enumerable)
            {
                this.enumerable = enumerable;
                version = enumerable.version;
                // The buffer enumerator receives a copy of the buffer struct, with its count fixed
                // at this moment, so the version check is what reports later changes.
                enumerator = enumerable.buffer.GetEnumerator();
            }

            public void Reset()
            {
                CheckVersion();
                enumerator.Reset();
            }

            /// <summary>
            /// Current is not version-checked; it returns the last value MoveNext read.
            /// </summary>
            public T Current { get { return enumerator.Current; } }

            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                CheckVersion();
                return enumerator.MoveNext();
            }

            public void Dispose()
            {
            }

            private void CheckVersion()
            {
                // Any mutation between enumerator creation and this call makes the versions
                // differ, including one that restores the same contents.
                if (version != enumerable.version) throw new InvalidOperationException("Invalid enumerator version");
            }
        }

        T IReadOnlyList<T>.this[int index] { get { return this[index]; } }

        /// <summary>
        /// The setter writes through the ref indexer, so, like direct ref writes, it does not bump
        /// version.
        /// </summary>
        T IIndexable<T>.this[int index] { get { return this[index]; } set { this[index] = value; } }

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }

        void IList<T>.RemoveAt(int index)
        {
            // The removed value is discarded to fit the void IList signature; version is still
            // bumped by the inner call.
            RemoveAt(index);
        }
    }
}
