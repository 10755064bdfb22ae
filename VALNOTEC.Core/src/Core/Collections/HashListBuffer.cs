/*
 * Stores items in a growable array and indexes them by a key taken from each item, so items stay
 * in a dense list of slots 0..Count-1 while lookups by key go through hash chains. One Slot array
 * does double duty: entry i holds the i-th item and its chain link, and the FirstItem of entry b
 * holds the head of bucket b, so the bucket count equals the capacity. Add, FindItem and
 * RemoveItem walk these chains, and each capacity change, sort or deserialization rebuilds all
 * chains from the items. Removing moves the last item into the freed slot, so slot numbers of
 * other items can change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALNOTEC.Core.Collections
{
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    struct HashListBuffer<TItem, TKey> : ISerializable
    {
        /// <summary>
        /// Turns each item into its key; the constructor rejects null, so every lookup can call it.
        /// </summary>
        private IMapper<TItem, TKey> keyExtractor;
        private IEqualityComparer<TKey> keyComparer;
        /// <summary>
        /// Null while the capacity is zero, which is why the lookup paths check Count before
        /// touching it.
        /// </summary>
        private Slot[] buffer;
        private int count;

        private const string KeyExtractorName = "KeyExtractor";
        private const string KeyComparerName = "KeyComparer";
        private const string ItemsName = "Items";

        private const int InitialCapacity = 4;
        /// <summary>
        /// Equal to int.MaxValue; EnsureEnoughCapacity uses it to keep growth from overflowing.
        /// </summary>
        private const int MaxCapacity = 0x7fffffff;

        public HashListBuffer(
            int capacity,
            IMapper<TItem, TKey> keyExtractor,
            IEqualityComparer<TKey> keyComparer)
            : this()
        {
            if (capacity < 0) { throw new ArgumentOutOfRangeException("capacity"); }
            if (keyExtractor == null) { throw new ArgumentNullException("keyExtractor"); }

            this.keyExtractor = keyExtractor;
            // A null comparer falls back to the default equality for TKey.
            this.keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
            SetCapacity(capacity);
        }

        public IMapper<TItem, TKey> KeyExtractor
        {
            get { return this.keyExtractor; }
        }

        public IEqualityComparer<TKey> KeyComparer
        {
            get { return this.keyComparer; }
        }

        public int Capacity
        {
            get { return this.buffer == null ? 0 : this.buffer.Length; }
            set
            {
                // SetCapacityCore copies slots 0..Count-1 into the new array, so a capacity below
                // Count could not hold them.
                if (value < this.Count) { throw new ArgumentOutOfRangeException("value"); }
                this.SetCapacity(value);
            }
        }

        public int Count
        {
            get { return this.count; }
            private set { this.count = value; }
        }

        public bool ContainsItem(int slot)
        {
            // Only checks that the slot is in the used range 0..Count-1; it does not look at the
            // stored item.
            return slot >= 0 && slot < this.Count;
        }

        public TItem this[int slot]
        {
            get { return this.buffer[slot].Item; }
            // The chains are not relinked here, so the new item's key must land in the same bucket
            // as the old one or later lookups will miss it.
            set { this.buffer[slot].Item = value; }
        }

        public TKey GetKey(int slot)
        {
            return this.ExtractKey(this.buffer[slot].Item);
        }

        public TKey ExtractKey(TItem item)
        {
            return this.keyExtractor.Map(item);
        }

        public int GetKeyHashCode(TKey key)
        {
            return this.keyComparer.GetHashCode(key);
        }

        public bool Add(TItem item)
        {
            int slot;
            return this.Add(item, out slot);
        }

        /// <summary>
        /// Returns false and gives the existing item's slot when an item with an equal key is
        /// already stored; otherwise appends the item and gives its new slot.
        /// </summary>
        public bool Add(TItem item, out int slot)
        {
            var key = this.ExtractKey(item);
            var keyHashCode = this.GetKeyHashCode(key);

            // With no items the buffer may be null, so the duplicate search is skipped.
            if (this.Count > 0)
            {
                slot = this.FindItem(key, keyHashCode);
                if (slot >= 0) { return false; }
            }

            slot = this.AddItem(item, keyHashCode);
            return true;
        }

        /// <summary>
        /// Appends at slot Count and pushes that slot onto the front of its bucket chain. For
        /// example, if bucket 2 starts at slot 0 and the new item goes to slot 3, bucket 2 then
        /// starts at 3 and slot 3 links on to 0.
        /// </summary>
        private int AddItem(TItem item, int keyHashCode)
        {
            this.EnsureEnoughCapacity(1);

            var slot = this.Count;
            // The bucket is computed after the capacity check because growing changes the bucket
            // count.
            var bucket = this.GetBucket(GetHashValue(keyHashCode));

            this.buffer[slot].Item = item;
            this.buffer[slot].NextItem = this.buffer[bucket].FirstItem;
            this.buffer[bucket].FirstItem = slot;

            this.Count++;
            return slot;
        }

        public int FindItem(TKey key)
        {
            if (this.Count <= 0) { return -1; }
            return this.FindItem(key, this.keyComparer.GetHashCode(key));
        }

        private int FindItem(TKey key, int keyHashCode)
        {
            var bucket = this.GetBucket(GetHashValue(keyHashCode));

            var slot = this.buffer[bucket].FirstItem;
            while (slot != -1)
            {
                // Hash collisions put different keys in one chain, so each candidate's key is
                // compared with the comparer.
                if (this.keyComparer.Equals(key, this.GetKey(slot)))
                {
                    return slot;
                }
                slot = this.buffer[slot].NextItem;
            }

            return -1;
        }

        /// <summary>
        /// Lazily yields every item in the bucket whose key hash equals keyHashCode. Keys that
        /// differ but share that hash are all returned, and the caller compares them further.
        /// </summary>
        public IEnumerable<TItem> FindAll(int keyHashCode, IVersionProvider versionProvider)
        {
            if (this.Count <= 0) { yield break; }

            // -1 marks that no version is tracked; the check inside the loop runs only when a
            // provider was given.
            var versionSnapshot = versionProvider == null ? -1 : versionProvider.Version;

            var bucket = this.GetBucket(GetHashValue(keyHashCode));

            var slot = this.buffer[bucket].FirstItem;
            while (slot != -1)
            {
                // Throws when the provider's version has moved since enumeration began, so a
                // change made during iteration surfaces here and not as a broken chain walk.
                if (versionProvider != null && versionSnapshot != versionProvider.Version)
                {
                    throw new InvalidOperationException("Invalid enumerator version.");
                }

                if (keyHashCode == this.GetKeyHashCode(this.GetKey(slot)))
                {
                    yield return this.buffer[slot].Item;
                }

                slot = this.buffer[slot].NextItem;
            }
        }

        /// <summary>
        /// Unlinks the slot from its chain, then fills the gap with the last item so the slots stay
        /// dense. The unlink has to come first because ModifyLink reads the slot's current item to
        /// find its bucket.
        /// </summary>
        public void RemoveItem(int slot)
        {
            this.ModifyLink(slot, this.buffer[slot].NextItem);

            var replacement = this.Count - 1;
            // Removing the last slot needs no move; its item is cleared and its link reset.
            if (slot == replacement)
            {
                this.buffer[slot].ClearItem();
                this.buffer[slot].NextItem = Slot.Empty;
            }
            else
            {
                // Points whatever linked to the last slot at the freed slot, before the item is
                // copied over, so the moved item stays reachable under the same chain.
                this.ModifyLink(replacement, slot);

                this.buffer[slot].Item = this.buffer[replacement].Item;
                this.buffer[slot].NextItem = this.buffer[replacement].NextItem;
                
                this.buffer[replacement].ClearItem();
                this.buffer[replacement].NextItem = Slot.Empty;
            }
            this.Count--;
        }

        /// <summary>
        /// Replaces the link that points to oldSlot, either a bucket head or a predecessor's
        /// NextItem, with newSlot. oldSlot must be linked into the bucket of its own key, or the
        /// walk runs off the chain end.
        /// </summary>
        private void ModifyLink(int oldSlot, int newSlot)
        {
            var hashValue = GetHashValue(this.keyComparer.GetHashCode(this.GetKey(oldSlot)));
            var bucket = this.GetBucket(hashValue);

            var prevSlot = Slot.Empty;
            var nextSlot = this.buffer[bucket].FirstItem;
            while (nextSlot != oldSlot)
            {
                prevSlot = nextSlot;
                nextSlot = this.buffer[nextSlot].NextItem;
            }

            if (prevSlot == Slot.Empty)
            {
                this.buffer[bucket].FirstItem = newSlot;
            }
            else
            {
                this.buffer[prevSlot].NextItem = newSlot;
            }
        }

        public void Clear()
        {
            if (this.Count == 0) { return; }

            // Clears only the used slots, which drops the item references, and then resets every
            // bucket head to empty.
            Array.Clear(this.buffer, 0, this.Count);

            InitializeBuckets(this.buffer);

            this.Count = 0;
        }

        public void EnsureCapacity(int minCapacity)
        {
            if (minCapacity < 0) { throw new ArgumentOutOfRangeException("minCapacity"); }

            // Only grows; a smaller or equal request leaves the buffer unchanged.
            if (minCapacity > this.Capacity)
            {
                this.SetCapacityCore(minCapacity);
            }
        }

        public void TrimToSize()
        {
            this.SetCapacity(this.Count);
        }

        public void TrimExcess()
        {
            // This threshold is just some random heuristic.
            if (this.Count < ((int)(this.Capacity * 0.9)))
            {
                // For example, with capacity 10 the threshold is 9, so 8 items trim to 8 while 9
                // items keep the capacity at 10.
                this.SetCapacity(this.Count);
            }
        }

        public void TrimToZero()
        {
            // Count is zeroed first so the capacity change copies nothing and the buffer becomes
            // null.
            this.Count = 0;
            this.SetCapacity(0);
        }

        /// <summary>
        /// Array.Sort moves whole Slot entries, including the bucket heads stored in FirstItem, so
        /// every head is reset and every chain relinked from the new slot order. Slot numbers held
        /// by callers no longer match after a sort.
        /// </summary>
        private void Sort(IComparer<Slot> comparer)
        {
            Array.Sort(this.buffer, 0, this.Count, comparer);

            InitializeBuckets(this.buffer);

            for (var slot = 0; slot < this.Count; slot++)
            {
                var hashValue =
                    GetHashValue(this.keyComparer.GetHashCode(this.GetKey(slot)));

                var bucket = this.GetBucket(hashValue);

                this.buffer[slot].NextItem = this.buffer[bucket].FirstItem;
                this.buffer[bucket].FirstItem = slot;
            }
        }

        public void Sort(IComparer<TItem> comparer)
        {
            // Zero or one item is already in order, and this return also avoids sorting a null
            // buffer.
            if (this.Count <= 1) { return; }

            this.Sort
            (
                new SlotItemComparer { comparer = comparer ?? Comparer<TItem>.Default }
            );
        }

        public void SortByKey(IComparer<TKey> comparer)
        {
            if (this.Count <= 1) { return; }

            this.Sort
            (
                new SlotKeyComparer
                {
                    selector = this.KeyExtractor,
                    comparer = comparer ?? Comparer<TKey>.Default
                }
            );
        }

        private HashListBuffer(HashListBuffer<TItem, TKey> source)
        {
            // Copies every field by value, so the clone shares the key extractor and comparer;
            // only the slot array is then replaced with a cloned one.
            this = source;
            this.buffer = CloneHelper.CloneArray(source.buffer);
        }

        public HashListBuffer<TItem, TKey> Clone()
        {
            return new HashListBuffer<TItem, TKey>(this);
        }

        private struct Slot
        {
            /// <summary>
            /// Marks the end of a chain and an empty bucket head.
            /// </summary>
            public const int Empty = -1;

            /// <summary>
            /// Head of the bucket whose index equals this entry's index, not a link of the item
            /// stored here.
            /// </summary>
            public int FirstItem;
            public int NextItem;
            public TItem Item;

            public void ClearItem()
            {
                // Drops the item reference only; callers reset links themselves.
                this.Item = default(TItem);
            }
        }

        private sealed class SlotItemComparer : IComparer<Slot>
        {
            public IComparer<TItem> comparer;

            public int Compare(Slot x, Slot y)
            {
                return this.comparer.Compare(x.Item, y.Item);
            }
        }

        private sealed class SlotKeyComparer : IComparer<Slot>
        {
            public IMapper<TItem, TKey> selector;
            public IComparer<TKey> comparer;

            public int Compare(Slot x, Slot y)
            {
                return this.comparer.Compare
                (
                    this.selector.Map(x.Item),
                    this.selector.Map(y.Item)
                );
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serializes only the extractor, the comparer and the items in slot order; the chains
            // are rebuilt on load.
            info.AddValue(KeyExtractorName, this.keyExtractor, typeof(IMapper<TItem, TKey>));
            info.AddValue(KeyComparerName, this.keyComparer, typeof(IEqualityComparer<TKey>));

            // Stays null when there are no items, which the deserializing constructor treats as
            // empty.
            TItem[] array = null;
            if (this.Count > 0)
            {
                array = new TItem[this.Count];

                for (var slot = 0; slot < this.Count; slot++)
                {
                    array[slot] = this.buffer[slot].Item;
                }
            }
            info.AddValue(ItemsName, array, typeof(TItem[]));
        }

        /// <summary>
        /// Chains to the public constructor with capacity 0, so a missing extractor throws and a
        /// missing comparer becomes the default.
        /// </summary>
        private HashListBuffer(SerializationInfo info, StreamingContext context)
            : this(0, DeserializeKeyExtractor(info), DeserializeKeyComparer(info))
        {
            var array = (TItem[])info.GetValue(ItemsName, typeof(TItem[]));
            if (array != null && array.Length > 0)
            {
                this.SetCapacity(array.Length);

                for (var slot = 0; slot < array.Length; slot++)
                {
                    this.buffer[slot].Item = array[slot];
                }

                // Capacity equals the array length here, so every slot is in use; the chains are
                // linked later in OnDeserialized.
                this.Count = this.Capacity;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Links each restored slot into its bucket chain; the bucket heads were already set
            // empty when the buffer was created.
            for (var slot = 0; slot < this.Count; slot++)
            {
                var hashValue =
                    GetHashValue(this.keyComparer.GetHashCode(this.GetKey(slot)));

                var bucket = this.GetBucket(hashValue);

                this.buffer[slot].NextItem = this.buffer[bucket].FirstItem;
                this.buffer[bucket].FirstItem = slot;
            }
        }

        private static IMapper<TItem, TKey> DeserializeKeyExtractor(SerializationInfo info)
        {
            return (IMapper<TItem, TKey>)
                   info.GetValue(KeyExtractorName, typeof(IMapper<TItem, TKey>));
        }

        private static IEqualityComparer<TKey> DeserializeKeyComparer(SerializationInfo info)
        {
            return (IEqualityComparer<TKey>)
                   info.GetValue(KeyComparerName, typeof(IEqualityComparer<TKey>));
        }

        private void EnsureEnoughCapacity(int additionalItems)
        {
            var capacity = this.Capacity;
            // Counts how many more slots are needed beyond the free ones; zero or less means
            // nothing to do.
            var needingItems = additionalItems - (capacity - this.Count);

            if (needingItems > 0)
            {
                // Throws when capacity plus the needed slots would exceed MaxCapacity.
                if (needingItems > MaxCapacity - capacity)
                {
                    throw new ArgumentOutOfRangeException("capacity");
                }

                if (capacity == 0)
                {
                    // An empty buffer starts at four slots, or more if more are needed.
                    this.SetCapacity(Math.Max(needingItems, InitialCapacity));
                }
                else
                {
                    // Grows by the larger of the need and the current capacity, capped near
                    // MaxCapacity. For example, capacity 4 with 4 items and one more needed gives
                    // 4 + max(1, 4) = 8.
                    this.SetCapacity(capacity + Math.Max
                                                (
                                                    needingItems,
                                                    Math.Min(capacity, MaxCapacity - capacity)
                                                ));
                }
            }
        }

        private void SetCapacity(int newCapacity)
        {
            // Skips the rebuild when the size already matches.
            if (newCapacity != this.Capacity)
            {
                this.SetCapacityCore(newCapacity);
            }
        }

        private void SetCapacityCore(int newCapacity)
        {
            Slot[] newBuffer = null;

            // A capacity of zero leaves the buffer null.
            if (newCapacity != 0)
            {
                newBuffer = CreateBuffer(newCapacity);

                // rebuild the hash table:
                for (var slot = 0; slot < this.Count; slot++)
                {
                    var item = this.buffer[slot].Item;

                    var hashValue =
                        GetHashValue(this.keyComparer.GetHashCode(this.ExtractKey(item)));

                    // Uses the new size because the bucket count changes along with the capacity.
                    var bucket = GetBucket(hashValue, newCapacity);

                    newBuffer[slot].Item = item;
                    newBuffer[slot].NextItem = newBuffer[bucket].FirstItem;
                    newBuffer[bucket].FirstItem = slot;
                }
            }

            this.buffer = newBuffer;
        }

        private static Slot[] CreateBuffer(int size)
        {
            var newBuffer = new Slot[size];
            InitializeBuckets(newBuffer);
            return newBuffer;
        }

        private static void InitializeBuckets(Slot[] buffer)
        {
            for (var slot = 0; slot < buffer.Length; slot++)
            {
                // Only bucket heads are reset; items and NextItem links are left as they are.
                buffer[slot].FirstItem = Slot.Empty;
            }
        }

        private int GetBucket(int hashValue)
        {
            return GetBucket(hashValue, this.buffer.Length);
        }

        private static int GetBucket(int hashValue, int hashSize)
        {
            // The unsigned cast keeps negative hash values in range. For example, -7 becomes
            // 4294967289, and 4294967289 % 4 gives bucket 1.
            return (int)((uint)hashValue % (uint)hashSize);
        }

        private static int GetHashValue(int hashCode)
        {
            // Every bucket lookup passes the comparer's hash code through here, so adding, finding
            // and rebuilding all agree on buckets.
            return HashHelper.GetHashKey(hashCode);
        }
    }
}
