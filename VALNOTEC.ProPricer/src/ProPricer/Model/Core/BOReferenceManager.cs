/*
 * Counts references from sources to target business objects and keeps each target's Referenced
 * flag in step, calling OnReferenced on its first source and OnDereferenced when its last one
 * goes. Each distinct source–target pair is one ReferenceInfo with a use count, stored densely in
 * an array. Three hash indexes over array slots find entries by pair, by source and by target, and
 * every add, removal or slot move must update all three. A removal moves the last entry into the
 * freed slot, so slot numbers are not stable. TargetChanged forwards a target's change to the
 * owners of its active sources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	internal class BOReferenceManager {
		const int InitialCapacity = 256;
		/// <summary>
		/// TrimExcess only shrinks an array larger than this, and only when fewer than 2048 entries
		/// are in use.
		/// </summary>
		const int MaxCapacity = 4096;

		int count;
		ReferenceInfo[] buffer;
		EntryKeyService keyService;
		/// <summary>
		/// Holds at most one entry per pair, so AddReference raises its count instead of adding a
		/// duplicate.
		/// </summary>
		EntryIndex<(IBOReference source, BusinessObject target)> uniqueIndex;
		EntryIndex<IBOReference> sourceIndex;
		EntryIndex<BusinessObject> targetIndex;
		/// <summary>
		/// Holds targets that lost their last source until the removal scope ends, so
		/// OnDereferenced runs only once the array and indexes are consistent.
		/// </summary>
		DequeBuffer<BusinessObject> dereferencedTargetQueue = new DequeBuffer<BusinessObject>();

		/// <summary>
		/// While a scope is open, RemoveItem defers trimming. A RemovingEnumerator holds a copy of
		/// an index struct, and after SetCapacity that copy would still point at the old tables.
		/// </summary>
		int removeItemsScopeCount;
		int removeItemsStartCount = -1;

		/// <summary>
		/// The chain is cleared only when the outermost TargetChanged exits, so recipients gathered
		/// by nested calls stay in it until then.
		/// </summary>
		int changeNotificationScope;
		SetBuffer<BusinessObject> changeNotificationChain = new SetBuffer<BusinessObject>();

		internal BOReferenceManager() {
			keyService = new EntryKeyService(this);
			SetCapacity(InitialCapacity);
		}

		IReadOnlyList<ReferenceInfo> Items => (IReadOnlyList<ReferenceInfo>)buffer.Range(new IndexRange(0, count));

		/// <summary>
		/// For a pair that is already known, only the count rises. For a new pair, OnReferenced
		/// fires only if no other source had the target. Example: two fields of one buffer pointing
		/// at one target give one entry with count 2.
		/// </summary>
		public void AddReference(IBOReference source, BusinessObject target) {
			int slot = uniqueIndex.FindFirst(ReferenceInfo.UniqueKey(source, target));
			if (slot >= 0) {
				buffer[slot].AddReference();
			}
			else {
				AddItem(new ReferenceInfo(source, target));
				if (!target.IsReferenced()) {
					target.SetStateFlags(StateFlags.Referenced, true);
					OnReferenced(target);
				}
			}
		}

		/// <summary>
		/// The pair must be registered: otherwise FindFirst gives -1 and buffer[-1] throws. The
		/// target is unflagged only when no entry from any source remains.
		/// </summary>
		public void RemoveReference(IBOReference source, BusinessObject target) {
			int slot = uniqueIndex.FindFirst(ReferenceInfo.UniqueKey(source, target));
			// The ref lets the decrement change the stored struct, not a copy.
			ref ReferenceInfo item = ref buffer[slot];
			item.RemoveReference();
			if (item.References == 0) {
				RemoveItem(slot);
				if (!IsReferenced(target)) {
					target.SetStateFlags(StateFlags.Referenced, false);
					OnDereferenced(target);
				}
			}
		}

		/// <summary>
		/// Targets are already flagged, so only the entries are copied, counts included.
		/// </summary>
		public void CloneSourceReferences(IBOReference source, IBOReference newSource) {
			foreach (int slot in sourceIndex.FindAll(source)) {
				AddItem(buffer[slot].Clone(newSource));
			}
		}

		/// <summary>
		/// Removes every entry of the source whatever its count. OnDereferenced calls wait until
		/// EndRemoveItems, then run in reverse order of discovery because targets are pushed to and
		/// popped from the front.
		/// </summary>
		public void ClearSourceReferences(IBOReference source) {
			int releasedCount = 0;
			int dereferencedCount = 0;
			BeginRemoveItems();
			foreach (int slot in sourceIndex.GetRemovingIterator(source)) {
				BusinessObject target = buffer[slot].Target;
				RemoveItem(slot);
				releasedCount++;
				if (!IsReferenced(target)) {
					target.SetStateFlags(StateFlags.Referenced, false);
					dereferencedTargetQueue.AddToFront(target);
					dereferencedCount++;
				}
			}
			EndRemoveItems();
			if (releasedCount > 0) {
				for (int i = 0; i < dereferencedCount; i++) {
					OnDereferenced(dereferencedTargetQueue.RemoveFromFront());
				}
			}
		}

		/// <summary>
		/// Drops every entry pointing at the target and clears its flag without calling
		/// OnDereferenced; sources are told unless the workspace is disposing.
		/// </summary>
		public void ClearTargetReferences(BusinessObject target) {
			bool notifySources = !target.ComponentContext.Workspace.StateIs(StateFlags.Disposing);
			int releasedCount = 0;
			BeginRemoveItems();
			foreach (int slot in targetIndex.GetRemovingIterator(target)) {
				IBOReference source = buffer[slot].Source;
				RemoveItem(slot);
				releasedCount++;
				if (notifySources) {
					source.OnClearTargetReferences(target);
				}
			}
			EndRemoveItems();
			target.SetStateFlags(StateFlags.Referenced, false);
		}

		bool IsReferenced(BusinessObject target) => targetIndex.FindFirst(target) >= 0;

		public IEnumerable<IBOReference> GetActiveReferences(BusinessObject target) {
			foreach (int slot in targetIndex.FindAll(target)) {
				if (buffer[slot].IsActive) {
					yield return buffer[slot].Source;
				}
			}
		}

		public bool HasActiveReferences(BusinessObject target) {
			foreach (int slot in targetIndex.FindAll(target)) {
				if (buffer[slot].IsActive) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Inactive sources are asked too; a single refusal is enough.
		/// </summary>
		public bool HasNonDeletableReferences(BusinessObject target) {
			foreach (int slot in targetIndex.FindAll(target)) {
				if (!buffer[slot].Source.AllowDeleteReferenced(target)) {
					return true;
				}
			}
			return false;
		}

		void OnReferenced(BusinessObject target) => target.OnReferenced();

		void OnDereferenced(BusinessObject target) => target.OnDereferenced();

		/// <summary>
		/// Slot numbers are kept and only the bucket chains are rebuilt, with one bucket per slot.
		/// Example: the 257th add grows the array from 256 to 512.
		/// </summary>
		void SetCapacity(int newCapacity) {
			ReferenceInfo[] newBuffer = new ReferenceInfo[newCapacity];
			EntryIndex<(IBOReference, BusinessObject)> newUniqueIndex = new EntryIndex<(IBOReference, BusinessObject)>(keyService, newCapacity);
			EntryIndex<IBOReference> newSourceIndex = new EntryIndex<IBOReference>(keyService, newCapacity);
			EntryIndex<BusinessObject> newTargetIndex = new EntryIndex<BusinessObject>(keyService, newCapacity);
			if (count != 0) {
				Array.Copy(buffer, 0, newBuffer, 0, count);
				for (int slot = 0; slot < count; slot++) {
					newUniqueIndex.Insert(slot);
					newSourceIndex.Insert(slot);
					newTargetIndex.Insert(slot);
				}
			}
			buffer = newBuffer;
			uniqueIndex = newUniqueIndex;
			sourceIndex = newSourceIndex;
			targetIndex = newTargetIndex;
		}

		void BeginRemoveItems() {
			if (removeItemsScopeCount++ != 0) return;
			removeItemsStartCount = count;
		}

		/// <summary>
		/// Only the outermost End considers trimming, and only if entries were removed since the
		/// outermost Begin.
		/// </summary>
		void EndRemoveItems() {
			int removeItemsStartCount;
			if (--removeItemsScopeCount != 0) return;
			removeItemsStartCount = this.removeItemsStartCount;
			this.removeItemsStartCount = -1;
			if (count < removeItemsStartCount) TrimExcess();
		}

		/// <summary>
		/// Example: when count falls to 2000 in an 8192-slot array, the array shrinks to 4096.
		/// </summary>
		void TrimExcess() {
			if (buffer.Length > MaxCapacity && count < MaxCapacity / 2) {
				SetCapacity(MaxCapacity);
			}
		}

		/// <summary>
		/// The entry must be stored before Insert, because each index reads its key back from the
		/// buffer.
		/// </summary>
		int AddItem(ReferenceInfo value) {
			int slot = count;
			if (slot == buffer.Length) {
				SetCapacity(2 * buffer.Length);
			}
			buffer[slot] = value;
			uniqueIndex.Insert(slot);
			sourceIndex.Insert(slot);
			targetIndex.Insert(slot);
			count++;
			return slot;
		}

		/// <summary>
		/// Keeps entries dense in 0..count-1. Example: with count 5, removing slot 1 moves the
		/// entry at 4 into slot 1 and relinks its index nodes there. Clearing the last slot
		/// releases the references it held.
		/// </summary>
		void RemoveItem(int slot) {
			uniqueIndex.Remove(slot);
			sourceIndex.Remove(slot);
			targetIndex.Remove(slot);
			int lastSlot = count - 1;
			if (slot != lastSlot) {
				buffer[slot] = buffer[lastSlot];
				uniqueIndex.Replace(lastSlot, slot);
				sourceIndex.Replace(lastSlot, slot);
				targetIndex.Replace(lastSlot, slot);
			}
			buffer[lastSlot] = default;
			count--;
			if (removeItemsScopeCount == 0) TrimExcess();
		}

		void EnterChangeNotificationScope() {
			changeNotificationScope++;
		}

		void ExitChangeNotificationScope() {
			if (--changeNotificationScope == 0) {
				changeNotificationChain.Clear();
			}
		}

		/// <summary>
		/// Only recipients appended to the chain during this call, from scopeStart to scopeEnd, are
		/// notified. The target's hooks run before and after the owners are gathered.
		/// </summary>
		public void TargetChanged(BusinessObject target) {
			EnterChangeNotificationScope();
			try {
				int scopeStart = changeNotificationChain.Count;
				target.OnBeginAddChangeNotificationRecipients();
				foreach (int slot in targetIndex.FindAll(target)) {
					if (buffer[slot].IsActive) {
						AddChangeNotificationRecipient(buffer[slot].Source.Owner);
					}
				}
				target.OnEndAddChangeNotificationRecipients();
				int scopeEnd = changeNotificationChain.Count;
				for (var i = scopeStart; i < scopeEnd; i++) {
					changeNotificationChain.GetAt(i).OnReferencedObjectChanged(target);
				}
			}
			finally {
				ExitChangeNotificationScope();
			}
		}

		public bool AddChangeNotificationRecipient(BusinessObject recipient) {
			return recipient.AcceptsReferenceChangeNotifications() && changeNotificationChain.Put(recipient);
		}

		/// <summary>
		/// A set of doubly linked lists whose node numbers are entry slots. heads[b] is the first
		/// node of bucket b, or -1 if the bucket is empty. A node's Next of -1 ends its list, and
		/// the first node's Prev is the complement of its bucket, so unlinking it updates the head.
		/// Insert adds at the front.
		/// </summary>
		[DebuggerDisplay("Capacity = {Capacity}")]
		struct LinkedListTable {
			int[]	heads;
			Node[]	nodes;

			public LinkedListTable(int capacity) {
				heads = ArrayHelper.Create(capacity, -1);
				nodes = ArrayHelper.Create<Node>(capacity);
			}

			public int Capacity => heads.Length;

			public int GetFirst(int list) => heads[list];

			public int GetNext(int node) => nodes[node].Next;

			public int GetPrev(int node) => nodes[node].Prev;

			public void Insert(int list, int node) {
				// Example: bucket 3 is encoded as -4, and SetNodeNext turns it back into 3 with ~.
				int head = ~list, next = heads[list];
				LinkNodes(head, node);
				LinkNodes(node, next);
			}

			public void Remove(int node) {
				LinkNodes(nodes[node].Prev, nodes[node].Next);
				nodes[node] = default;
			}

			/// <summary>
			/// Gives newNode the position of node in its list; node's own links are left as they
			/// were.
			/// </summary>
			public void Replace(int node, int newNode) {
				LinkNodes(nodes[node].Prev, newNode);
				LinkNodes(newNode, nodes[node].Next);
			}

			void LinkNodes(int node, int next) {
				SetNodeNext(node, next);
				SetNodePrev(next, node);
			}

			void SetNodeNext(int node, int next) {
				if (node >= 0) {
					nodes[node].Next = next;
				}
				else {
					heads[~node]= next;
				}
			}

			/// <summary>
			/// A negative value is a head or the list end, neither of which has a Prev.
			/// </summary>
			void SetNodePrev(int node, int prev) {
				if (node >= 0) {
					nodes[node].Prev = prev;
				}
			}

			List<string> Lists {
				get {
					var result = new List<string>();
					for (int i = 0; i < Capacity; i++) {
						int item = GetFirst(i);
						if (item >= 0) {
							var sb = new StringBuilder();
							sb.Append("[").Append(i).Append("] {").Append(item);
							while ((item = GetNext(item)) >= 0) {
								sb.Append(", ").Append(item);
							}
							result.Add(sb.Append("}").ToString());
						}
					}
					return result;
				}
			}

			List<int> Items {
				get {
					var result = new List<int>();
					for (int i = 0; i < Capacity; i++) {
						for (int item = GetFirst(i); item >= 0; item = GetNext(item)) {
							result.Add(item);
						}
					}
					return result;
				}
			}

			[DebuggerDisplay("{DebugDisplay(),nq}"), DebuggerStepThrough]
			struct Node {
				public int Next;
				public int Prev;

				public bool IsEmpty => Prev == Next;

				string DebugDisplay() {
					if (IsEmpty) {
						return "(Empty)";
					}
					else {
						return string.Format("Prev={0}, Next={1}", Prev >= 0 ? Prev.ToString() : $"(Head#{~Prev})", Next >= 0 ? Next.ToString() : "(None)");
					}
				}
			}
		}

		/// <summary>
		/// Hash index from a key to the slots whose entries have that key. A slot's bucket comes
		/// from the key the mapper reads from the entry, and lookups walk the chain comparing keys,
		/// so buckets can mix keys.
		/// </summary>
		struct EntryIndex<TKey> {
			IMapper<int, TKey>				keyMapper;
			IEqualityComparer<TKey>			keyComparer;
			LinkedListTable					table;

			public EntryIndex(IMapper<int, TKey> keyMapper, int size) {
				this.keyMapper = keyMapper;
				this.keyComparer = EqualityComparer<TKey>.Default;
				this.table = new LinkedListTable(size);
			}

			public int FindFirst(TKey key) => FindFirst(key, table.GetFirst(GetKeyBucket(key)));

			public void Insert(int item) {
				table.Insert(GetItemBucket(item), item);
			}

			public void Remove(int item) {
				table.Remove(item);
			}

			public void Replace(int item, int newItem) {
				table.Replace(item, newItem);
			}

			public Iterator<RemovingEnumerator, int> GetRemovingIterator(TKey key) => new Iterator<RemovingEnumerator, int>(new RemovingEnumerator(this, key));

			public Iterator<Enumerator, int> FindAll(TKey key) => new Iterator<Enumerator, int>(new Enumerator(this, key));

			TKey GetItemKey(int item) => keyMapper.Map(item);

			/// <summary>
			/// The unsigned modulo keeps negative hashes inside 0..Capacity-1.
			/// </summary>
			int GetKeyBucket(TKey key) => (int)((uint)HashHelper.GetHashKey(keyComparer.GetHashCode(key)) % (uint)table.Capacity);

			int GetItemBucket(int item) => GetKeyBucket(GetItemKey(item));

			bool ItemKeyEquals(int item, TKey key) => keyComparer.Equals(GetItemKey(item), key);

			/// <summary>
			/// Returns the first matching slot from start onward, or -1; it also serves to resume a
			/// scan after a match.
			/// </summary>
			int FindFirst(TKey key, int start) {
				for (int item = start; item >= 0; item = table.GetNext(item)) {
					if (ItemKeyEquals(item, key)) {
						return item;
					}
				}
				return -1;
			}

			/// <summary>
			/// Finds the next match before the caller uses current.
			/// </summary>
			public struct Enumerator : System.Collections.Generic.IEnumerator<int> {
				EntryIndex<TKey>	target;
				TKey				key;
				int					current, next;

				internal Enumerator(EntryIndex<TKey> target, TKey key) {
					this = default;
					this.target = target;
					this.key = key;
					Reset();
				}

				public int Current => current;

				object System.Collections.IEnumerator.Current => Current;

				public void Reset() {
					current = -1;
					next = target.FindFirst(key);
				}

				public bool MoveNext() {
					if (next >= 0) {
						current = next;
						next = target.FindFirst(key, target.table.GetNext(current));
						return true;
					}
					else {
						current = -1;
						return false;
					}
				}

				public void Dispose() {
				}
			}

			/// <summary>
			/// Lets the caller remove the current slot between MoveNext calls. If current's saved
			/// neighbours still match, it goes on from next; otherwise it restarts at prev's
			/// successor, or at the bucket head when prev is negative. Example: after RemoveItem
			/// moves the last entry into current's slot, the links differ, so the scan resumes at
			/// prev's new successor.
			/// </summary>
			public struct RemovingEnumerator : IEnumerator<int> {
				EntryIndex<TKey>	target;
				TKey				key;
				int					bucket, prev, next, current;

				internal RemovingEnumerator(EntryIndex<TKey> target, TKey key) {
					this.target = target;
					this.key = key;
					this.bucket = target.GetKeyBucket(key);
					this.prev = this.next = this.current = -1;
				}

				public int Current => current;

				object System.Collections.IEnumerator.Current => Current;

				public void Reset() {
					prev = next = current = -1;
				}

				public bool MoveNext() {
					int start;
					if (current < 0) {
						start = target.table.GetFirst(bucket);
					}
					else {
						start = prev == target.table.GetPrev(current) && next == target.table.GetNext(current) ? next : (prev < 0 ? target.table.GetFirst(bucket) : target.table.GetNext(prev));
					}
					current = target.FindFirst(key, start);
					if (current < 0) {
						return false;
					}
					prev = target.table.GetPrev(current);
					next = target.table.GetNext(current);
					return true;
				}

				public void Dispose() {
				}
			}
		}

		/// <summary>
		/// Keys are read from the manager's live buffer, which is why AddItem writes an entry
		/// before inserting it.
		/// </summary>
		class EntryKeyService : IMapper<int, (IBOReference, BusinessObject)>, IMapper<int, IBOReference>, IMapper<int, BusinessObject> {
			BOReferenceManager target;
			public EntryKeyService(BOReferenceManager target) {
				this.target = target;
			}

			(IBOReference, BusinessObject) IMapper<int, (IBOReference, BusinessObject)>.Map(int source) {
				return ReferenceInfo.UniqueKey(target.buffer[source]);
			}

			IBOReference IMapper<int, IBOReference>.Map(int source) {
				return target.buffer[source].Source;
			}

			BusinessObject IMapper<int, BusinessObject>.Map(int source) {
				return target.buffer[source].Target;
			}
		}

		/// <summary>
		/// IsActive is read live from the source; RemoveReference throws rather than letting the
		/// count go below zero.
		/// </summary>
		[DebuggerStepThrough, DebuggerDisplay("From: {Source} To: {Target} Count: {References} Status: {IsActive ? \"Active\" : \"Inactive\"}")]
		struct ReferenceInfo {
			readonly IBOReference		source;
			readonly BusinessObject		target;
			int							references;

			public IBOReference Source => source;

			public BusinessObject Target => target;

			public bool IsActive => source.IsActive;
			
			public int References => references;

			internal ReferenceInfo(IBOReference source, BusinessObject target, int references = 1) {
				this.source = source;
				this.target = target;
				this.references = references;
			}

			internal ReferenceInfo Clone(IBOReference newSource) => new ReferenceInfo(newSource, target, references);

			internal void AddReference() {
				references++;
			}

			internal void RemoveReference() {
				if (references == 0) {
					throw new InvalidOperationException();
				}
				references--;
			}

			public static (IBOReference source, BusinessObject target) UniqueKey(IBOReference source, BusinessObject target) {
				return (source, target);
			}

			public static (IBOReference source, BusinessObject target) UniqueKey(ReferenceInfo item) {
				return (item.source, item.target);
			}
		}
	}
}
