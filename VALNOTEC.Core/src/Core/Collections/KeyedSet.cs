/*
 * Implements a mutable, ordered collection of items kept unique by a key taken from each item
 * through an IMapper. It is a class around a KeyedSetBuffer struct, which does the storage and
 * lookup. Every mutating method forwards to the buffer and then passes the buffer's success flag
 * through BufferChanged, which increments a version number only when the contents changed. The
 * nested Enumerator records that version at creation and throws on MoveNext or Reset once it
 * differs, and IVersionProvider exposes the same number. Capacity, EnsureCapacity, TrimToSize and
 * TrimExcess forward without touching the version.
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
    public sealed class KeyedSet<TKey, TItem> : ICountProvider, IVersionProvider, IReadOnlyList<TItem>, IList<TItem>, ICloneable<KeyedSet<TKey, TItem>>, IEquatable<KeyedSet<TKey, TItem>>, ICountedEnumerable<TItem>, IIndexable<TItem>
    {
        /// <summary>
        /// Mutable struct held in a non-readonly field, so calls on it update this instance's
        /// storage in place.
        /// </summary>
        internal KeyedSetBuffer<TKey, TItem> buffer;
        /// <summary>
        /// Incremented only through BufferChanged; it starts at zero, including for clones.
        /// </summary>
        private int version;

        public KeyedSet(IMapper<TItem, TKey> keyExtractor)
            : this(0, keyExtractor)
        {
        }

        public KeyedSet(IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
            : this(0, keyExtractor, keyComparer)
        {
        }

        public KeyedSet(int capacity, IMapper<TItem, TKey> keyExtractor)
            : this(capacity, keyExtractor, null)
        {
        }

        /// <summary>
        /// Rejects a negative capacity here; a null comparer is passed on to the buffer as is.
        /// </summary>
        public KeyedSet(int capacity, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
        {            
            if(capacity < 0) {
                throw new ArgumentOutOfRangeException("capacity");
            }
            buffer = new KeyedSetBuffer<TKey, TItem>(capacity, keyExtractor, keyComparer);
        }

        public KeyedSet(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor)
            : this(items, keyExtractor, null)
        {
        }

        /// <summary>
        /// Builds the buffer through its item-list constructor, which adds each item with Add, so a
        /// repeated key throws DuplicateKeyException.
        /// </summary>
        public KeyedSet(IEnumerable<TItem> items, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
        {
            buffer = new KeyedSetBuffer<TKey, TItem>(items, keyExtractor, keyComparer);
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
        /// Unlike Put, a second item with an existing key makes the buffer throw
        /// DuplicateKeyException. The version is then left unchanged, because the exception skips
        /// BufferChanged.
        /// </summary>
        public int Add(TItem item)
        {
            var index = buffer.Add(item);
            BufferChanged(true);
            return index;
        }

        /// <summary>
        /// Returns false and leaves the version unchanged when the buffer does not add the item,
        /// which is the case that Add turns into DuplicateKeyException.
        /// </summary>
        public bool Put(TItem item)
        {
            return BufferChanged(buffer.Put(item));
        }

        public bool Put(TItem item, out int index)
        {
            return BufferChanged(buffer.Put(item, out index));
        }

        /// <summary>
        /// Returns how many items were added. The version rises once for the whole batch, not once
        /// per item, and not at all when nothing was added.
        /// </summary>
        public int Put(IEnumerable<TItem> items)
        {
            var count = buffer.Put(items);
            BufferChanged(count != 0);
            return count;
        }

        public int AddOrIndexOf(TItem item)
        {
            bool added;
            return AddOrIndexOf(item, out added);
        }

        /// <summary>
        /// The version moves only when the item was actually added; otherwise the buffer's reported
        /// index is returned and the version stays.
        /// </summary>
        public int AddOrIndexOf(TItem item, out bool added)
        {
            var index = buffer.AddOrIndexOf(item, out added);
            BufferChanged(added);
            return index;
        }

        public bool Contains(TKey key)
        {
            return buffer.Contains(key);
        }

        public TItem this[TKey key] {
            get {
                return buffer[key];
            }
        }
        
        public bool TryGetItem(TKey key, out TItem item)
        {
            return buffer.TryGetItem(key, out item);
        }

        public bool Remove(TKey key) 
        {
            return BufferChanged(buffer.Remove(key));
        }

        public bool Remove(TKey key, out TItem removedItem) 
        {
            return BufferChanged(buffer.Remove(key, out removedItem));
        }

        /// <summary>
        /// Count is read before clearing because it is zero afterwards; clearing an empty set
        /// leaves enumerators valid.
        /// </summary>
        public void Clear()
        {
            var changed = buffer.Count != 0;
            buffer.Clear();
            BufferChanged(changed);
        }

        /// <summary>
        /// Sets with fewer than two items return without sorting, so their enumerators stay valid.
        /// Otherwise the version is bumped even if the order came out the same.
        /// </summary>
        public void Sort(IComparer<TItem> comparer)
        {
            if(this.Count < 2) {
                return;
            }
            buffer.Sort(comparer);
            BufferChanged(true);
        }

        public void SortByKey(IComparer<TKey> comparer)
        {
            if(this.Count < 2) {
                return;
            }
            buffer.SortByKey(comparer);
            BufferChanged(true);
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

        /// <summary>
        /// Bumps the version when the set held items before the call, in the same way as Clear.
        /// </summary>
        public void TrimToZero()
        {
            var changed = buffer.Count != 0;
            buffer.TrimToZero();
            BufferChanged(changed);
        }

        public int IndexOf(TKey key)
        {
            return buffer.IndexOf(key);
        }

        public TItem GetAt(int index) 
        {
            return buffer.GetAt(index);
        }

        public TItem GetAtFront()
        {
            return buffer.GetAtFront();
        }

        public TItem GetAtBack()
        {
            return buffer.GetAtBack();
        }

        /// <summary>
        /// The version is incremented only after the buffer returns, so an invalid index throws
        /// without invalidating enumerators.
        /// </summary>
        public TItem RemoveAt(int index) 
        {
            var result = buffer.RemoveAt(index);
            BufferChanged(true);
            return result;
        }

        public TItem RemoveFromFront()
        {
            var result = buffer.RemoveFromFront();
            BufferChanged(true);
            return result;
        }

        public TItem RemoveFromBack()
        {
            var result = buffer.RemoveFromBack();
            BufferChanged(true);
            return result;
        }

        public bool TryRemoveFromFront(out TItem item)
        {
            return BufferChanged(buffer.TryRemoveFromFront(out item));
        }

        public bool TryRemoveFromBack(out TItem item)
        {
            return BufferChanged(buffer.TryRemoveFromBack(out item));
        }

        /// <summary>
        /// A zero count leaves the version alone; argument errors thrown by the buffer happen
        /// before BufferChanged runs.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            buffer.RemoveRange(index, count);
            BufferChanged(count != 0);
        }

        public void RemoveRangeFromFront(int count)
        {
            buffer.RemoveRangeFromFront(count);
            BufferChanged(count != 0);
        }

        public void RemoveRangeFromBack(int count)
        {
            buffer.RemoveRangeFromBack(count);
            BufferChanged(count != 0);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            buffer.CopyTo(array, arrayIndex);
        }

        public TItem[] ToArray()
        {
            return buffer.ToArray();
        }
        
        /// <summary>
        /// Passes this set as the version provider, so the buffer's lookup receives the same
        /// version number the enumerator uses.
        /// </summary>
        public IEnumerable<TItem> FindAll(int keyHashCode)
        {
            return buffer.FindAll(keyHashCode, this);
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
        /// Private copy constructor: duplicates the buffer through its Clone and leaves the version
        /// at zero.
        /// </summary>
        private KeyedSet(KeyedSet<TKey, TItem> source)
        {
            buffer = source.buffer.Clone();
        }

        public KeyedSet<TKey, TItem> Clone() 
        {
            return new KeyedSet<TKey, TItem>(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        
        /// <summary>
        /// Null gives false and the same reference gives true. Otherwise equality is the buffer's
        /// comparison, which ignores item order and the version.
        /// </summary>
        public bool Equals(KeyedSet<TKey, TItem> other)
        {
            if(other == null) {
                return false;
            }
            if(object.ReferenceEquals(other, this)) {
                return true;
            }
            return this.buffer.Equals(other.buffer);
        }

        void ICollection<TItem>.Add(TItem item)
        {
            this.Add(item);
        }

        /// <summary>
        /// Matches by whole item, not just key: an item whose key exists but which differs from the
        /// stored item is reported as absent.
        /// </summary>
        bool ICollection<TItem>.Contains(TItem item)
        {
            return buffer.ContainsItem(item);
        }

        /// <summary>
        /// Removes only when the stored item for the key equals the given one, and bumps the
        /// version only on success.
        /// </summary>
        bool ICollection<TItem>.Remove(TItem item)
        {
            return BufferChanged(buffer.RemoveItem(item));
        }

        int IList<TItem>.IndexOf(TItem item)
        {
            return buffer.FindItem(item);
        }
        
        void IList<TItem>.Insert(int index, TItem item)
        {
            throw new NotSupportedException();
        }
        
        TItem IList<TItem>.this[int index] {
            get {
                return buffer.GetAt(index);
            }
            set {
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Forwards to the public RemoveAt, so the version is bumped as it is for any removal.
        /// </summary>
        void IList<TItem>.RemoveAt(int index)
        {
            RemoveAt(index);
        }
        
        TItem IIndexable<TItem>.this[int index] {
            get {
                return buffer.GetAt(index);
            }
            set {
                throw new NotSupportedException();
            }
        }

        TItem IReadOnlyList<TItem>.this[int index] {
            get {
                return buffer.GetAt(index);
            }
        }

        int IVersionProvider.Version {
            get {
                return version;
            }
        }

        /// <summary>
        /// Returns its argument unchanged, so callers can bump the version and return the success
        /// flag in one expression.
        /// </summary>
        private bool BufferChanged(bool changed) 
        {
            if(changed) {
                version++;
            }
            return changed;
        }

        /// <summary>
        /// Adds the version check that the buffer's own enumerator lacks; Current is not checked.
        /// </summary>
        public struct Enumerator : IEnumerator<TItem>
        {
            private KeyedSet<TKey, TItem> target;
            private int version;
            private KeyedSetBuffer<TKey, TItem>.Enumerator enumerator;
            
            internal Enumerator(KeyedSet<TKey, TItem> target) 
            {
                this.target = target;
                // Snapshot taken at creation, so a change made after GetEnumerator but before the
                // first MoveNext already makes MoveNext throw.
                this.version = target.version;
                this.enumerator = target.buffer.GetEnumerator();
            }

            public void Reset() 
            {
                this.CheckVersion();
                enumerator.Reset();
            }
            
            public TItem Current {
                get {
                    return enumerator.Current;
                }
            }
            
            object IEnumerator.Current {
                get {
                    return this.Current;
                }
            }

            public bool MoveNext() 
            {
                this.CheckVersion();
                return enumerator.MoveNext();
            }
            
            public void Dispose() 
            {
                enumerator.Dispose();
            }

            private void CheckVersion()
            {
                if(this.version != target.version) {
                    throw new InvalidOperationException("Invalid enumerator version");
                }
            }
        }
    }
}
