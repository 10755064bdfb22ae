/*
 * Keeps a sorted set in a DequeBuffer held in ascending comparer order, with no two items equal
 * under that comparer. Every lookup goes through Find, a binary search with Comparer. On a hit the
 * item is present; on a miss Put inserts at the index Find reported, which keeps the order.
 * Removal, front and back access and ranges forward to the deque with no checks of their own.
 * Comparer falls back to Comparer<T>.Default when none was given, which also covers a
 * default-constructed value.
 */
namespace VALNOTEC.Core.Collections {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;


	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public struct SortedSetBuffer<T>: ICountProvider, IReadOnlyList<T>, IList<T>, ICloneable, ICloneable<SortedSetBuffer<T>>, IEquatable<SortedSetBuffer<T>>, ICountedEnumerable<T>, IIndexable<T> {

		private DequeBuffer<T> buffer;
		/// <summary>
		/// May be null; read it only through Comparer.
		/// </summary>
		private IComparer<T> comparer;


		public SortedSetBuffer(IComparer<T> comparer): this(0, comparer) { }
		//
		public SortedSetBuffer(int capacity): this(capacity, null) { }
		//
		public SortedSetBuffer(int capacity, IComparer<T> comparer) {
			this.buffer = new DequeBuffer<T>(capacity);
			this.comparer = comparer;
		}
		//
		public SortedSetBuffer(IEnumerable<T> items): this(items, null) { }
		//
		public SortedSetBuffer(IEnumerable<T> items, IComparer<T> comparer): this(0, comparer) {
			// Sized as in SetBuffer: a positive count presizes, zero returns early, and anything
			// else enumerates without presizing.
			int knownCount = Algorithms.ExtractCount(items);
			if (knownCount > 0) {
				buffer.Capacity = knownCount;
			}
			if (knownCount == 0) {
				return;
			}
			foreach (var item in items) {
				// Each item is binary-searched and inserted, so unsorted input still ends sorted
				// and duplicates are dropped.
				Put(item);
			}
		}
		//
		public IComparer<T> Comparer { get { return comparer ?? Comparer<T>.Default; } }
		//
		public int Capacity { get { return buffer.Capacity; } set { buffer.Capacity = value; } }
		//
		public bool IsReadOnly { get { return false; } }
		//
		public int Count { get { return buffer.Count; } }
		//
		public int Add(T item) {
			int index;
			bool added = Put(item, out index);
			if (!added) {
				throw new DuplicateKeyException();
			}
			return index;
		}
		//
		public bool Put(T item) {
			int index;
			return Put(item, out index);
		}
		//
		public bool Put(T item, out int index) {
			// Example: deque [1, 3, 5] and item 4 miss, Find reports 2, and the insert gives [1,
			// 3, 4, 5]; item 3 hits and nothing changes.
			if (Find(item, out index)) {
				return false;
			}
			buffer.Insert(index, item);
			return true;
		}
		//
		public int Put(IEnumerable<T> items) {
			int addedCount = 0;
			foreach (var item in items) {
				if (Put(item)) {
					addedCount++;
				}
			}
			return addedCount;
		}
		//
		public int AddOrIndexOf(T item) {
			bool added;
			return AddOrIndexOf(item, out added);
		}
		//
		public int AddOrIndexOf(T item, out bool added) {
			int index;
			// The index comes from Put either way; added tells which case occurred.
			added = Put(item, out index);
			return index;
		}
		//
		public bool Contains(T item) {
			int index;
			return Find(item, out index);
		}
		//
		public bool DoesNotContain(T item) {
			return !Contains(item);
		}
		//
		public bool Remove(T item) {
			int index;
			if (!Find(item, out index)) {
				return false;
			}
			buffer.RemoveAt(index);
			return true;
		}
		//
		public void Clear() {
			buffer.Clear();
		}
		//
		public void EnsureCapacity(int minCapacity) {
			buffer.EnsureCapacity(minCapacity);
		}
		//
		public void TrimToSize() {
			buffer.TrimToSize();
		}
		//
		public void TrimExcess() {
			buffer.TrimExcess();
		}
		//
		public void TrimToZero() {
			buffer.TrimToZero();
		}
		//
		public int IndexOf(T item) {
			int index;
			// A miss becomes -1 so the insertion point Find computes is not returned as if it were
			// a match.
			if (!Find(item, out index)) {
				return -1;
			}
			return index;
		}
		//
		public T GetAt(int index) {
			// No validation here; range checks are left to the deque indexer.
			return buffer[index];
		}
		//
		public T GetAtFront() {
			return buffer.GetAtFront();
		}
		//
		public T GetAtBack() {
			return buffer.GetAtBack();
		}
		//
		public T RemoveAt(int index) {
			var item = buffer.RemoveAt(index);
			return item;
		}
		//
		public T RemoveFromFront() {
			var item = buffer.RemoveFromFront();
			return item;
		}
		//
		public T RemoveFromBack() {
			var item = buffer.RemoveFromBack();
			return item;
		}
		//
		public bool TryRemoveFromFront(out T item) {
			return buffer.TryRemoveFromFront(out item);
		}
		//
		public bool TryRemoveFromBack(out T item) {
			return buffer.TryRemoveFromBack(out item);
		}
		//
		public void RemoveRange(int index, int count) {
			// Range checking is left entirely to the deque.
			buffer.RemoveRange(index, count);
		}
		//
		public void RemoveRangeFromFront(int count) {
			buffer.RemoveRangeFromFront(count);
		}
		//
		public void RemoveRangeFromBack(int count) {
			buffer.RemoveRangeFromBack(count);
		}
		//
		public void CopyTo(T[] array, int arrayIndex) {
			buffer.CopyTo(array, arrayIndex);
		}
		//
		public T[] ToArray() {
			return buffer.ToArray();
		}
		//
		public static implicit operator SortedSetBuffer<T>(Null value) {
			// The default struct has a null comparer, so Comparer still yields the default
			// ordering.
			return new SortedSetBuffer<T>();
		}
		//
		public DequeBuffer<T>.Enumerator GetEnumerator() {
			return buffer.GetEnumerator();
		}
		//
		IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			return GetEnumerator();
		}
		//
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		//
		private SortedSetBuffer(SortedSetBuffer<T> source) {
			buffer = source.buffer.Clone();
			// The comparer reference is copied as is, not cloned.
			comparer = source.comparer;
		}
		//
		public SortedSetBuffer<T> Clone() {
			return new SortedSetBuffer<T>(this);
		}
		//
		object ICloneable.Clone() {
			return Clone();
		}
		//
		public bool Equals(SortedSetBuffer<T> other) {
			// Only the deques are compared; the comparers take no part.
			return buffer.Equals(other.buffer);
		}
		//
		void ICollection<T>.Add(T item) {
			Add(item);
		}
		//
		void IList<T>.Insert(int index, T item) {
			// Position is fixed by the comparer, so positional insert is refused.
			throw new NotSupportedException();
		}
		//
		T IList<T>.this[int index] {
			get {
				return GetAt(index);
			}
			set {
				throw new NotSupportedException();
			}
		}
		//
		void IList<T>.RemoveAt(int index) {
			RemoveAt(index);
		}
		//
		T IIndexable<T>.this[int index] {
			get {
				return GetAt(index);
			}
			set {
				throw new NotSupportedException();
			}
		}
		//
		T IReadOnlyList<T>.this[int index] {
			get { return GetAt(index); }
		}
		//
		private bool Find(T item, out int index) {
			// Comparer is read on every call, so a null field means Comparer<T>.Default.
			return buffer.BinarySearch(item, Comparer, out index);
		}
	}
}
