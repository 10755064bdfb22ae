/*
 * Implements the storage side of the keyed set as a value type around a HashListBuffer. Items keep
 * an index order, and each item's key, taken by the configured IMapper, is looked up to a single
 * index. Key lookups go through the inner FindItem and return a negative index when the key is
 * absent. Whole-item lookups first extract the key and then require the stored item to equal the
 * given one. Add throws when the inner buffer does not insert, while Put and AddOrIndexOf report
 * it; index-based removals validate their arguments before the Core helpers remove entries. It
 * keeps no version number; KeyedSet supplies that.
 */
namespace VALNOTEC.Core.Collections
{
    using VALNOTEC.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public struct KeyedSetBuffer<TKey, TItem> : ICountProvider, IReadOnlyList<TItem>, IList<TItem>, ICloneable<KeyedSetBuffer<TKey, TItem>>, IEquatable<KeyedSetBuffer<TKey, TItem>>, ICountedEnumerable<TItem>, IIndexable<TItem>
    {
        private HashListBuffer<TItem, TKey> buffer;

        public KeyedSetBuffer(IMapper<TItem, TKey> keyExtractor)
            : this(0, keyExtractor)
        {
        }

        public KeyedSetBuffer(IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
            : this(0, keyExtractor, keyComparer)
        {
        }

        public KeyedSetBuffer(int capacity, IMapper<TItem, TKey> keyExtractor)
            : this(capacity, keyExtractor, null)
        {
        }

        public KeyedSetBuffer(int capacity, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
        {            
            if(capacity < 0) {
                throw new ArgumentOutOfRangeException("capacity");
            }
            buffer = new HashListBuffer<TItem, TKey>(capacity, keyExtractor, keyComparer);
        }

        public KeyedSetBuffer(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor)
            : this(items, keyExtractor, null)
        {
        }

        /// <summary>
        /// Chains to the capacity constructor first so the inner buffer exists before items are
        /// added. A positive count from ExtractCount presizes the buffer. Any nonzero result,
        /// including a negative one, still enumerates the items, while zero skips enumeration
        /// entirely. Items go through Add, so a duplicate key throws DuplicateKeyException part way
        /// through.
        /// </summary>
        public KeyedSetBuffer(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
            : this(0, keyExtractor, keyComparer)
        {
            int count = Algorithms.ExtractCount(items);
            if(count > 0) {
                buffer.Capacity = count;
            }
            if(count != 0) {
                foreach(var item in items) {
                    this.Add(item);
                }
            }
        }

        public IMapper<TItem, TKey> KeyExtractor {
            get {
                return buffer.KeyExtractor;
            }
        }

        public IEqualityComparer<TKey> KeyComparer {
            get {
                return buffer.KeyComparer;
            }
        }

        public int Capacity {
            get {
                return buffer.Capacity;
            }
            set {
                buffer.Capacity = value;
            }
        }
        
        public bool IsReadOnly {
            get {
                return false;
            }
        }
        
        public int Count {
            get {
                return buffer.Count;
            }
        }

        /// <summary>
        /// A false result from the inner Add, meaning the item was not inserted, is turned into
        /// DuplicateKeyException here instead of being returned.
        /// </summary>
        public int Add(TItem item)
        {
            int addedIndex;
            if(!buffer.Add(item, out addedIndex)) {
                throw new DuplicateKeyException();
            }
            return addedIndex;
        }

        public bool Put(TItem item)
        {
            return buffer.Add(item);
        }

        public bool Put(TItem item, out int index)
        {
            return buffer.Add(item, out index);
        }

        /// <summary>
        /// Counts only the items actually added. Example: if Put accepts keys A and B and then
        /// refuses the second A, the result is 2.
        /// </summary>
        public int Put(IEnumerable<TItem> items)
        {
            var count = 0;
            foreach(var item in items) {
                if(this.Put(item)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the index the inner Add reports through its out parameter, whether or not an
        /// insertion happened.
        /// </summary>
        public int AddOrIndexOf(TItem item)
        {
            int index;
            buffer.Add(item, out index);
            return index;
        }

        public int AddOrIndexOf(TItem item, out bool added)
        {
            int index;
            added = buffer.Add(item, out index);
            return index;
        }

        public bool Contains(TKey key)
        {
            return buffer.FindItem(key) >= 0;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key; TryGetItem is the non-throwing form.
        /// </summary>
        public TItem this[TKey key] {
            get {
                var index = buffer.FindItem(key);
                if(index < 0) {
                    throw new KeyNotFoundException();
                }
                return buffer[index];
            }
        }
        
        public bool TryGetItem(TKey key, out TItem item)
        {
            var index = buffer.FindItem(key);
            if(index < 0) {
                item = default(TItem);
                return false;
            }
            item = buffer[index];
            return true;
        }

        public bool Remove(TKey key) 
        {
            var index = buffer.FindItem(key);
            if(index < 0) {
                return false;
            }
            buffer.RemoveItem(index);
            return true;
        }

        /// <summary>
        /// The item is read before RemoveItem runs, so the caller gets the removed item and not
        /// whatever occupies that index afterwards.
        /// </summary>
        public bool Remove(TKey key, out TItem removedItem) 
        {
            var index = buffer.FindItem(key);
            if(index < 0) {
                removedItem = default(TItem);
                return false;
            }
            removedItem = buffer[index];
            buffer.RemoveItem(index);
            return true;
        }

        public void Clear()
        {
            buffer.Clear();
        }

        public void Sort(IComparer<TItem> comparer)
        {
            buffer.Sort(comparer);
        }

        public void SortByKey(IComparer<TKey> comparer)
        {
            buffer.SortByKey(comparer);
        }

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
            buffer.TrimToZero();
        }

        public int IndexOf(TKey key)
        {
            return buffer.FindItem(key);
        }

        /// <summary>
        /// EnsureValidIndex throws IndexOutOfRangeException when the inner buffer rejects the
        /// index, before any element is read.
        /// </summary>
        public TItem GetAt(int index) 
        {
            EnsureValidIndex(index);
            return buffer[index];
        }

        public TItem GetAtFront()
        {
            EnsureNotEmpty();
            return buffer[0];
        }

        public TItem GetAtBack()
        {
            EnsureNotEmpty();
            return buffer[this.Count - 1];
        }

        public TItem RemoveAt(int index) 
        {
            EnsureValidIndex(index);
            return CoreRemoveAt(index);
        }

        public TItem RemoveFromFront()
        {
            EnsureNotEmpty();
            return CoreRemoveAt(0);
        }

        public TItem RemoveFromBack()
        {
            EnsureNotEmpty();
            return CoreRemoveAt(this.Count - 1);
        }

        /// <summary>
        /// On an empty buffer this returns false and the default item, instead of the
        /// InvalidOperationException that RemoveFromFront throws.
        /// </summary>
        public bool TryRemoveFromFront(out TItem item)
        {
            if(this.Count > 0) {
                item = CoreRemoveAt(0);
                return true;
            }
            item = default(TItem);
            return false;
        }

        public bool TryRemoveFromBack(out TItem item)
        {
            var count = this.Count;
            if(count > 0) {
                item = CoreRemoveAt(count - 1);
                return true;
            }
            item = default(TItem);
            return false;
        }

        /// <summary>
        /// The index must pass EnsureValidIndex, and count must fit between it and the end.
        /// Example: with Count 5 and index 2, counts 0 to 3 are accepted and 4 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            EnsureValidIndex(index);
            EnsureValidRemoveCount(count, this.Count - index);
            CoreRemoveRange(index, count);
        }

        public void RemoveRangeFromFront(int count)
        {
            EnsureValidRemoveCount(count, this.Count);
            CoreRemoveRange(0, count);
        }

        /// <summary>
        /// Removes the last count items. Example: with Count 5 and count 2, the range starts at 3
        /// and positions 3 and 4 are removed.
        /// </summary>
        public void RemoveRangeFromBack(int count)
        {
            EnsureValidRemoveCount(count, this.Count);
            CoreRemoveRange(this.Count - count, count);
        }

        /// <summary>
        /// Writes items in index order with no up-front size check. If the array is too short, the
        /// array indexer throws IndexOutOfRangeException after the items that fit have been
        /// written.
        /// </summary>
        public void CopyTo(TItem[] array, int arrayIndex)
        {
            foreach(var item in this) {
                array[arrayIndex++] = item;
            }
        }

        public TItem[] ToArray()
        {
            TItem[] result;
            result = new TItem[this.Count];
            CopyTo(result, 0);
            return result;
        }
        
        /// <summary>
        /// Lets a Null value convert to this struct, yielding its default value as if no
        /// constructor had run.
        /// </summary>
        public static implicit operator KeyedSetBuffer<TKey, TItem>(Null value) 
        {
            return default(KeyedSetBuffer<TKey, TItem>);
        }

        /// <summary>
        /// Passes null for the version provider; KeyedSet calls the other overload with itself.
        /// </summary>
        public IEnumerable<TItem> FindAll(int keyHashCode)
        {
            return buffer.FindAll(keyHashCode, null);
        }

        public IEnumerable<TItem> FindAll(int keyHashCode, IVersionProvider versionProvider)
        {
            return buffer.FindAll(keyHashCode, versionProvider);
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        
        /// <summary>
        /// Copy constructor used by Clone; the inner buffer is duplicated through its own Clone
        /// rather than assigned.
        /// </summary>
        private KeyedSetBuffer(KeyedSetBuffer<TKey, TItem> source)
        {
            buffer = source.buffer.Clone();
        }
        
        public KeyedSetBuffer<TKey, TItem> Clone() 
        {
            return new KeyedSetBuffer<TKey, TItem>(this);
        }
        
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        
        /// <summary>
        /// Equal counts, plus every item of other being found here by ContainsItem, means equal
        /// content regardless of order. Example: {A,B} and {B,A} are equal, while {A,B} and {A,C}
        /// fail on C.
        /// </summary>
        public bool Equals(KeyedSetBuffer<TKey, TItem> other)
        {
            if(this.Count != other.Count) {
                return false;
            }
            using(var enumerator = other.GetEnumerator()) {
                while(enumerator.MoveNext()) {
                    var item = enumerator.Current;
                    if(!ContainsItem(item)) {
                        return false;
                    }
                }
            }
            return true;
        }

        void ICollection<TItem>.Add(TItem item)
        {
            this.Add(item);
        }

        bool ICollection<TItem>.Contains(TItem item)
        {
            return ContainsItem(item);
        }

        bool ICollection<TItem>.Remove(TItem item)
        {
            return RemoveItem(item);
        }

        int IList<TItem>.IndexOf(TItem item)
        {
            return FindItem(item);
        }
        
        void IList<TItem>.Insert(int index, TItem item)
        {
            throw new NotSupportedException();
        }
        
        TItem IList<TItem>.this[int index] {
            get {
                return this.GetAt(index);
            }
            set {
                throw new NotSupportedException();
            }
        }
        
        void IList<TItem>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        
        TItem IIndexable<TItem>.this[int index] {
            get {
                return this.GetAt(index);
            }
            set {
                throw new NotSupportedException();
            }
        }

        TItem IReadOnlyList<TItem>.this[int index] {
            get {
                return this.GetAt(index);
            }
        }

        internal bool ContainsItem(TItem item) 
        {
            return FindItem(item) >= 0;
        }

        /// <summary>
        /// Removes only when the stored item under this item's key equals it, as decided by
        /// FindItem.
        /// </summary>
        internal bool RemoveItem(TItem item)
        {
            var index = FindItem(item);
            if(index < 0) {
                return false;
            }
            buffer.RemoveItem(index);
            return true;
        }

        /// <summary>
        /// A null item returns -1 before the key extractor is called. Otherwise the key is looked
        /// up, and the stored item must also equal the given one under
        /// EqualityComparer&lt;TItem&gt;.Default. An item that shares a key with a different stored
        /// item therefore gives -1.
        /// </summary>
        internal int FindItem(TItem item)
        {
            if(item == null) {
                return -1;
            }
            var index = buffer.FindItem(ExtractKey(item));
            if(index < 0 || !EqualityComparer<TItem>.Default.Equals(item, buffer[index])) {
                return -1;
            }
            return index;
        }

        private TKey ExtractKey(TItem item)
        {
            return KeyExtractor.Map(item);
        }

        private void EnsureValidIndex(int index)
        {
            if(!buffer.ContainsItem(index)) {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Accepts 0 through maxCount inclusive; a negative count, or one past the limit, throws.
        /// </summary>
        private void EnsureValidRemoveCount(int count, int maxCount)
        {
            if(count < 0 || count > maxCount) {
                throw new ArgumentOutOfRangeException("count");
            }
        }

        private void EnsureNotEmpty()
        {
            if(this.Count == 0) {
                throw new InvalidOperationException("KeyedSet is empty.");
            }
        }

        /// <summary>
        /// Reads the item before removing it, so the removed value can be returned.
        /// </summary>
        private TItem CoreRemoveAt(int index) 
        {
            var result = buffer[index];
            buffer.RemoveItem(index);
            return result;
        }

        /// <summary>
        /// Removes from index+count-1 down to index; for example, index 2 with count 3 removes 4,
        /// 3, then 2. Going backward means each removal happens above every index still pending, so
        /// those indices keep referring to the intended entries even if later entries shift down.
        /// </summary>
        private void CoreRemoveRange(int index, int count) 
        {
            for(var i = index + count - 1; i >= index; i--) {
                buffer.RemoveItem(i);
            }
        }

        /// <summary>
        /// Walks the inner buffer by position and rereads Count on each step; it has no change
        /// check, which KeyedSet's enumerator adds. Current is the default item before the first
        /// MoveNext and after the end.
        /// </summary>
        public struct Enumerator : IEnumerator<TItem>
        {
            private HashListBuffer<TItem, TKey> buffer;
            private int position;
            private TItem current;
            
            internal Enumerator(KeyedSetBuffer<TKey, TItem> target) 
            {
                // Assigning default first sets every field, so the constructor can use this to
                // call Reset, which a struct constructor allows only once all fields are assigned.
                this = default(Enumerator);
                this.buffer = target.buffer;
                this.Reset();
            }
                        
            public void Reset() 
            {
                position = -1;
                current = default(TItem);
            }
            
            public TItem Current {
                get {
                    return current;
                }
            }
            
            object IEnumerator.Current {
                get {
                    return this.Current;
                }
            }

            public bool MoveNext() 
            {
                if(++position < buffer.Count) {
                    current = buffer[position];
                    return true;
                } else {
                    current = default(TItem);
                    return false;
                }    
            }
            
            public void Dispose() 
            {
            }
        }
    }
}
