/*
 * Two intrusive hash tables for business objects, where the chain links live on the objects rather
 * than in separate nodes. BOPrimaryKeyIndex files objects by Id and chains them through each
 * object's NextNode. BOIndex files them by a hash the controller computes, and keeps each object's
 * link and hash key in a BOIndexEntry that the controller stores; HashKey 0 marks an object as not
 * indexed. Both grow in Extend before each Add, relink chains in Resize, and take bucket counts
 * from MathUtils.FindPrime through GetHashSize.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// Because the chain runs through each object's NextNode, an object can be linked into only one
    /// such chain at a time.
    /// </summary>
    internal struct BOPrimaryKeyIndex<TObject> : IEnumerable<TObject>
        where TObject : BusinessObject, IBOPrimaryKeyNode<TObject>
    {
        private int count;
        private TObject[] buckets;

        public BOPrimaryKeyIndex() : this(0) { }

        /// <summary>
        /// Capacity 0 keeps the shared empty array; otherwise the bucket count comes from
        /// GetHashSize.
        /// </summary>
        public BOPrimaryKeyIndex(int capacity)
        {
            this = default(BOPrimaryKeyIndex<TObject>);
            this.buckets = capacity == 0 ? Array<TObject>.Empty : new TObject[GetHashSize(capacity)];
        }

        public int Count => count;

        /// <summary>
        /// As an iterator in a struct, it works on a copy of the index taken when enumeration
        /// starts; it stops after count items instead of scanning the remaining buckets.
        /// </summary>
        public IEnumerator<TObject> GetEnumerator()
        {
            if (this.count == 0) yield break;
            int count = 0;
            for (int i = 0; i < this.buckets.Length; i++)
            {
                var node = buckets[i];
                while (node != null)
                {
                    yield return node;
                    if (++count >= this.count) yield break;
                    node = node.NextNode;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// There is no membership check: adding an object that is already linked overwrites its
        /// NextNode, so each object must be added once. The new object becomes the head of its
        /// bucket.
        /// </summary>
        public void Add(TObject item)
        {
            Extend(1);
            Append(item);
            ++count;
        }

        /// <summary>
        /// Looks in the bucket of the item's current Id, so the Id must be unchanged since Add;
        /// returns false when the item is not found. The empty check also avoids a modulus by a
        /// zero-length bucket array.
        /// </summary>
        public bool Remove(TObject item)
        {
            if (this.count == 0)
                return false;
            EntityId id = item.Id;
            int bucket = GetBucket(id);
            TObject lastNode = default(TObject);
            for (var node = buckets[bucket]; node != null; node = node.NextNode)
            {
                if (node == item)
                {
                    Link(bucket, lastNode, item.NextNode);
                    item.NextNode = default(TObject);
                    --count;
                    return true;
                }

                lastNode = node;
            }

            return false;
        }

        /// <summary>
        /// Clears every object's NextNode so the objects can be added again; the bucket array is
        /// kept.
        /// </summary>
        public void Clear()
        {
            if (this.count == 0)
                return;
            for (int i = 0; i < this.buckets.Length; i++)
            {
                var node = buckets[i];
                if (node != null)
                {
                    buckets[i] = default(TObject);
                    do
                    {
                        var next = node.NextNode;
                        node.NextNode = default(TObject);
                        node = next;
                    }
                    while (node != null);
                }
            }

            this.count = 0;
        }

        /// <summary>
        /// Returns the first object in the chain with an equal Id, which is the most recently
        /// added, or null.
        /// </summary>
        public TObject Find(EntityId id)
        {
            if (count != 0)
            {
                int bucket = GetBucket(id);
                for (var node = buckets[bucket]; node != null; node = node.NextNode)
                {
                    if (node.Id == id)
                        return node;
                }
            }

            return default(TObject);
        }

        public void TrimToZero()
        {
            Clear();
            this.buckets = Array<TObject>.Empty;
        }

        /// <summary>
        /// Example: count 40 with 17 buckets gives capacity 10; 17 &gt; 10, so Resize(5) asks
        /// GetHashSize for a size starting from 5.
        /// </summary>
        public void TrimExcess()
        {
            if (this.count == 0)
            {
                this.buckets = Array<TObject>.Empty;
                return;
            }

            int capacity = Math.Max(this.count / 4, 2);
            if (this.buckets.Length > capacity)
                Resize(capacity / 2);
        }

        /// <summary>
        /// Grows once there is less than one bucket per eight entries, with a floor of 8. Example:
        /// the first Add on an empty index gives max(1/8, 8) = 8; 0 &lt; 8, so Resize(16).
        /// </summary>
        private void Extend(int additionalCount)
        {
            int capacity = Math.Max((count + additionalCount) / 8, 8);
            if (buckets.Length < capacity)
                Resize(2 * capacity);
        }

        /// <summary>
        /// Relinks each node into the new array by its Id. nextNode is read first because Append
        /// overwrites NextNode. Returns early if the size is unchanged.
        /// </summary>
        private void Resize(int newSize)
        {
            newSize = GetHashSize(newSize);

            if (this.buckets.Length == newSize)
                return;

            var items = buckets;
            buckets = ArrayHelper.Create<TObject>(newSize);
            for (int i = 0; i < items.Length; i++)
            {
                var node = items[i];
                while (node != null)
                {
                    var nextNode = node.NextNode;
                    Append(node);
                    node = nextNode;
                }
            }
        }

        /// <summary>
        /// A null predecessor means the node was the chain head, so the bucket slot is updated
        /// instead.
        /// </summary>
        private void Link(int bucket, TObject node, TObject nextNode)
        {
            if (node != null)
            {
                node.NextNode = nextNode;
            }
            else
            {
                buckets[bucket] = nextNode;
            }
        }

        private void Append(TObject node)
        {
            EntityId id = node.Id;
            int bucket = GetBucket(id);
            node.NextNode = this.buckets[bucket];
            buckets[bucket] = node;
        }

        /// <summary>
        /// The uint casts keep the index non-negative: a hash code of -7 is 4294967289 as uint, and
        /// with 17 buckets that gives bucket 11.
        /// </summary>
        private int GetBucket(EntityId id)
        {
            return (int)((uint)id.GetHashCode() % (uint)buckets.Length);
        }

        private static int GetHashSize(int minValue)
        {
            return MathUtils.FindPrime(minValue);
        }
    }

    /// <summary>
    /// Link data that BOIndex keeps for each object: the hash key the object was filed under and
    /// the next object in its chain.
    /// </summary>
    [DebuggerDisplay("HashKey={HashKey}")]
    internal struct BOIndexEntry<TObject>
        where TObject : BusinessObject
    {
        internal int HashKey;
        internal TObject NextNode;

        internal BOIndexEntry(int hashKey, TObject nextNode)
        {
            HashKey = hashKey;
            NextNode = nextNode;
        }

        /// <summary>
        /// Lets null be passed where an entry is expected, giving the empty entry with HashKey 0
        /// and no next node.
        /// </summary>
        public static implicit operator BOIndexEntry<TObject>(Null v)
        {
            return default(BOIndexEntry<TObject>);
        }
    }

    /// <summary>
    /// The index itself holds only bucket heads and a count; every entry read and write goes
    /// through the controller.
    /// </summary>
    internal struct BOIndex<TObject>
        where TObject : BusinessObject
    {
        private IBOIndexController<TObject> controller;
        private TObject[] buckets;
        private int count;

        public BOIndex(IBOIndexController<TObject> controller)
        {
            this = default(BOIndex<TObject>);
            this.controller = controller;
            this.buckets = Array<TObject>.Empty;
        }

        /// <summary>
        /// A default-constructed index has no controller and is inactive.
        /// </summary>
        public bool IsActive => controller != null;

        public int Count => count;

        /// <summary>
        /// Yields objects whose stored hash key matches, so objects with different keys but the
        /// same hash are returned too.
        /// </summary>
        public Enumerator GetEnumerator(int hashCode) => new Enumerator(this, hashCode);

        public Iterator FindAll(int hashCode) => new Iterator(GetEnumerator(hashCode));

        public void Add(TObject item)
        {
            Extend(1);
            Append(item);
            ++count;
        }

        /// <summary>
        /// Uses the hash key stored for the object rather than a fresh one, so it still finds the
        /// object after its key values change.
        /// </summary>
        public bool Remove(TObject item)
        {
            BOIndexEntry<TObject> itemEntry = GetEntry(item);
            if (itemEntry.HashKey == 0)
                return false;

            int bucket = GetBucket(itemEntry.HashKey);
            TObject lastNode = default(TObject);
            for (var node = buckets[bucket]; node != null; node = GetEntry(node).NextNode)
            {
                if (node == item)
                {
                    Link(bucket, lastNode, itemEntry.NextNode);
                    SetEntry(item, null);
                    --count;
                    return true;
                }

                lastNode = node;
            }

            return false;
        }

        /// <summary>
        /// Refiles an object whose hash changed and returns false when it is not indexed or its key
        /// is the same. If both keys fall in the same bucket, only the stored key is rewritten;
        /// with 17 buckets, keys 5 and 22 both map to bucket 5. Otherwise the object is unlinked
        /// and pushed onto the head of its new bucket, and count is unchanged.
        /// </summary>
        public bool Update(TObject item)
        {
            BOIndexEntry<TObject> itemEntry = GetEntry(item);
            if (itemEntry.HashKey == 0)
                return false;

            int newHashKey = GetHashKey(item);
            if (newHashKey == itemEntry.HashKey)
                return false;

            int bucket = GetBucket(itemEntry.HashKey);
            if (bucket == GetBucket(newHashKey))
            {
                itemEntry.HashKey = newHashKey;
                SetEntry(item, itemEntry);
                return true;
            }

            TObject lastNode = default(TObject);
            for (var node = buckets[bucket]; node != null; node = GetEntry(node).NextNode)
            {
                if (node == item)
                {
                    Link(bucket, lastNode, itemEntry.NextNode);

                    Append(node, newHashKey);
                    return true;
                }

                lastNode = node;
            }

            return false;
        }

        /// <summary>
        /// Resets every object's entry to the empty one, marking each as not indexed; the bucket
        /// array is kept.
        /// </summary>
        public void Clear()
        {
            if (this.count == 0)
                return;
            for (int i = 0; i < this.buckets.Length; i++)
            {
                var node = buckets[i];
                if (node != null)
                {
                    buckets[i] = default(TObject);
                    do
                    {
                        var entry = GetEntry(node);
                        SetEntry(node, null);
                        node = entry.NextNode;
                    }
                    while (node != null);
                }
            }

            this.count = 0;
        }

        public void TrimToZero()
        {
            Clear();
            this.buckets = Array<TObject>.Empty;
        }

        /// <summary>
        /// An empty index drops its array; otherwise the array shrinks when it has more buckets
        /// than count/4, with a floor of 2.
        /// </summary>
        public void TrimExcess()
        {
            if (this.count == 0)
            {
                this.buckets = Array<TObject>.Empty;
                return;
            }

            int capacity = Math.Max(this.count / 4, 2);
            if (this.buckets.Length > capacity)
                Resize(capacity / 2);
        }

        private void Extend(int additionalCount)
        {
            int capacity = Math.Max((count + additionalCount) / 8, 8);
            if (buckets.Length < capacity)
                Resize(2 * capacity);
        }

        /// <summary>
        /// Refiles by the stored hash key without asking the controller again; the entry is read
        /// before Append replaces it.
        /// </summary>
        private void Resize(int newSize)
        {
            newSize = GetHashSize(newSize);

            if (this.buckets.Length == newSize)
                return;

            var items = buckets;
            buckets = ArrayHelper.Create<TObject>(newSize);
            for (int i = 0; i < items.Length; i++)
            {
                var node = items[i];
                while (node != null)
                {
                    var nextNode = GetEntry(node);
                    Append(node, nextNode.HashKey);
                    node = nextNode.NextNode;
                }
            }
        }

        private void Link(int bucket, TObject node, TObject nextNode)
        {
            if (node != null)
            {
                var entry = GetEntry(node);
                entry.NextNode = nextNode;
                SetEntry(node, entry);
            }
            else
            {
                buckets[bucket] = nextNode;
            }
        }

        private void Append(TObject node)
        {
            Append(node, GetHashKey(node));
        }

        private void Append(TObject node, int hashKey)
        {
            int bucket = GetBucket(hashKey);
            SetEntry(node, new BOIndexEntry<TObject>(hashKey, this.buckets[bucket]));
            buckets[bucket] = node;
        }

        private BOIndexEntry<TObject> GetEntry(TObject item)
        {
            return controller.GetEntry(item);
        }

        private void SetEntry(TObject item, BOIndexEntry<TObject> value)
        {
            controller.SetEntry(item, value);
        }

        private int GetHashKey(TObject item)
        {
            return GetHashKey(controller.GetHashCode(item));
        }

        /// <summary>
        /// As a result, hash codes 0 and -1 both give key -1 and are stored and found together.
        /// </summary>
        private static int GetHashKey(int hashCode)
        {
            // pseudo-reserve for null and invalid hash code that is not 0.
            return hashCode == 0 ? -1 : hashCode;
        }

        private int GetBucket(int hashKey)
        {
            return (int)((uint)hashKey % (uint)buckets.Length);
        }

        private static int GetHashSize(int minValue)
        {
            return MathUtils.FindPrime(minValue);
        }

        /// <summary>
        /// Wraps an enumerator so that FindAll can be used in foreach. Each GetEnumerator returns a
        /// copy of the stored enumerator, which was reset when built, so every loop starts from the
        /// bucket head.
        /// </summary>
        public struct Iterator : IEnumerable<TObject>
        {
            private Enumerator source;

            internal Iterator(Enumerator source) { this.source = source; }

            public Enumerator GetEnumerator() => source;

            IEnumerator<TObject> IEnumerable<TObject>.GetEnumerator() => GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Holds a copy of the index struct, so it shares the bucket array but keeps the count from
        /// its creation.
        /// </summary>
        public struct Enumerator : IEnumerator<TObject>
        {
            private BOIndex<TObject> target;
            private int hashKey;
            private TObject next;
            private TObject current;

            /// <summary>
            /// The hash code goes through GetHashKey, so a code of 0 searches for key -1, the key
            /// Append stored it under.
            /// </summary>
            internal Enumerator(BOIndex<TObject> target, int hashCode)
            {
                this = default(Enumerator);
                this.target = target;
                this.hashKey = GetHashKey(hashCode);
                Reset();
            }

            public TObject Current => current;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            object IEnumerator.Current => Current;

            /// <summary>
            /// Reads the next link before returning and skips objects whose stored key differs,
            /// since one bucket holds several keys.
            /// </summary>
            public bool MoveNext()
            {
                current = next;
                while (current != null)
                {
                    var currentEntry = target.GetEntry(current);
                    next = currentEntry.NextNode;
                    if (currentEntry.HashKey == hashKey)
                        return true;
                    current = next;
                }

                next = default(TObject);
                return false;
            }

            /// <summary>
            /// An empty index starts with no node, which also avoids a modulus by a zero-length
            /// bucket array.
            /// </summary>
            public void Reset()
            {
                this.next = target.count == 0 ? default(TObject) : target.buckets[target.GetBucket(this.hashKey)];
                this.current = default(TObject);
            }

            public void Dispose()
            {
            }
        }
    }
}
