/*
 * Wraps a SortedSetBuffer in a reference type that tracks changes, with items kept in the order of
 * an IComparer rather than insertion order. Each public mutator forwards to the buffer and passes
 * whether the contents changed to BufferChanged, which bumps a version counter. The nested
 * Enumerator records that version and checks it on every MoveNext and Reset, throwing
 * InvalidOperationException once the set has changed; iteration itself runs over the buffer's
 * DequeBuffer enumerator. Positional reads and removals are supported, but there is no Sort, and
 * inserting or setting by index throws.
 */
namespace VALNOTEC.Core.Collections {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;


	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public sealed class SortedSet<T>: ICountProvider, IReadOnlyList<T>, IList<T>, ICloneable, ICloneable<SortedSet<T>>, IEquatable<SortedSet<T>>, ICountedEnumerable<T>, IIndexable<T> {

		private SortedSetBuffer<T> buffer;
		/// <summary>
		/// Bumped by BufferChanged on each reported change and compared by enumerators.
		/// </summary>
		private int version;


		public SortedSet(): this(0, null) { }
		//
		public SortedSet(IComparer<T> comparer): this(0, comparer) { }
		//
		public SortedSet(int capacity): this(capacity, null) { }
		//
		public SortedSet(int capacity, IComparer<T> comparer) {
			// A null comparer makes the buffer fall back to Comparer<T>.Default.
			buffer = new SortedSetBuffer<T>(capacity, comparer);
		}
		//
		public SortedSet(IEnumerable<T> items): this(items, null) { }
		//
		public SortedSet(IEnumerable<T> items, IComparer<T> comparer) {
			buffer = new SortedSetBuffer<T>(items, comparer);
		}
		//
		public IComparer<T> Comparer { get { return buffer.Comparer; } }
		//
		public int Capacity { get { return buffer.Capacity; } set { buffer.Capacity = value; } }
		//
		public bool IsReadOnly { get { return false; } }
		//
		public int Count { get { return buffer.Count; } }
		//
		public int Add(T item) {
			var index = buffer.Add(item);
			// SortedSetBuffer.Add throws DuplicateKeyException on a duplicate, so reaching here
			// means the item was inserted.
			BufferChanged(true);
			return index;
		}
		//
		public bool Put(T item) {
			return BufferChanged(buffer.Put(item));
		}
		//
		public bool Put(T item, out int index) {
			return BufferChanged(buffer.Put(item, out index));
		}
		//
		public int Put(IEnumerable<T> items) {
			var addedCount = buffer.Put(items);
			// Input made only of items already present adds nothing and leaves the version as it
			// was.
			BufferChanged(addedCount != 0);
			return addedCount;
		}
		//
		public int AddOrIndexOf(T item) {
			bool added;
			return AddOrIndexOf(item, out added);
		}
		//
		public int AddOrIndexOf(T item, out bool added) {
			// The index is the one Find reported, whether or not the item was inserted; only an
			// insert bumps the version.
			var index = buffer.AddOrIndexOf(item, out added);
			BufferChanged(added);
			return index;
		}
		//
		public bool Contains(T item) {
			return buffer.Contains(item);
		}
		//
		public bool DoesNotContain(T item) {
			return buffer.DoesNotContain(item);
		}
		//
		public bool Remove(T item) {
			return BufferChanged(buffer.Remove(item));
		}
		//
		public void Clear() {
			// Read before clearing, since Count is zero afterward.
			var changed = buffer.Count != 0;
			buffer.Clear();
			BufferChanged(changed);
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
			// Only a set that held items counts as changed.
			var changed = buffer.Count != 0;
			buffer.TrimToZero();
			BufferChanged(changed);
		}
		//
		public int IndexOf(T item) {
			return buffer.IndexOf(item);
		}
		//
		public T GetAt(int index) {
			return buffer.GetAt(index);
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
			// Reached only if the buffer's removal returned, so an item was taken out.
			BufferChanged(true);
			return item;
		}
		//
		public T RemoveFromFront() {
			var item = buffer.RemoveFromFront();
			BufferChanged(true);
			return item;
		}
		//
		public T RemoveFromBack() {
			var item = buffer.RemoveFromBack();
			BufferChanged(true);
			return item;
		}
		//
		public bool TryRemoveFromFront(out T item) {
			return BufferChanged(buffer.TryRemoveFromFront(out item));
		}
		//
		public bool TryRemoveFromBack(out T item) {
			return BufferChanged(buffer.TryRemoveFromBack(out item));
		}
		//
		public void RemoveRange(int index, int count) {
			buffer.RemoveRange(index, count);
			// A zero count removes nothing, so the version stays.
			BufferChanged(count != 0);
		}
		//
		public void RemoveRangeFromFront(int count) {
			buffer.RemoveRangeFromFront(count);
			BufferChanged(count != 0);
		}
		//
		public void RemoveRangeFromBack(int count) {
			buffer.RemoveRangeFromBack(count);
			BufferChanged(count != 0);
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
		private SortedSet(SortedSet<T> source) {
			// Clones only the buffer; the version restarts at 0 in the copy.
			buffer = source.buffer.Clone();
		}
		//
		public SortedSet<T> Clone() {
			return new SortedSet<T>(this);
		}
		//
		object ICloneable.Clone() {
			return Clone();
		}
		//
		public bool Equals(SortedSet<T> other) {
			if (other == null) {
				return false;
			}
			// The same instance is equal without comparing the items.
			if ((object)other == (object)this) {
				return true;
			}
			return buffer.Equals(other.buffer);
		}
		//
		void ICollection<T>.Add(T item) {
			Add(item);
		}
		//
		void IList<T>.Insert(int index, T item) {
			// Position follows from the comparer, so placing an item at a caller-chosen index is
			// refused.
			throw new NotSupportedException();
		}
		//
		T IList<T>.this[int index] {
			get {
				return buffer.GetAt(index);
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
				return buffer.GetAt(index);
			}
			set {
				throw new NotSupportedException();
			}
		}
		//
		T IReadOnlyList<T>.this[int index] {
			get { return buffer.GetAt(index); }
		}
		//
		private bool BufferChanged(bool changed) {
			// Returns its argument so callers such as Put and Remove forward the buffer's result
			// in one expression.
			if (changed) {
				version++;
			}
			return changed;
		}
		//
		public struct Enumerator: IEnumerator<T> {
			//
			private SortedSet<T> target;
			private int version;
			/// <summary>
			/// SortedSetBuffer hands out its deque's enumerator directly, so this wraps that type.
			/// </summary>
			private DequeBuffer<T>.Enumerator enumerator;
			//
			internal Enumerator(SortedSet<T> target) {
				this.target = target;
				this.version = target.version;
				this.enumerator = target.buffer.GetEnumerator();
			}
			//
			public void Reset() {
				CheckVersion();
				enumerator.Reset();
			}
			//
			public T Current {
				// No version check here; only MoveNext and Reset detect a change.
				get { return enumerator.Current; }
			}
			//
			object System.Collections.IEnumerator.Current {
				get { return Current; }
			}
			//
			public bool MoveNext() {
				CheckVersion();
				return enumerator.MoveNext();
			}
			//
			public void Dispose() {
				enumerator.Dispose();
			}
			//
			private void CheckVersion() {
				if (version != target.version) {
					throw new InvalidOperationException("Invalid enumerator version");
				}
			}
		}
	}
}
