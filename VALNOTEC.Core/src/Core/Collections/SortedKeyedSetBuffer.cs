/*
 * Keeps items in a DequeBuffer sorted by a key taken from each item through an IMapper, with at
 * most one item per key. Every key lookup goes through Find, a binary search. Put inserts at the
 * index Find reports, so insertion keeps the order without a later sort. Index-based reads and
 * removals pass straight to the buffer, since removing any element leaves the rest sorted. The
 * only write by index is SetAt, which refuses a key change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core.Collections {
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public struct SortedKeyedSetBuffer<TKey, TItem>
        : ICountProvider
        , IReadOnlyList<TItem>
        , IList<TItem>
        , ICloneable<SortedKeyedSetBuffer<TKey, TItem>>
        , IEquatable<SortedKeyedSetBuffer<TKey, TItem>>
        , ICountedEnumerable<TItem>
        , IIndexable<TItem>
    {
        /// <summary>
        /// Items stay in ascending key order under keyComparer. Put and SetAt both keep that order,
        /// which the binary search in Find needs.
        /// </summary>
        private DequeBuffer<TItem> buffer;
        private IMapper<TItem, TKey> keyExtractor;
        private IComparer<TKey> keyComparer;

        public SortedKeyedSetBuffer(IMapper<TItem, TKey> keyExtractor)
            : this(0, keyExtractor) { }

        public SortedKeyedSetBuffer(IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer)
            : this(0, keyExtractor, keyComparer) { }

        public SortedKeyedSetBuffer(int capacity, IMapper<TItem, TKey> keyExtractor)
            : this(capacity, keyExtractor, null) { }

        /// <summary>
        /// capacity must be zero or more and keyExtractor must be non-null. A null keyComparer
        /// falls back to Comparer&lt;TKey&gt;.Default, so keyComparer is null only in a default
        /// value.
        /// </summary>
        public SortedKeyedSetBuffer(int capacity, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer) {
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity");
            if (keyExtractor == null)
                throw new ArgumentNullException("keyExtractor");
            this.buffer = new DequeBuffer<TItem>(capacity);
            this.keyExtractor = keyExtractor;
            this.keyComparer = keyComparer ?? Comparer<TKey>.Default;
        }

        public SortedKeyedSetBuffer(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor)
            : this(items, keyExtractor, null) { }

        public SortedKeyedSetBuffer(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer)
            : this(0, keyExtractor, keyComparer) {

            // A positive count presets capacity, and a count of zero skips enumeration. Any other
            // count still enumerates, without the preset. Each item goes through Add, so unsorted
            // input ends up sorted and a repeated key throws DuplicateKeyException.
            var count = Algorithms.ExtractCount(items);
            if (count > 0)
                this.buffer.Capacity = count;
            if (count != 0) {
                foreach (var item in items)
                    this.Add(item);
            }
        }

        public IMapper<TItem, TKey> KeyExtractor {
            get { return this.keyExtractor; }
        }

        public IComparer<TKey> KeyComparer {
            get { return this.keyComparer; }
        }

        public int Capacity {
            get { return this.buffer.Capacity; }
            set { this.buffer.Capacity = value; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public int Count {
            get { return this.buffer.Count; }
        }

        /// <summary>
        /// Returns the slot where the item landed, or throws DuplicateKeyException when an item
        /// with an equal key is stored; Put is the non-throwing form.
        /// </summary>
        public int Add(TItem item) {
            int index;
            if (!this.Put(item, out index))
                throw new DuplicateKeyException();
            return index;
        }

        public bool Put(TItem item) {
            int index;
            return this.Put(item, out index);
        }

        /// <summary>
        /// Insert uses the index left by a failed Find, so Find must report the slot where the key
        /// belongs. Example: with keys 10, 20, 30, key 25 belongs at index 2, giving 10, 20, 25,
        /// 30. When the key is present, index is the stored item's slot and nothing changes.
        /// </summary>
        public bool Put(TItem item, out int index) {
            if (this.Find(this.ExtractKey(item), out index))
                return false;

            this.buffer.Insert(index, item);
            return true;
        }

        public int AddOrIndexOf(TItem item) {
            bool added;
            return this.AddOrIndexOf(item, out added);
        }

        /// <summary>
        /// The returned index is the new item's slot when added is true. Otherwise it is the slot
        /// of the stored item holding the same key.
        /// </summary>
        public int AddOrIndexOf(TItem item, out bool added) {
            int index;
            added = this.Put(item, out index);
            return index;
        }

        public bool Contains(TKey key) {
            int index;
            return this.Find(key, out index);
        }

        public TItem this[TKey key] {
            get {
                int index;
                if (!this.Find(key, out index))
                    throw new KeyNotFoundException();
                return buffer[index];
            }
        }

        public bool TryGetItem(TKey key, out TItem item) {
            int index;
            if (!this.Find(key, out index)) {
                item = default(TItem);
                return false;
            }

            item = buffer[index];
            return true;
        }

        public bool Remove(TKey key) {
            int index;
            if (!this.Find(key, out index))
                return false;

            this.buffer.RemoveAt(index);
            return true;
        }

        public bool Remove(TKey key, out TItem removedItem) {
            int index;
            if (!this.Find(key, out index)) {
                removedItem = default(TItem);
                return false;
            } else {
                removedItem = this.buffer.RemoveAt(index);
                return true;
            }
        }

        public void Clear() {
            this.buffer.Clear();
        }

        public void EnsureCapacity(int minCapacity) {
            this.buffer.EnsureCapacity(minCapacity);
        }

        public void TrimToSize() {
            this.buffer.TrimToSize();
        }

        public void TrimExcess() {
            this.buffer.TrimExcess();
        }

        public void TrimToZero() {
            this.buffer.TrimToZero();
        }

        public int IndexOf(TKey key) {
            int index;
            if (!this.Find(key, out index))
                return -1;
            return index;
        }

        /// <summary>
        /// buffer is passed by ref, so the search works on this field itself; index is meaningful
        /// in both outcomes.
        /// </summary>
        public bool Find(TKey key, out int index) {
            return Algorithms.Core.BinarySearchByKey(ref this.buffer, key, this.keyExtractor, this.keyComparer, out index);
        }

        public TItem GetAt(int index) {
            return buffer[index];
        }

        /// <summary>
        /// The new item's key must compare equal to the current one, or InvalidOperationException
        /// is thrown; this keeps order and uniqueness intact. Example: replacing an item keyed 20
        /// with another keyed 20 succeeds, while one keyed 21 throws.
        /// </summary>
        public void SetAt(int index, TItem item) {
            if (this.keyComparer.Compare(this.ExtractKey(buffer[index]), this.ExtractKey(item)) != 0)
                throw new InvalidOperationException();
            buffer[index] = item;
        }

        public TItem GetAtFront() {
            return this.buffer.GetAtFront();
        }

        public TItem GetAtBack() {
            return this.buffer.GetAtBack();
        }

        public TItem RemoveAt(int index) {
            return this.buffer.RemoveAt(index);
        }

        public TItem RemoveFromFront() {
            return this.buffer.RemoveFromFront();
        }

        public TItem RemoveFromBack() {
            return this.buffer.RemoveFromBack();
        }

        public bool TryRemoveFromFront(out TItem item) {
            return this.buffer.TryRemoveFromFront(out item);
        }

        public bool TryRemoveFromBack(out TItem item) {
            return this.buffer.TryRemoveFromBack(out item);
        }

        public void RemoveRange(int index, int count) {
            this.buffer.RemoveRange(index, count);
        }

        public void RemoveRangeFromFront(int count) {
            this.buffer.RemoveRangeFromFront(count);
        }

        public void RemoveRangeFromBack(int count) {
            this.buffer.RemoveRangeFromBack(count);
        }

        public void CopyTo(TItem[] array, int arrayIndex) {
            this.buffer.CopyTo(array, arrayIndex);
        }

        public TItem[] ToArray() {
            return this.buffer.ToArray();
        }

        /// <summary>
        /// Gives the default value, whose keyExtractor and keyComparer are null.
        /// </summary>
        public static implicit operator SortedKeyedSetBuffer<TKey, TItem>(Null value) {
            return default(SortedKeyedSetBuffer<TKey, TItem>);
        }


        public DequeBuffer<TItem>.Enumerator GetEnumerator() {
            return this.buffer.GetEnumerator();
        }

        IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator() {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Backs Clone: the buffer is cloned, while the extractor and comparer are shared with the
        /// source by reference.
        /// </summary>
        private SortedKeyedSetBuffer(SortedKeyedSetBuffer<TKey, TItem> source) {
            this.buffer = source.buffer.Clone();
            this.keyExtractor = source.keyExtractor;
            this.keyComparer = source.keyComparer;
        }

        public SortedKeyedSetBuffer<TKey, TItem> Clone() {
            return new SortedKeyedSetBuffer<TKey, TItem>(this);
        }

        object ICloneable.Clone() {
            return this.Clone();
        }

        /// <summary>
        /// Only the buffers take part, so the extractor and comparer are ignored.
        /// </summary>
        public bool Equals(SortedKeyedSetBuffer<TKey, TItem> other) {
            return this.buffer.Equals(other.buffer);
        }

        void ICollection<TItem>.Add(TItem item) {
            this.Add(item);
        }

        bool ICollection<TItem>.Contains(TItem item) {
            return this.ContainsItem(item);
        }

        bool ICollection<TItem>.Remove(TItem item) {
            return this.RemoveItem(item);
        }

        int IList<TItem>.IndexOf(TItem item) {
            return this.FindItem(item);
        }

        /// <summary>
        /// An item's position follows from its key, so insertion at a chosen index is refused; Add
        /// or Put place items.
        /// </summary>
        void IList<TItem>.Insert(int index, TItem item) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// IList writes go to SetAt and need an unchanged key, while the IIndexable setter throws
        /// on any write.
        /// </summary>
        TItem IList<TItem>.this[int index] {
            get { return this.GetAt(index); }
            set { this.SetAt(index, value); }
        }

        void IList<TItem>.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        TItem IIndexable<TItem>.this[int index] {
            get { return this.GetAt(index); }
            set { throw new NotSupportedException(); }
        }

        TItem IReadOnlyList<TItem>.this[int index] {
            get { return this.GetAt(index); }
        }

        internal bool ContainsItem(TItem item) {
            return this.FindItem(item) >= 0;
        }

        internal bool RemoveItem(TItem item) {
            var index = this.FindItem(item);
            if (index < 0)
                return false;
            this.buffer.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// A null item gives -1 before any key is extracted. Otherwise the key must be found and
        /// the stored item must equal this one under EqualityComparer&lt;TItem&gt;.Default. A
        /// different item with the same key therefore counts as absent.
        /// </summary>
        internal int FindItem(TItem item) {
            if ((object)item == null)
                return -1;
            int index;
            if (!this.Find(this.ExtractKey(item), out index)
                || !EqualityComparer<TItem>.Default.Equals(item, buffer[index]))
                return -1;
            return index;
        }

        private TKey ExtractKey(TItem item) {
            return this.keyExtractor.Map(item);
        }
    }
}
