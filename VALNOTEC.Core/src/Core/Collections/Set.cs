/*
 * Wraps a SetBuffer in a reference type that tracks changes. Each public mutator forwards to the
 * buffer, then passes whether the contents changed to BufferChanged, which bumps a version
 * counter. The nested Enumerator records that version when it is created and checks it on every
 * MoveNext and Reset, so a change made through this Set after iteration starts throws
 * InvalidOperationException. Reads, EnsureCapacity, TrimToSize, TrimExcess and the Capacity setter
 * leave the counter alone. Positional reads and removals are exposed, but inserting or setting by
 * index throws NotSupportedException.
 */
namespace VALNOTEC.Core.Collections {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;


	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public sealed class Set<T>: ICountProvider, IReadOnlyList<T>, IList<T>, ICloneable, ICloneable<Set<T>>, IEquatable<Set<T>>, ICountedEnumerable<T>, IIndexable<T> {

		private SetBuffer<T> buffer;
		/// <summary>
		/// Incremented by BufferChanged whenever an operation reports a change; enumerators compare
		/// their snapshot against it to detect modification during iteration.
		/// </summary>
		private int version;


		public Set(): this(0, null) { }
		//
		public Set(IEqualityComparer<T> comparer): this(0, comparer) { }
		//
		public Set(int capacity): this(capacity, null) { }
		//
		public Set(int capacity, IEqualityComparer<T> comparer) {
			buffer = new SetBuffer<T>(capacity, comparer);
		}
		//
		public Set(IEnumerable<T> items): this(items, null) { }
		//
		public Set(IEnumerable<T> items, IEqualityComparer<T> comparer) {
			buffer = new SetBuffer<T>(items, comparer);
		}
		//
		public IEqualityComparer<T> Comparer { get { return buffer.Comparer; } }
		//
		public int Capacity { get { return buffer.Capacity; } set { buffer.Capacity = value; } }
		//
		public bool IsReadOnly { get { return false; } }
		//
		public int Count { get { return buffer.Count; } }
		//
		public int Add(T item) {
			var index = buffer.Add(item);
			// SetBuffer.Add throws DuplicateKeyException on a duplicate, so reaching this line
			// always means an item was added.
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
			// A batch that adds nothing, such as one holding only items already present, leaves
			// the version unchanged.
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
			// The index comes back whether or not the item was new; only a real addition bumps the
			// version.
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
			// Captured before clearing because Count is zero afterward; clearing an already empty
			// set does not invalidate live enumerators.
			var changed = buffer.Count != 0;
			buffer.Clear();
			BufferChanged(changed);
		}
		//
		public void Sort(IComparer<T> comparer) {
			// With zero or one item sorting cannot reorder anything, so return before the version
			// is bumped.
			if (Count < 2) {
				return;
			}
			buffer.Sort(comparer);
			BufferChanged(true);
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
			// Same reasoning as Clear: only a set that held items counts as changed.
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
			// The buffer throws on an invalid index before this line, so the version moves only
			// when an item was actually removed.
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
			// Reached only after the buffer accepted the range; a zero count removes nothing and
			// keeps the version.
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
		private Set(Set<T> source) {
			// Only the buffer's state is carried over through its Clone; the copy's version starts
			// at 0 whatever the source's was.
			buffer = source.buffer.Clone();
		}
		//
		public Set<T> Clone() {
			return new Set<T>(this);
		}
		//
		object ICloneable.Clone() {
			return Clone();
		}
		//
		public bool Equals(Set<T> other) {
			if (other == null) {
				return false;
			}
			// The same instance is equal without touching the items; otherwise SetBuffer.Equals
			// decides, and it ignores order.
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
			// Items go only where the buffer places them, so inserting at a caller-chosen index is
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
			// Returns its argument so a buffer result can pass through in one expression; for
			// example, Put returns true and bumps the version only when the item was new.
			if (changed) {
				version++;
			}
			return changed;
		}
		//
		public struct Enumerator: IEnumerator<T> {
			//
			private Set<T> target;
			/// <summary>
			/// Version of the target at the moment this enumerator was created.
			/// </summary>
			private int version;
			private SetBuffer<T>.Enumerator enumerator;
			//
			internal Enumerator(Set<T> target) {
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
				// Current does not check the version, so after a change it still returns the last
				// item read; only MoveNext and Reset throw.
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
