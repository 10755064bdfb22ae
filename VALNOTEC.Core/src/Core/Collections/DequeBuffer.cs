/*
 * Stores items in a ring buffer made of an array, the array position of logical item zero (start)
 * and an item count. Logical index i lives at array position (start + i) modulo the array length.
 * Inserts and removals open or close a gap by shifting whichever side of it holds fewer items,
 * moving start when the front side moves, and vacated slots are cleared. Any reallocation copies
 * the items in logical order into a new array starting at position zero. Because this is a struct,
 * copies share the array but keep their own start and count, so a change through one copy is not
 * reflected in another's count or start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// The default value is an empty buffer with no array, for which Capacity reports zero.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public struct DequeBuffer<T> : ICountProvider, IList<T>, IReadOnlyList<T>, ICloneable, ICloneable<DequeBuffer<T>>, IEquatable<DequeBuffer<T>>, ISerializable, ICountedEnumerable<T>, IIndexable<T>
    {
        /// <summary>
        /// Goes through the Capacity setter, so a negative capacity throws, and zero leaves the
        /// array null.
        /// </summary>
        public DequeBuffer(int capacity)
            : this()
        {
            Capacity = capacity;
        }

        public DequeBuffer(T[] values, bool takeOwnership)
            : this()
        {
            // A null or empty array leaves the buffer empty with no storage.
            if (values != null && values.Length > 0)
            {
                // With ownership the caller's array becomes the storage, so writes through either
                // side are seen by the other until a reallocation. Either way the buffer starts
                // full, with start at zero.
                if (takeOwnership) this.buffer = values;
                else this.buffer = CloneHelper.CloneArray(values);
                count = values.Length;
            }
        }

        public DequeBuffer(IEnumerable<T> values)
            : this()
        {
            // Inserting at index zero of an empty buffer amounts to appending in enumeration
            // order.
            InsertValues(0, values);
        }

        public bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Smallest array allocated when growing from no storage.
        /// </summary>
        private const int InitialCapacity = 4;
        private const int MaxCapacity = int.MaxValue;

        private T[] buffer;
        /// <summary>
        /// Array position of logical index zero, kept within the array by the wrap helpers.
        /// </summary>
        private int start;
        private int count;

        public int Capacity
        {
            get
            {
                // No array means capacity zero.
                return buffer?.Length ?? 0;
            }
            set
            {
                // Shrinking below Count would drop items, so it throws. A negative value is
                // rejected too, because it is below any count.
                if (value < count) throw new ArgumentOutOfRangeException("value");
                // A reallocation also unwraps the items so they start at position zero.
                SetCapacity(value);
            }
        }

        public int Count { get { return count; } }

        public ref T this[int index]
        {
            get { return ref GetValue(index); }
        }

        public ref T GetAtFront()
        {
            EnsureNotEmpty();
            return ref GetValueCore(0);
        }

        public ref T GetAtBack()
        {
            EnsureNotEmpty();
            return ref GetValueCore(count - 1);
        }

        public int IndexOf(T value)
        {
            var index = -1;
            if (count > 0)
            {
                // Items from start to the array end form the head. Any remaining items wrap to the
                // front of the array as the tail.
                var headCount = buffer.Length - start;
                if (count <= headCount)
                {
                    // The whole block is in the head position.
                    index = Array.IndexOf(buffer, value, start, count);
                }
                else
                {
                    // Try find item in head.
                    index = Array.IndexOf(buffer, value, start, headCount);
                    if (index < 0)
                    {
                        // Try find item in tail.
                        index = Array.IndexOf(buffer, value, 0, count - headCount);
                    }
                }
            }
            // Array.IndexOf returned an array position, and GetIndex maps it back to a logical
            // index. Example: length 8, start 6, hit at position 1 gives 1 - 6 + 8 = 3.
            return index < 0 ? -1 : GetIndex(index);
        }

        public bool BinarySearch(T value, out int index)
        {
            return BinarySearch(value, Comparer<T>.Default, out index);
        }

        /// <summary>
        /// Assumes the items are sorted by comparer in logical order. On a miss, index is the
        /// logical position where value would go to keep that order.
        /// </summary>
        public bool BinarySearch(T value, IComparer<T> comparer, out int index)
        {
            // An empty buffer reports not found, with insertion at zero.
            if (count == 0)
            {
                index = 0;
                return false;
            }
            var headCount = buffer.Length - start;
            if (count <= headCount)
            {
                // All items are in head.
                var result = Array.BinarySearch(buffer, start, count, value, comparer);
                // Array.BinarySearch returns an array position, or the bitwise complement of the
                // insertion position. Subtracting start turns either one into a logical index.
                index = (result >= 0 ? result : ~result) - start;
                return result >= 0;
            }

            // Items are in head and tail.
            var check = comparer.Compare(buffer[0], value);
            if (check == 0)
            {
                index = headCount;
                return true;
            }

            if (check > 0)
            {
                var result = Array.BinarySearch(buffer, start, headCount, value, comparer);
                index = (result >= 0 ? result : ~result) - start;
                return result >= 0;
            }

            var tailCount = count - headCount;
            if (tailCount > 1)
            {
                // Position zero was already compared, so the tail search starts at one. Array
                // position p in the tail is logical index headCount + p.
                var result = Array.BinarySearch(buffer, 1, tailCount - 1, value, comparer);
                index = headCount + (result >= 0 ? result : ~result);
                return result >= 0;
            }

            // Only a one-item tail that is smaller than value reaches here, so value belongs after
            // every item.
            index = count;
            return false;
        }

        public bool Contains(T value)
        {
            return IndexOf(value) >= 0;
        }

        public void Insert(int index, T value)
        {
            // forInsert allows index == Count, which appends.
            EnsureValidIndex(index, true);
            InsertValue(index, value);
        }

        public void InsertRange(int index, IEnumerable<T> values)
        {
            EnsureValidIndex(index, true);
            InsertValues(index, values);
        }

        public void InsertRange(int index, DequeBuffer<T> values)
        {
            EnsureValidIndex(index, true);
            InsertValues(index, values);
        }

        public void Add(T value)
        {
            AddToBack(value);
        }

        public void AddToFront(T value)
        {
            InsertValue(0, value);
        }

        public void AddToBack(T value)
        {
            InsertValue(count, value);
        }

        public void AddRange(IEnumerable<T> values)
        {
            AddRangeToBack(values);
        }

        public void AddRange(DequeBuffer<T> values)
        {
            AddRangeToBack(values);
        }

        public void AddRangeToFront(IEnumerable<T> values)
        {
            InsertValues(0, values);
        }

        public void AddRangeToFront(DequeBuffer<T> values)
        {
            InsertValues(0, values);
        }

        public void AddRangeToBack(IEnumerable<T> values)
        {
            InsertValues(count, values);
        }

        public void AddRangeToBack(DequeBuffer<T> values)
        {
            InsertValues(count, values);
        }

        public T RemoveAt(int index)
        {
            // RemoveValue reads the item before its slot is closed and cleared.
            EnsureValidIndex(index, false);
            return RemoveValue(index);
        }

        public T RemoveFromFront()
        {
            EnsureNotEmpty();
            return RemoveValue(0);
        }

        public T RemoveFromBack()
        {
            EnsureNotEmpty();
            return RemoveValue(count - 1);
        }

        public bool TryRemoveFromFront(out T item)
        {
            if (count != 0)
            {
                item = RemoveValue(0);
                return true;
            }

            item = default(T);
            return false;
        }

        public bool TryRemoveFromBack(out T item)
        {
            if (count != 0)
            {
                item = RemoveValue(count - 1);
                return true;
            }

            item = default(T);
            return false;
        }

        public void RemoveRange(int index, int count)
        {
            // The index is checked before the zero-count shortcut, so an out-of-range index throws
            // even when nothing would be removed. index == Count is rejected as well.
            EnsureValidIndex(index, false);
            if (count == 0) return;
            // The range may not run past the last item.
            EnsureValidRemoveCount(count, this.count - index);
            RemoveBufferRange(index, count);
        }

        public void RemoveRangeFromFront(int count)
        {
            // Unlike RemoveRange, a zero count returns before any check, even on an empty buffer.
            if (count == 0) return;
            EnsureValidRemoveCount(count, this.count);
            RemoveBufferRange(0, count);
        }

        public void RemoveRangeFromBack(int count)
        {
            if (count == 0) return;
            EnsureValidRemoveCount(count, this.count);
            // The range ends at the last item.
            RemoveBufferRange(this.count - count, count);
        }

        public bool Remove(T value)
        {
            // Only the first match in logical order is removed.
            var index = IndexOf(value);
            if (index < 0) return false;
            RemoveValue(index);
            return true;
        }

        public void Clear()
        {
            if (count != 0)
            {
                // Cleared slots no longer hold references to the removed items. Capacity is kept,
                // and start returns to zero.
                ClearBufferRange(0, count);
                start = count = 0;
            }
        }

        public bool Move(int sourceIndex, int destinationIndex)
        {
            // Both indices must name existing items. Equal indices return false and change
            // nothing.
            EnsureValidIndex(sourceIndex, false);
            EnsureValidIndex(destinationIndex, false);
            if (sourceIndex == destinationIndex) return false;
            // Take the item in the source position.
            var item = GetValueCore(sourceIndex);
            // When moving toward the back, the items after the source step one place toward the
            // front to fill the source slot.
            if (sourceIndex < destinationIndex)
            {
                // Move range one to the left, and update the position as when the range is moved left.
                var moveCount = destinationIndex - sourceIndex;

                var headCount = sourceIndex;
                var tailCount = count - destinationIndex;

                // Moves whichever is cheaper: the items between the two indices, or the items
                // outside them, which also moves start. Example: 10 items, source 2, destination
                // 8: moveCount 6 exceeds headCount 2 + tailCount 2, so the outer items move.
                if (moveCount <= headCount + tailCount)
                {
                    // We can move fewer items to the left, and clear just one item.
                    ShiftLeftBufferRange((sourceIndex + 1) % count, moveCount, 1, false);
                }
                else
                {
                    if (count == buffer.Length)
                    {
                        ShiftRightBufferRange(destinationIndex, headCount + tailCount, 1, false);
                    }
                    else
                    {
                        // We must move the tail first, because it will override if moved second.
                        ShiftRightBufferRange(0, headCount, 1, true); // clear
                        ShiftRightBufferRange(destinationIndex, tailCount, 1, false);
                    }
                    IncrementPosition(ref start, 1);
                }
            }
            else
            {
                // Move the range one to the right, and update the position as when the range is moved 

                var moveCount = sourceIndex - destinationIndex;

                var headCount = destinationIndex;
                var tailCount = count - sourceIndex - 1;

                if (moveCount <= headCount + tailCount)
                {
                    // We can move the fewer items to the right,
                    ShiftRightBufferRange(destinationIndex, moveCount, 1, false);
                }
                else
                {
                    DecrementPosition(ref start, 1);
                    if (count == buffer.Length)
                    {
                        ShiftLeftBufferRange(sourceIndex + 2, headCount + tailCount, 1, false);
                    }
                    else
                    {
                        ShiftLeftBufferRange(sourceIndex + 2, tailCount, 1, true);
                        ShiftLeftBufferRange(1, headCount, 1, false);
                    }
                }
            }
            // The saved item is written at the destination after all shifts are done.
            SetValueCore(destinationIndex, item);
            return true;
        }

        public void EnsureCapacity(int minCapacity)
        {
            // Grows to exactly minCapacity with no doubling, and never shrinks.
            if (minCapacity < 0) throw new ArgumentOutOfRangeException("minCapacity");
            if (minCapacity > Capacity)
            {
                SetCapacityCore(minCapacity);
            }
        }

        public void TrimToSize()
        {
            // An empty buffer drops its array, because SetCapacityCore stores null for zero.
            SetCapacity(count);
        }

        public void TrimExcess()
        {
            // Trims only when at least a tenth of the capacity is unused. Example: capacity 10
            // gives a threshold of 9, so 8 items are trimmed to 8 and 9 items are not.
            if (count < (int)(Capacity * 0.9))
            {
                SetCapacity(count);
            }
        }

        public void TrimToZero()
        {
            // Zeroing count first keeps it consistent with the empty, array-less state that
            // SetCapacity(0) leaves; the items are discarded.
            count = 0;
            SetCapacity(0);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (count != 0)
            {
                // The head is copied first and the wrapped tail after it. Example: length 8, start
                // 6, 5 items: headCount is min(5, 2) = 2, so positions 6-7 are copied, then 0-2.
                var headCount = Math.Min(count, buffer.Length - start);
                CopyBufferBlock(start, array, arrayIndex, headCount);
                // An unwrapped buffer has a zero tail here, which copies nothing.
                CopyBufferBlock(0, array, arrayIndex + headCount, count - headCount);
            }
        }

        public T[] ToArray()
        {
            var array = ArrayHelper.Create<T>(count);
            CopyTo(array, 0);
            return array;
        }

        // Null support.

        public static implicit operator DequeBuffer<T>(Null value) { return default(DequeBuffer<T>); }

        // IStackProvider<T> - there are incompatible member signatures.
        public void Push(T item) { AddToFront(item); }
        /// <summary>
        /// Stack members use the front, so Pop returns the latest Push.
        /// </summary>
        public T Pop() { return RemoveFromFront(); }
        public bool TryPop(out T item) { return TryRemoveFromFront(out item); }

        // IQueueProvider<T> - there are incompatible member signatures.
        public void Enqueue(T item) { AddToBack(item); }
        /// <summary>
        /// Queue members add at the back and take from the front.
        /// </summary>
        public T Dequeue() { return RemoveFromFront(); }
        public bool TryDequeue(out T item) { return TryRemoveFromFront(out item); }

        // IPeekableQueueProvider<T> - there are incompatible member signatures.
        public ref T Peek() { return ref GetAtFront(); }
        /// <summary>
        /// Reads a copy of the front item without the exception Peek throws on empty.
        /// </summary>
        public bool TryPeek(out T item)
        {
            if (count != 0)
            {
                item = GetValueCore(0);
                return true;
            }
            item = default(T);
            return false;
        }

        // IEnumerable<T>

        public Enumerator GetEnumerator() { return new Enumerator(this); }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        // ICloneable<Deque<T>>

        private DequeBuffer(DequeBuffer<T> source)
        {
            // Takes its array from CloneHelper.CloneArray and keeps the same start and count, so
            // the layout matches the source.
            buffer = CloneHelper.CloneArray(source.buffer);
            start = source.start;
            count = source.count;
        }

        public DequeBuffer<T> Clone() { return new DequeBuffer<T>(this); }

        object ICloneable.Clone() { return Clone(); }

        // IEquatable<DequeBuffer<T>>

        public bool Equals(DequeBuffer<T> other)
        {
            return Equals(other, null);
        }

        public bool Equals(DequeBuffer<T> other, IEqualityComparer<T> comparer)
        {
            // Equality compares count and items in logical order, while start and capacity are
            // ignored. Two buffers that wrap differently can therefore be equal.
            if (Count != other.Count) return false;
            // A null comparer falls back to the default equality of T.
            if (comparer == null) comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < count; i++)
            {
                if (!comparer.Equals(GetValueCore(i), other.GetValueCore(i))) return false;
            }
            return true;
        }

        // ISerializable.
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            T[] values;
            // When the array holds exactly the items in order, it is written as it is. Otherwise
            // ToArray writes an unwrapped copy of just the items.
            if (start == 0 && buffer != null && buffer.Length == count) values = buffer;
            else values = ToArray();
            info.AddValue(BufferName, values, typeof(T[]));
        }

        /// <summary>
        /// Deserialization adopts the stored array with ownership, so the buffer starts full, with
        /// capacity equal to the item count.
        /// </summary>
        private DequeBuffer(SerializationInfo info, StreamingContext context)
            : this(DeserializeBuffer(info), true)
        {
        }

        private const string BufferName = "buffer";

        private static T[] DeserializeBuffer(SerializationInfo info)
        {
            return (T[])info.GetValue(BufferName, typeof(T[]));
        }

        T IReadOnlyList<T>.this[int index] { get { return GetValue(index); } }

        T IIndexable<T>.this[int index] { get { return GetValue(index); } set { SetValue(index, value); } }

        T IList<T>.this[int index]
        {
            get { return GetValue(index); }
            set { SetValue(index, value); }
        }

        void IList<T>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        // Buffer Support

        private void EnsureEnoughCapacity(int additionalItems)
        {
            var capacity = Capacity;
            // required is how many new items exceed the free slots. Example: capacity 8 with 8
            // items and 1 to add gives required 1.
            var required = additionalItems - (capacity - count);
            if (required > 0)
            {
                // Rejects growth past int.MaxValue before the sum below can overflow.
                if (required > MaxCapacity - capacity) throw new ArgumentOutOfRangeException("capacity");
                if (capacity == 0)
                {
                    // From no storage, at least InitialCapacity is allocated. Example: adding 1
                    // item gives capacity 4.
                    SetCapacity(Math.Max(required, InitialCapacity));
                }
                else
                {
                    // multiply capacity by two until it is greater or equal to the required capacity.
                    // However, if this would results in overflow, use MaxCapacity.
                    SetCapacity(capacity + Math.Max(required, Math.Min(capacity, MaxCapacity - capacity)));
                }
            }
        }

        private void SetCapacity(int newCapacity)
        {
            // An unchanged size skips the reallocation, which also keeps the current wrap.
            if (newCapacity != Capacity) SetCapacityCore(newCapacity);
        }

        private void SetCapacityCore(int newCapacity)
        {
            T[] newBuffer = null;
            if (newCapacity != 0)
            {
                newBuffer = new T[newCapacity];
                // CopyTo writes the items in logical order, which is why start can reset to zero
                // below.
                CopyTo(newBuffer, 0);
            }
            buffer = newBuffer;
            start = 0;
        }

        // Buffer Properties

        private void IncrementPosition(ref int position, int value)
        {
            // Unsigned modulo wraps the position into the array. Example: length 8, position 6,
            // value 3 gives 1.
            position = unchecked((int)((uint)(position + value) % (uint)buffer.Length));
        }

        private void DecrementPosition(ref int position, int value)
        {
            // Adding the length first keeps the sum non-negative, provided value is at most the
            // array length. Example: length 8, position 1, value 3 gives 6.
            position = unchecked((int)((uint)(position - value + buffer.Length) % (uint)buffer.Length));
        }

        private int GetPosition(int index)
        {
            // Example: length 8, start 6, index 3 gives 9 % 8 = 1.
            return unchecked((int)((uint)(start + index) % (uint)buffer.Length));
        }

        private int GetIndex(int position)
        {
            var result = position - start;
            // Positions before start belong to the wrapped tail.
            if (result < 0) result += Capacity;
            return result;
        }

        private ref T GetValue(int index)
        {
            // The checked accessors validate the index; the Core variants assume it is valid.
            EnsureValidIndex(index, false);
            return ref GetValueCore(index);
        }

        private void SetValue(int index, T value)
        {
            EnsureValidIndex(index, false);
            SetValueCore(index, value);
        }

        private ref T GetValueCore(int index)
        {
            return ref buffer[GetPosition(index)];
        }

        private void SetValueCore(int index, T value)
        {
            buffer[GetPosition(index)] = value;
        }

        // Buffer Methods

        private void InsertValue(int index, T value)
        {
            // A one-slot gap is opened first and then filled.
            InsertBufferRange(index, 1);
            SetValueCore(index, value);
        }

        private void InsertValues(int index, IEnumerable<T> values)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));
            // The result of ExtractCount picks the strategy. A positive count reserves the whole
            // gap once and fills it in enumeration order, which relies on the enumeration yielding
            // that many items. A negative count inserts item by item, and zero adds nothing.
            var collectonCount = Algorithms.ExtractCount(values);
            if (collectonCount > 0)
            {
                InsertBufferRange(index, collectonCount);
                // The gap starts at this array position, and positions wrap as the loop advances.
                var position = GetPosition(index);
                foreach (var value in values)
                {
                    buffer[position] = value;
                    IncrementPosition(ref position, 1);
                }

            }
            else if (collectonCount < 0)
            {
                foreach (var value in values)
                {
                    // Each item goes after the previous one, so insertion order is preserved.
                    InsertValue(index++, value);
                }
            }
        }

        private void InsertValues(int index, DequeBuffer<T> values)
        {
            // Takes its count straight from the other buffer, so there is no separate count step.
            if (values.Count == 0) return;
            InsertBufferRange(index, values.Count);
            var position = GetPosition(index);
            foreach (var value in values)
            {
                buffer[position] = value;
                IncrementPosition(ref position, 1);
            }
        }

        private T RemoveValue(int index)
        {
            var value = GetValueCore(index);
            RemoveBufferRange(index, 1);
            return value;
        }

        private void InsertBufferRange(int index, int count)
        {
            // Any growth happens first and resets start, so the shifts below work on the final
            // array.
            EnsureEnoughCapacity(count);
            var headCount = index;
            var tailCount = this.count - index;
            // Shifts the smaller side of the insertion point. Example: 5 items, insert 2 at index
            // 1: headCount 1 < tailCount 4, so start moves back 2 and the single head item moves
            // from logical 2 to 0, leaving logical 1 and 2 open.
            if (headCount < tailCount)
            {
                DecrementPosition(ref start, count);
                // When we clear by shifting, we do not want to clear the original [item in the insertion position]
                // if the original item is counted as a shifted item. If we did, shifting would be self-defeating.
                // We prevent this from happening by doing a LeftShift rather thean a RightShift.
                ShiftLeftBufferRange(count, headCount, count, false);
            }
            else
            {
                // Otherwise the tail moves toward the back by count, into slots that are free
                // because capacity was ensured.
                ShiftRightBufferRange(index, tailCount, count, false);
            }
            // The gap slots still hold stale copies until the caller writes them.
            this.count += count;
        }

        private void RemoveBufferRange(int index, int count)
        {
            // Removing everything just clears and resets start.
            if (count == this.count)
            {
                Clear();
                return;
            }
            var headCount = index;
            var tailCount = this.count - (index + count);
            // Moves the smaller side over the gap. Example: 6 items, remove 2 at index 1:
            // headCount 1 < tailCount 3, so item 0 moves to logical 2, logical 0 and 1 are
            // cleared, and start advances by 2.
            if (headCount < tailCount)
            {
                ShiftRightBufferRange(0, headCount, count, true);
                IncrementPosition(ref start, count);
            }
            else
            {
                // Otherwise the tail moves toward the front over the gap, and the vacated end
                // slots are cleared.
                ShiftLeftBufferRange(index + count, tailCount, count, true);
            }
            this.count -= count;
        }

        private void ShiftRightBufferRange(int index, int count, int shift, bool clear)
        {
            // Positions are resolved through GetPosition, so index can run past Count into free or
            // wrapped slots.
            if (count > 0) CopyBufferRange(index, count, index + shift);
            // Clears shift slots starting at index, the front of the range that the move leaves
            // behind.
            if (clear) ClearBufferRange(index, shift);
        }

        private void ShiftLeftBufferRange(int index, int count, int shift, bool clear)
        {
            if (count > 0) CopyBufferRange(index, count, index - shift);
            // Clears the last shift slots measured back from the range's old end at index + count.
            if (clear) ClearBufferRange(index + (count - shift), shift);
        }

        private void CopyBufferRange(int index, int count, int destinationIndex)
        {
            var currentCount = count;
            // Note that there is no chance for an overlap across the wrap-boundary, because
            // the range is open in the direction in which it moves.
            if (destinationIndex < index)
            {
                // Moves toward the front copy from the first chunk to the last, so each source
                // chunk is read before a later destination reaches it.
                var position = GetPosition(index);
                var destinationPosition = GetPosition(destinationIndex);
                while (true)
                {
                    // Since the source and destination indexes are moving left,
                    // we must choose the greater of the the two to choose the correct available count.
                    var availableCount = Math.Min(currentCount, buffer.Length - Math.Max(position, destinationPosition));
                    // Each chunk stops where either side reaches the array end. Example: length 8,
                    // 4 items from position 6 to 4: first min(4, 8 - 6) = 2 items copy 6-7 to 4-5,
                    // then both sides wrap to positions 0 and 6 and the last 2 items copy 0-1 to
                    // 6-7.
                    CopyBufferBlock(position, buffer, destinationPosition, availableCount);
                    currentCount -= availableCount;
                    if (currentCount == 0) break;
                    // Move left - either or both source and destination will wrap.
                    IncrementPosition(ref position, availableCount);
                    IncrementPosition(ref destinationPosition, availableCount);
                }
            }
            else
            {
                // Moves toward the back start at the last item and work backward, so source items
                // are read before they are overwritten.
                var position = GetPosition(index + (count - 1));
                var destinationPosition = GetPosition(destinationIndex + (count - 1));
                while (true)
                {
                    // Since the source and destination indexes are moving right,
                    // we must choose the lesser of the two to choose the correct available count.
                    var availableCount = Math.Min(currentCount, Math.Min(position, destinationPosition) + 1);
                    // Each chunk ends at the current positions and stops where either side reaches
                    // position zero. Example: length 8, 3 items at positions 7, 0, 1 moving one
                    // slot: first min(3, min(1, 2) + 1) = 2 items copy 0-1 to 1-2, then position 7
                    // copies to 0.
                    CopyBufferBlock(position - availableCount + 1, buffer, destinationPosition - availableCount + 1, availableCount);
                    currentCount -= availableCount;
                    if (currentCount == 0) break;
                    // Move right - either or both source and destination will wrap.
                    DecrementPosition(ref position, availableCount);
                    DecrementPosition(ref destinationPosition, availableCount);
                }
            }
        }

        private void CopyBufferBlock(int position, T[] destinationBuffer, int destinationIndex, int count)
        {
            // A single item is assigned directly; a count of zero or less copies nothing.
            if (count == 1)
            {
                // Copy faster.
                destinationBuffer[destinationIndex] = buffer[position];
            }
            else if (count > 1)
            {
                // Array.Copy keeps source values intact when ranges in the same array overlap, so
                // overlap within one chunk is handled.
                Array.Copy(buffer, position, destinationBuffer, destinationIndex, count);
            }
        }

        private void ClearBufferRange(int index, int count)
        {
            var position = GetPosition(index);
            // A range that passes the array end is cleared in two parts.
            var headCount = buffer.Length - position;
            if (count <= headCount)
            {
                Array.Clear(buffer, position, count);
            }
            else
            {
                Array.Clear(buffer, position, headCount);
                Array.Clear(buffer, 0, count - headCount);
            }
        }

        private bool IsValidIndex(int index, bool forInsert)
        {
            // Example: with 3 items, indices 0-2 are valid for access, and 3 is also valid for
            // insert.
            return index >= 0 && (index < count || (forInsert && index == count));
        }

        private void EnsureValidIndex(int index, bool forInsert)
        {
            if (!IsValidIndex(index, forInsert)) throw new ArgumentOutOfRangeException("index");
        }

        private void EnsureValidRemoveCount(int count, int maxCount)
        {
            if (count < 0 || count > maxCount) throw new ArgumentOutOfRangeException("count");
        }

        private void EnsureNotEmpty()
        {
            // Shared by the front, back and removal members.
            if (count == 0) throw new InvalidOperationException("Dequeue is empty.");
        }

        /// <summary>
        /// Reads through its own copy of the buffer struct. It sees that copy's count and start but
        /// the shared array, and it has no change detection of its own.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private DequeBuffer<T> deque;
            private int index;
            private T current;

            internal Enumerator(DequeBuffer<T> deque)
            {
                this.deque = deque;
                index = 0;
                current = default(T);
            }

            public void Reset()
            {
                index = 0;
                current = default(T);
            }

            public void Dispose() { }

            public T Current { get { return current; } }

            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                if (index < deque.Count)
                {
                    // Uses the checked indexer and keeps a copy of the element.
                    current = deque[index++];
                    return true;
                }
                // Current resets to default once the enumeration ends.
                current = default(T);
                return false;
            }
        }
    }
}
