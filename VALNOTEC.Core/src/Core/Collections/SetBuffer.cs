/*
 * Implements an indexed set as a struct over a HashListBuffer in which each item is its own key,
 * so every item has both a hash lookup and a position. Adding goes through buffer.Add, which
 * reports whether the item was new. Add turns a duplicate into DuplicateKeyException, while Put
 * and AddOrIndexOf report it as a result. Positional reads and removals check the index or
 * emptiness first and then go through CoreRemoveAt or CoreRemoveRange. The nested Enumerator walks
 * positions 0 to Count - 1 with no change detection; Set wraps it to add that.
 */
namespace VALNOTEC.Core.Collections {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;


	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public struct SetBuffer<T>: ICountProvider, IReadOnlyList<T>, IList<T>, ICloneable, ICloneable<SetBuffer<T>>, IEquatable<SetBuffer<T>>, ICountedEnumerable<T>, IIndexable<T> {

		private HashListBuffer<T, T> buffer;


		public SetBuffer(): this(0, null) { }
		//
		public SetBuffer(IEqualityComparer<T> comparer): this(0, comparer) { }
		//
		public SetBuffer(int capacity): this(capacity, null) { }
		//
		public SetBuffer(int capacity, IEqualityComparer<T> comparer) {
			// Mappers.ToSelf makes each item its own key, so the comparer passed here, or null,
			// governs both membership and lookup.
			buffer = new HashListBuffer<T, T>(capacity, Mappers.ToSelf<T>(), comparer);
		}
		//
		public SetBuffer(IEnumerable<T> items): this(items, null) { }
		//
		public SetBuffer(IEnumerable<T> items, IEqualityComparer<T> comparer): this(0, comparer) {
			// A positive count presizes the storage and zero returns without enumerating; any
			// other result falls through to the loop without presizing.
			int knownCount = Algorithms.ExtractCount(items);
			if (knownCount > 0) {
				buffer.Capacity = knownCount;
			}
			if (knownCount == 0) {
				return;
			}
			foreach (var item in items) {
				// Put, not Add, so duplicates in the input are dropped silently: items 1, 2, 1
				// give a set of two.
				Put(item);
			}
		}
		//
		public IEqualityComparer<T> Comparer { get { return buffer.KeyComparer; } }
		//
		public int Capacity { get { return buffer.Capacity; } set { buffer.Capacity = value; } }
		//
		public bool IsReadOnly { get { return false; } }
		//
		public int Count { get { return buffer.Count; } }
		//
		public int Add(T item) {
			int index;
			if (!buffer.Add(item, out index)) {
				throw new DuplicateKeyException();
			}
			return index;
		}
		//
		public bool Put(T item) {
			return buffer.Add(item);
		}
		//
		public bool Put(T item, out int index) {
			return buffer.Add(item, out index);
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
			int index;
			// The added flag is discarded; the index is whatever buffer.Add reports, whether or
			// not it added the item.
			buffer.Add(item, out index);
			return index;
		}
		//
		public int AddOrIndexOf(T item, out bool added) {
			int index;
			added = buffer.Add(item, out index);
			return index;
		}
		//
		public bool Contains(T item) {
			// FindItem signals a miss with a negative index.
			return buffer.FindItem(item) >= 0;
		}
		//
		public bool DoesNotContain(T item) {
			return !Contains(item);
		}
		//
		public bool Remove(T item) {
			int index = buffer.FindItem(item);
			if (index < 0) {
				return false;
			}
			buffer.RemoveItem(index);
			return true;
		}
		//
		public void Clear() {
			buffer.Clear();
		}
		//
		public void Sort(IComparer<T> comparer) {
			buffer.Sort(comparer);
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
			return buffer.FindItem(item);
		}
		//
		public T GetAt(int index) {
			// A bad index throws IndexOutOfRangeException rather than ArgumentOutOfRangeException.
			EnsureValidIndex(index);
			return buffer[index];
		}
		//
		public T GetAtFront() {
			EnsureNotEmpty();
			return buffer[0];
		}
		//
		public T GetAtBack() {
			EnsureNotEmpty();
			return buffer[Count - 1];
		}
		//
		public T RemoveAt(int index) {
			EnsureValidIndex(index);
			return CoreRemoveAt(index);
		}
		//
		public T RemoveFromFront() {
			EnsureNotEmpty();
			return CoreRemoveAt(0);
		}
		//
		public T RemoveFromBack() {
			EnsureNotEmpty();
			return CoreRemoveAt(Count - 1);
		}
		//
		public bool TryRemoveFromFront(out T item) {
			if (Count == 0) {
				item = default(T);
				return false;
			}
			item = CoreRemoveAt(0);
			return true;
		}
		//
		public bool TryRemoveFromBack(out T item) {
			// On an empty set this is -1, which doubles as the emptiness test.
			int index = Count - 1;
			if (index < 0) {
				item = default(T);
				return false;
			}
			item = CoreRemoveAt(index);
			return true;
		}
		//
		public void RemoveRange(int index, int count) {
			// index must name an existing item even when count is 0, so RemoveRange(Count, 0)
			// throws; count may then reach at most the end, e.g. Count 5 and index 3 allow 0 to 2.
			EnsureValidIndex(index);
			EnsureValidRemoveCount(count, Count - index);
			CoreRemoveRange(index, count);
		}
		//
		public void RemoveRangeFromFront(int count) {
			EnsureValidRemoveCount(count, Count);
			CoreRemoveRange(0, count);
		}
		//
		public void RemoveRangeFromBack(int count) {
			EnsureValidRemoveCount(count, Count);
			// Takes the last count positions: Count 5 and count 2 remove positions 3 and 4.
			CoreRemoveRange(Count - count, count);
		}
		//
		public void CopyTo(T[] array, int arrayIndex) {
			// Fills by enumeration, so the array receives items in position order; there is no
			// bounds check here, so a short array fails on the element write.
			foreach (var item in this) {
				array[arrayIndex++] = item;
			}
		}
		//
		public T[] ToArray() {
			var array = new T[Count];
			CopyTo(array, 0);
			return array;
		}
		//
		public static implicit operator SetBuffer<T>(Null value) {
			// A Null value converts to an empty buffer with capacity 0 and no comparer.
			return new SetBuffer<T>();
		}
		//
		public Enumerator GetEnumerator() {
			return new Enumerator(this);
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
		private SetBuffer(SetBuffer<T> source) {
			buffer = source.buffer.Clone();
		}
		//
		public SetBuffer<T> Clone() {
			return new SetBuffer<T>(this);
		}
		//
		object ICloneable.Clone() {
			return Clone();
		}
		//
		public bool Equals(SetBuffer<T> other) {
			// Counts must match, then every item of other must be found here, tested with this
			// buffer's comparer; order plays no part, so {1, 2} equals {2, 1}.
			if (Count != other.Count) {
				return false;
			}
			foreach (var item in other) {
				if (!Contains(item)) {
					return false;
				}
			}
			return true;
		}
		//
		void ICollection<T>.Add(T item) {
			Add(item);
		}
		//
		void IList<T>.Insert(int index, T item) {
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
		private void EnsureValidIndex(int index) {
			// The range check is done by ContainsItem on the position.
			if (!buffer.ContainsItem(index)) {
				throw new IndexOutOfRangeException();
			}
		}
		//
		private void EnsureValidRemoveCount(int count, int maxCount) {
			if (count < 0 || count > maxCount) {
				throw new ArgumentOutOfRangeException("count");
			}
		}
		//
		private void EnsureNotEmpty() {
			if (Count == 0) {
				throw new InvalidOperationException("Set is empty.");
			}
		}
		//
		private T CoreRemoveAt(int index) {
			// Read before removal so the item can be returned.
			var item = buffer[index];
			buffer.RemoveItem(index);
			return item;
		}
		//
		private void CoreRemoveRange(int index, int count) {
			// Removes from the last position of the range down to index, e.g. index 2 and count 3
			// remove 4, then 3, then 2, so each removal happens at or above the positions still
			// pending; a zero count runs no iterations.
			for (int position = index + count - 1; position >= index; position--) {
				buffer.RemoveItem(position);
			}
		}
		//
		public struct Enumerator: IEnumerator<T> {
			//
			private HashListBuffer<T, T> buffer;
			/// <summary>
			/// -1 before the first MoveNext, Count or beyond once finished.
			/// </summary>
			private int position;
			private T current;
			//
			internal Enumerator(SetBuffer<T> target) {
				// Zeroes every field first, since a struct constructor must assign all of them
				// before it can call Reset.
				this = new Enumerator();
				this.buffer = target.buffer;
				Reset();
			}
			//
			public void Reset() {
				position = -1;
				current = default(T);
			}
			//
			public T Current {
				get { return current; }
			}
			//
			object System.Collections.IEnumerator.Current {
				get { return Current; }
			}
			//
			public bool MoveNext() {
				// Pre-increments, so the first call reads position 0; past the end Current goes
				// back to default.
				if (++position < buffer.Count) {
					current = buffer[position];
					return true;
				}
				current = default(T);
				return false;
			}
			//
			public void Dispose() { }
		}
	}
}
