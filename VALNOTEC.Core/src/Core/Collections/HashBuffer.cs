/*
 * Keeps entries in a chained hash table whose buckets and entries share one array of Slot values,
 * with each entry's key taken from it by the key extractor and compared with the key comparer. A
 * slot's index is both a bucket number and the place of one entry: its first field heads that
 * bucket's chain, while its entry and next fields hold an entry and link it into the chain for its
 * own key's bucket. Removed slots form a free list through next, and AddEntry takes from that list
 * before it appends at usedSlots or doubles a full array. Slot numbers stay fixed when the array
 * grows, and the enumerators walk the same array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace VALNOTEC.Core.Collections {
	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	partial struct HashBuffer<TEntry, TKey> : ISerializable {
		readonly IMapper<TEntry, TKey> keyExtractor;
		readonly IEqualityComparer<TKey> keyComparer;
		/// <summary>
		/// Its length is both the bucket count and the entry capacity; it stays null until a
		/// positive capacity is given or an entry is added.
		/// </summary>
		Slot[] buffer;

		int count;
		/// <summary>
		/// Every slot below this index has been handed out at least once; a slot here that holds no
		/// entry is on the free list.
		/// </summary>
		int usedSlots;
		/// <summary>
		/// Head of the free list of removed slots, linked through NextEntry; MaxHashSize means the
		/// list is empty.
		/// </summary>
		int freeSlot;

		const string KeyExtractorName = "KeyExtractor";
		const string KeyComparerName = "KeyComparer";
		const string EntriesName = "Entries";
		const int MinHashSize = 16;
		/// <summary>
		/// MaxHashSize doubles as the end-of-chain and empty-list marker, so a real slot index is
		/// never equal to it.
		/// </summary>
		const int MaxHashSize = int.MaxValue; 

		public HashBuffer(int capacity, IMapper<TEntry, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer) {
			// Zeroes every field first so the struct is fully assigned before the rest runs.
			this = new HashBuffer<TEntry, TKey>();
			freeSlot = MaxHashSize;
			// A capacity of zero or less leaves buffer null; the first AddEntry then builds an
			// array of MinHashSize slots.
			if(capacity > 0) {
				CreateInitialBuffer(capacity);
			}
			this.keyExtractor = keyExtractor;
			this.keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
		}

		public IMapper<TEntry, TKey> KeyExtractor {
			get { return keyExtractor; }
		}
		public IEqualityComparer<TKey> KeyComparer {
			get { return keyComparer; }
		}
		public int Capacity { get { return buffer == null ? 0 : buffer.Length; } }
		public int Count { get { return count; } }

		public bool ContainsEntry(int slot) {
			// The range is checked first, so a slot never handed out reads as empty instead of
			// throwing.
			return (slot >= 0) && (slot < usedSlots) && buffer[slot].ContainsEntry;
		}

		public int LastEntry {
			get {
				if(count > 0) {
					// Scans down from the highest handed-out slot; with count zero the scan is
					// skipped and -1 is returned.
					for(int i = usedSlots - 1; i >= 0; i--) {
						if(buffer[i].ContainsEntry)
							return i;
					}
				}
				return -1;
			}
		}

		public TEntry this[int slot] {
			get { return buffer[slot].Entry; }
			// Replaces the stored value in place without relinking, so the slot stays on the chain
			// chosen from the old value's key.
			set { buffer[slot].SetEntry(value); }
		}

		public TKey GetKey(int slot) {
			return ExtractKey(buffer[slot].Entry);
		}
		public TKey ExtractKey(TEntry value) {
			return keyExtractor.Map(value);
		}

		public int AddEntry(TEntry value) {
			int entry;
			// Reuses the most recently freed slot before growing; growth therefore only happens
			// when the free list is empty.
			if(freeSlot != MaxHashSize) {
				entry = freeSlot;
				freeSlot = buffer[entry].NextEntry;
			} else {
				if(buffer == null) {
					CreateInitialBuffer(0);
				}
				else if(usedSlots == buffer.Length) {
					ResizeBuffer();
				}
				entry = usedSlots;
				usedSlots++;
			}
			TKey key = ExtractKey(value);
			int hashValue = GetHashValue(keyComparer.GetHashCode(key));
			int bucket = GetBucket(hashValue);
			buffer[entry].SetEntry(value);
			// The entry is pushed onto the head of its bucket's chain, so among equal keys the
			// last one added is found first; no check for an existing equal key is made, so
			// duplicates are kept.
			buffer[entry].NextEntry = buffer[bucket].FirstEntry;
			buffer[bucket].FirstEntry = entry;
			count++;
			return entry;
		}

		public int FindEntry(TKey key) {
			if(count > 0) {
				int hashValue = GetHashValue(keyComparer.GetHashCode(key));
				int bucket = GetBucket(hashValue);
				int entry = buffer[bucket].FirstEntry;
				// The count check above keeps a null buffer from being read; the chain ends at the
				// MaxHashSize marker.
				while(entry != MaxHashSize) {
					if(keyComparer.Equals(key, GetKey(entry)))
						return entry;
					entry = buffer[entry].NextEntry;
				}
			}
			return -1;
		}

		public int FindEntry<TKeySurrogate>(TKeySurrogate key)
			where TKeySurrogate : IKeySurrogate {
			if(count > 0) {
				// The surrogate's GetKeyHashCode picks the bucket, so it must hash the same way
				// the key comparer hashes the matching key, or that entry is never reached.
				int hashValue = GetHashValue(key.GetKeyHashCode());
				int bucket = GetBucket(hashValue);
				int entry = buffer[bucket].FirstEntry;
				while(entry != MaxHashSize) {
					if(key.KeyEquals(GetKey(entry)))
						return entry;
					entry = buffer[entry].NextEntry;
				}
			}
			return -1;
		}

		public FilteredEnumerator<TCriteria> FindEntries<TCriteria>(TCriteria criteria)
			where TCriteria : IEquatable<TKey> {
			return new FilteredEnumerator<TCriteria>(this, criteria);
		}
		public int CountEntries<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<TKey> {
			int result = 0;
			if(count > 0) {
				// The criteria's own GetHashCode selects the bucket rather than keyComparer, so
				// both must agree for equal keys; every match in that one chain is counted,
				// duplicates included.
				int hashValue = GetHashValue(criteria.GetHashCode());
				int bucket = GetBucket(hashValue);
				int entry = buffer[bucket].FirstEntry;
				while(entry != MaxHashSize) {
					if(criteria.Equals(GetKey(entry))) {
						result++;
					}
					entry = buffer[entry].NextEntry;
				}
			}
			return result;
		}
		public int FindFirstEntry<TCriteria>(TCriteria criteria)
			where TCriteria : IEquatable<TKey> {
			if(count > 0) {
				int hashValue = GetHashValue(criteria.GetHashCode());
				int bucket = GetBucket(hashValue);
				int entry = buffer[bucket].FirstEntry;
				while(entry != MaxHashSize) {
					if(criteria.Equals(GetKey(entry))) {
						return entry;
					}
					entry = buffer[entry].NextEntry;
				}
			}
			return -1;
		}
		public bool ExistsEntry<TCriteria>(TCriteria criteria)
			where TCriteria : IEquatable<TKey> {
			return FindFirstEntry(criteria) != -1;
		}

		public void RemoveEntry(int slot) {
			// The slot must hold an entry: the walk stops only on reaching it, and it records the
			// predecessor so the link can be spliced out.
			int hash = GetHashValue(keyComparer.GetHashCode(GetKey(slot)));
			int bucket = GetBucket(hash);
			int prev = MaxHashSize;
			int i = buffer[bucket].FirstEntry;
			while(i != slot) {
				prev = i;
				i = buffer[i].NextEntry;
			}
			RemoveEntry(bucket, slot, prev);
		}
		public int RemoveEntries<TKeyCriteria>(TKeyCriteria criteria)
			where TKeyCriteria : IEquatable<TKey> {
			int result = 0;
			if(count > 0) {
				int hashValue = GetHashValue(criteria.GetHashCode());
				int bucket = GetBucket(hashValue);
				int prev = MaxHashSize;
				// next is read before RemoveEntry because removal rewrites the slot's NextEntry
				// into a free-list link; prev advances only past kept entries, so it always names
				// the live predecessor.
				for(int entry = buffer[bucket].FirstEntry, next; entry != MaxHashSize; entry = next) {
					int current = entry;
					next = buffer[current].NextEntry;
					if(criteria.Equals(GetKey(current))) {
						RemoveEntry(bucket, current, prev);
						result++;
					}
					else {
						prev = current;
					}
				}
			}
			return result;
		}
		public void Clear() {
			// With count zero nothing is reset, so slots freed by earlier removals remain on the
			// free list.
			if(count == 0) {
				return;
			}
			// Clearing the slots below usedSlots drops their entries and ContainsEntry flags;
			// every slot also carries a bucket head, so all of them are reset next.
			Array.Clear(buffer, 0, usedSlots);
			InitializeBuckets(buffer);
			count = 0;
			usedSlots = 0;
			freeSlot = MaxHashSize;
		}
		public Enumerator GetEnumerator() {
			return new Enumerator(this);
		}

		HashBuffer(HashBuffer<TEntry, TKey> source) {
			// Copying the struct copies the counters but shares the array reference, so the array
			// is replaced by CloneHelper.CloneArray's result.
			this = source;
			buffer = CloneHelper.CloneArray(source.buffer);
		}
		public HashBuffer<TEntry, TKey> Clone() {
			return new HashBuffer<TEntry, TKey>(this);
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue(KeyExtractorName, keyExtractor, typeof(IMapper<TEntry, TKey>));
			info.AddValue(KeyComparerName, keyComparer, typeof(IEqualityComparer<TKey>));
			// Only the entries are written, in enumeration order with the highest slot first; an
			// empty buffer writes null, and neither slot numbers nor free slots are kept.
			var entries = (TEntry[])null;
			if(count > 0) {
				entries = new TEntry[count];
				int n = 0;
				foreach(var entry in this) {
					entries[n++] = entry.Value;
				}
			}
			info.AddValue(EntriesName, entries, typeof(TEntry[]));
		}
		HashBuffer(SerializationInfo info, StreamingContext context)
			: this(0, DeserializeKeyExtractor(info), DeserializeKeyComparer(info)) {
			TEntry[] entries = (TEntry[])info.GetValue(EntriesName, typeof(TEntry[]));
			if(entries != null && entries.Length > 0) {
				CreateInitialBuffer(entries.Length);
				foreach(TEntry entry in entries) {
					int hash = GetHashValue(keyComparer.GetHashCode(ExtractKey(entry)));
					int bucket = GetBucket(hash);
					// Entries are packed into slots 0 to n-1 with no gaps, so slot numbers can
					// differ from before: entries saved from slots 5 and 2 land in slots 0 and 1.
					int i = count;
					buffer[i].SetEntry(entry);
					buffer[i].NextEntry = buffer[bucket].FirstEntry;
					buffer[bucket].FirstEntry = i;
					count++;
				}
				usedSlots = count;
			}
		}
		static IMapper<TEntry, TKey> DeserializeKeyExtractor(SerializationInfo info) {
			return (IMapper<TEntry, TKey>)info.GetValue(KeyExtractorName, typeof(IMapper<TEntry, TKey>));
		}
		static IEqualityComparer<TKey> DeserializeKeyComparer(SerializationInfo info) {
			return (IEqualityComparer<TKey>)info.GetValue(KeyComparerName, typeof(IEqualityComparer<TKey>));
		}
		void CreateInitialBuffer(int capacity) {
			int size = GetHashSize(capacity);
			buffer = new Slot[size];
			InitializeBuckets(buffer);
		}
		void ResizeBuffer() {
			// Doubles usedSlots, capped so the sum cannot pass int.MaxValue: 16 used gives 32, and
			// 2^30 used gives int.MaxValue; once usedSlots is int.MaxValue the size cannot grow
			// and the check below throws.
			int minSize = usedSlots + Math.Min(usedSlots, MaxHashSize - usedSlots);
			int size = GetHashSize(minSize);
			if(size == usedSlots) {
				throw new ArgumentOutOfRangeException("capacity");
			}
			var oldBuffer = buffer;
			var newBuffer = new Slot[size];
			// Copying keeps each entry at its slot number along with its ContainsEntry flag; the
			// bucket heads are then reset and every entry is relinked for the new length, and
			// since the free list is empty here, each slot below usedSlots holds an entry.
			Array.Copy(oldBuffer, 0, newBuffer, 0, usedSlots);
			InitializeBuckets(newBuffer);
			for(int i = 0; i < usedSlots; i++) {
				int hash = GetHashValue(keyComparer.GetHashCode(GetKey(i)));
				int bucket = GetBucket(hash, size);
				newBuffer[i].NextEntry = newBuffer[bucket].FirstEntry;
				newBuffer[bucket].FirstEntry = i;
			}
			buffer = newBuffer;
		}
		static void InitializeBuckets(Slot[] buffer) {
			for(int n = 0; n < buffer.Length; n++) {
				// The FirstEntry setter keeps the sign bit, so this leaves ContainsEntry flags
				// intact.
				buffer[n].FirstEntry = MaxHashSize;
			}
		}
		int GetBucket(int hashValue) {
			return GetBucket(hashValue, buffer.Length);
		}
		static int GetBucket(int hashValue, int hashSize) {
			// Unsigned modulo keeps negative hash codes in range: -1 becomes 4294967295, which
			// modulo 16 gives bucket 15.
			return (int)(((uint)hashValue) % ((uint)hashSize));
		}
		static int GetHashValue(int hashCode) {
			return hashCode;
		}
		static int GetHashSize(int minSize) {
			// Tries 16, 32, 64 and so on, so 17 gives 32; after 2^30 the shift turns negative,
			// ending the loop with int.MaxValue.
			for(int n = MinHashSize; n > 0; n <<= 1) {
				if(n >= minSize)
					return n;
			}
			return MaxHashSize;
		}
		void RemoveEntry(int bucket, int entry, int prev) {
			// A prev of MaxHashSize means the entry heads its chain, so the bucket head is moved
			// on instead.
			if(prev == MaxHashSize) {
				buffer[bucket].FirstEntry = buffer[entry].NextEntry;
			}
			else {
				buffer[prev].NextEntry = buffer[entry].NextEntry;
			}
			// The slot's entry is reset to default and the slot is pushed onto the free list for
			// AddEntry to reuse.
			buffer[entry].ClearEntry();
			buffer[entry].NextEntry = freeSlot;
			freeSlot = entry;
			count--;
		}

		/// <summary>
		/// The first field belongs to the bucket with this slot's index, while entry and next
		/// belong to whatever entry sits in this slot; the two are unrelated.
		/// </summary>
		struct Slot {
			public const int Empty = MaxHashSize;
			int first;
			int next;
			TEntry entry;
			public int FirstEntry {
				// The sign bit of first is the ContainsEntry flag, so the head index is masked to
				// the low 31 bits and the setter leaves the flag untouched.
				get { return first & int.MaxValue; }
				set { first = (first & int.MinValue) | value; }
			}
			public int NextEntry {
				get { return next; }
				set { next = value; }
			}
			public bool ContainsEntry {
				get { return first < 0; }
				private set {
					if(value)
						first |= int.MinValue;
					else
						first &= int.MaxValue;
				}
			}
			public TEntry Entry {
				get { return entry; }
				private set { entry = value; }
			}
			public void SetEntry(TEntry value) {
				this.Entry = value;
				this.ContainsEntry = true;
			}
			public void ClearEntry() {
				this.Entry = default(TEntry);
				this.ContainsEntry = false;
			}
		}
		public partial struct FilteredEnumerator<TKeyCriteria> : IEnumerator<KeyValuePair<int, TEntry>>
			where TKeyCriteria : IEquatable<TKey> {
			/// <summary>
			/// A copy of the buffer struct, whose array is shared with the original.
			/// </summary>
			HashBuffer<TEntry, TKey> buffer;
			TKeyCriteria criteria;
			int slot;
			KeyValuePair<int, TEntry> current;
			internal FilteredEnumerator(HashBuffer<TEntry, TKey> buffer, TKeyCriteria criteria) {
				this = new FilteredEnumerator<TKeyCriteria>();
				this.buffer = buffer;
				this.criteria = criteria;
				Reset();
			}

			#region IEnumerator<KeyValuePair<int, TEntry>> Members

			public void Reset() {
				if(buffer.count > 0) {
					// Starts at the head of the chain for the criteria's hash code; with count
					// zero the enumeration is empty from the start.
					int hashValue = GetHashValue(criteria.GetHashCode());
					int bucket = buffer.GetBucket(hashValue);
					slot = buffer.buffer[bucket].FirstEntry;
				}
				else {
					slot = MaxHashSize;
				}
				current = new KeyValuePair<int, TEntry>(-1, default(TEntry));
			}
			public KeyValuePair<int, TEntry> Current { get { return current; } }

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current { get { return Current; } }
			public bool MoveNext() {
				// Walks the chain of the criteria's bucket and stops on each entry whose key
				// matches.
				while(slot != MaxHashSize) {
					int entry = slot;
					// The slot is advanced before the test so that the next call resumes after a
					// match.
					slot = buffer.buffer[entry].NextEntry;
					if(criteria.Equals(buffer.GetKey(entry))) {
						current = new KeyValuePair<int, TEntry>(entry, buffer.buffer[entry].Entry);
						return true;
					}
				}
				current = new KeyValuePair<int, TEntry>(-1, default(TEntry));
				return false;
			}
			public void Dispose() {
			}

			#endregion
		}
		public struct Enumerator : IEnumerator<KeyValuePair<int, TEntry>> {
			HashBuffer<TEntry, TKey> buffer;
			int slot;
			int count;
			KeyValuePair<int, TEntry> current;
			internal Enumerator(HashBuffer<TEntry, TKey> buffer) {
				this = new Enumerator();
				this.buffer = buffer;
				Reset();
			}

			#region IEnumerator<KeyValuePair<int, TEntry>> Members

			public void Reset() {
				// Captures usedSlots and count, so MoveNext stops after that many entries instead
				// of scanning down to slot 0.
				slot = buffer.usedSlots;
				count = buffer.count;
				current = new KeyValuePair<int, TEntry>(-1, default(TEntry));
			}
			public KeyValuePair<int, TEntry> Current { get { return current; } }

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current { get { return Current; } }
			public bool MoveNext() {
				if(count > 0) {
					do {
						// Steps down past freed slots, so entries come out from the highest slot
						// to the lowest.
						slot--;
					} while(!buffer.buffer[slot].ContainsEntry);
					current = new KeyValuePair<int, TEntry>(slot, buffer.buffer[slot].Entry);
					count--;
					return true;
				}
				else {
					current = new KeyValuePair<int, TEntry>(-1, default(TEntry));
					return false;
				}
			}
			public void Dispose() {
			}
			#endregion
		}
	}
}
