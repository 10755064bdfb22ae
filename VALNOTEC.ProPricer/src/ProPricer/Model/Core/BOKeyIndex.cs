/*
 * Keeps a chained hash index over business objects in which each object's chain link and stored
 * hash key live on the object itself, read and written through the controller's GetHandle and
 * SetHandle, while the index holds only an array of chain heads and a count. Add, Remove and
 * Update splice objects into or out of one bucket's chain, and Resize rebuilds every chain from
 * the stored hash keys. Lookups by key or by raw hash code return an Enumerator that walks a
 * single bucket's chain. The Enumerator keeps a copy of the index struct, so it sees the buckets
 * array and count as they were when it was created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	//--------------------------------------------------------------------------
	internal struct BOKeyIndex<TKey, TObject> where TObject : CoreObject
	{
		/// <summary>
		/// A null controller leaves the index inactive, so Add, Remove, Update and the trim methods
		/// do nothing.
		/// </summary>
		private IBOKeyIndexController<TKey, TObject> controller;
		/// <summary>
		/// Each slot holds the head of a chain, and the rest of the chain is linked through each
		/// object's Handle.NextNode.
		/// </summary>
		private TObject[] buckets;
		private int count;

		public BOKeyIndex(IBOKeyIndexController<TKey, TObject> controller) : this()
		{
			this.controller = controller;
			this.buckets = VALNOTEC.Core.Array<TObject>.Empty;
		}

		public bool IsActive
		{
			get { return controller != null; }
		}

		public int Count
		{
			get { return count; }
		}

		public Enumerator GetEnumerator(TKey key)
		{
			return new Enumerator(this, (VALNOTEC.Core.Optional<TKey>)key);
		}

		public Iterator FindAll(TKey key)
		{
			return new Iterator(GetEnumerator(key));
		}

		public Enumerator GetHashCodeEnumerator(int hashCode)
		{
			return new Enumerator(this, (VALNOTEC.Core.Optional<TKey>)VALNOTEC.Core.Null.Value, hashCode);
		}

		public Iterator FindAllByHashCode(int hashCode)
		{
			return new Iterator(GetHashCodeEnumerator(hashCode));
		}

		public void Add(TObject item)
		{
			if (!IsActive) return;
			// Extend has to grow the array before Append, so that GetBucket never takes a modulo
			// by an empty array's length.
			Extend(1);
			Append(item);
			count++;
		}

		public bool Remove(TObject item)
		{
			if (!IsActive) return false;
			// A default Handle has HashKey 0, and stored hash keys are never 0, so 0 means the
			// item is not in the index.
			var a /*handle*/ = GetHandle(item);
			if (a.HashKey == 0) return false;
			int b = GetBucket(a.HashKey);
			TObject prevNode = null;
			// The chain is found from the hash key stored on the item, not a freshly computed one,
			// so a changed key doesn't send the search to the wrong bucket.
			for (TObject node = buckets[b]; node != null; node = GetHandle(node).NextNode)
			{
				if (node == item)
				{
					Link(b, prevNode, a.NextNode);
					// Resetting the handle to default marks the item as not indexed, so a second
					// Remove returns false.
					SetHandle(item, new Handle());
					count--;
					return true;
				}
				prevNode = node;
			}
			return false;
		}

		public bool Update(TObject item)
		{
			if (!IsActive) return false;
			Handle handle = GetHandle(item);
			if (handle.HashKey == 0) return false;
			int h = GetHashKey(item);
			// The return value is false when the item isn't indexed or its hash key hasn't
			// changed, and true only when its stored hash key was rewritten; the count never
			// changes.
			if (h == handle.HashKey) return false;
			int newBucket = GetBucket(handle.HashKey);
			// When the old and new hash keys land in the same bucket, the item keeps its place in
			// the chain and only its stored hash key is overwritten.
			if (newBucket == GetBucket(h))
			{
				SetHandle(item, new Handle(h, handle.NextNode));
				return true;
			}
			TObject prevNode = null;
			for (TObject node = buckets[newBucket]; node != null; node = GetHandle(node).NextNode)
			{
				if (node == item)
				{
					Link(newBucket, prevNode, handle.NextNode);
					Append(node, h);
					return true;
				}
				prevNode = node;
			}
			return false;
		}

		public void Clear()
		{
			if (count == 0) return;
			for (int i = 0; i < buckets.Length; i++)
			{
				TObject node = buckets[i];
				if (node != null)
				{
					buckets[i] = null;
					do
					{
						Handle handle = GetHandle(node);
						// Every handle is reset so that each former member reads as not indexed;
						// the buckets array keeps its size.
						SetHandle(node, new Handle());
						node = handle.NextNode;
					}
					while (node != null);
				}
			}
			count = 0;
		}

		public void TrimToZero()
		{
			if (!IsActive) return;
			Clear();
			buckets = VALNOTEC.Core.Array<TObject>.Empty;
		}

		public void TrimExcess()
		{
			if (!IsActive) return;
			if (count == 0)
			{
				buckets = VALNOTEC.Core.Array<TObject>.Empty;
				return;
			}
			// Example: with count 40, minSize is 10, so an array longer than 10 is resized from a
			// request of 5.
			int minSize = Math.Max(count / 4, 2);
			if (buckets.Length > minSize)
			{
				Resize(minSize / 2);
			}
		}

		private void Extend(int additionalCount)
		{
			// Growth is driven by about eight objects per bucket. Example: the first Add computes
			// max(1/8, 8) = 8, the empty array is shorter, and Resize is asked for 16.
			int newSize = Math.Max((count + additionalCount) / 8, 8);
			if (buckets.Length >= newSize) return;
			Resize(2 * newSize);
		}

		private void Resize(int newSize)
		{
			// MathUtils.FindPrime chooses the actual length from the requested one; when it equals
			// the current length no rehash is done.
			newSize = GetHashSize(newSize);
			if (buckets.Length == newSize) return;
			TObject[] oldBuckets = buckets;
			buckets = new TObject[newSize];
			for (int i = 0; i < oldBuckets.Length; i++)
			{
				TObject node = oldBuckets[i];
				while (node != null)
				{
					Handle handle = GetHandle(node);
					// Rehashing reuses the stored hash keys, so the controller's hash function
					// isn't called again.
					Append(node, handle.HashKey);
					node = handle.NextNode;
				}
			}
		}

		private void Link(int bucket, TObject node, TObject nextNode)
		{
			// A null predecessor means the node was the chain head, so the bucket slot itself is
			// repointed.
			if (node != null)
			{
				SetHandle(node, new Handle(GetHandle(node).HashKey, nextNode));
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
			int i = GetBucket(hashKey);
			// New nodes are pushed onto the front of their chain, taking the old head as their
			// next link.
			SetHandle(node, new Handle(hashKey, buckets[i]));
			buckets[i] = node;
		}

		private Handle GetHandle(TObject item)
		{
			return controller.GetHandle(item);
		}

		private void SetHandle(TObject item, Handle value)
		{
			controller.SetHandle(item, value);
		}

		public TKey GetKey(TObject item)
		{
			return controller.GetKey(item);
		}

		private bool Equals(TKey x, TKey y)
		{
			return controller.Equals(x, y);
		}

		private int GetHashKey(TKey key)
		{
			int result = controller.GetHashCode(key);
			return GetHashKey(result);
		}

		private int GetHashKey(TObject item)
		{
			return GetHashKey(GetKey(item));
		}

		private static int GetHashKey(int hashCode)
		{
			// 0 is remapped to -1 because a hash key of 0 is the not-indexed marker.
			return (hashCode == 0) ? -1 : hashCode;
		}

		private int GetBucket(int hashKey)
		{
			unchecked
			{
				// The cast to uint keeps negative hash keys from giving a negative index; for
				// example, -1 becomes 4294967295 before the modulo.
				return (int)((uint)(hashKey) % (uint)buckets.Length);
			}
		}

		private static int GetHashSize(int minValue)
		{
			return VALNOTEC.Core.MathUtils.FindPrime(minValue);
		}

		#region Private Types
		//----------------------------------------------------------------------
		[DebuggerDisplay("HashKey={HashKey}")]
		internal struct Handle
		{
			/// <summary>
			/// 0 only in the default Handle, which marks an object that is not in the index.
			/// </summary>
			internal int HashKey;
			internal TObject NextNode;

			internal Handle(int hashKey, TObject nextNode)
			{
				this.HashKey = hashKey;
				this.NextNode = nextNode;
			}
		}

		//----------------------------------------------------------------------
		public struct Iterator : IEnumerable<TObject>
		{
			private Enumerator source;

			internal Iterator(Enumerator source)
			{
				this.source = source;
			}

			public Enumerator GetEnumerator()
			{
				// Each call returns a copy of the stored enumerator, which was reset in its
				// constructor, so every foreach starts from the head of the bucket.
				return source;
			}

			IEnumerator<TObject> IEnumerable<TObject>.GetEnumerator()
			{
				return GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		//----------------------------------------------------------------------
		public struct Enumerator : IEnumerator<TObject>
		{
			private BOKeyIndex<TKey, TObject> target;
			private bool noKey;
			private TKey key;
			private int hashKey;
			private TObject next;
			private TObject current;

			internal Enumerator(BOKeyIndex<TKey, TObject> target, VALNOTEC.Core.Optional<TKey> key, int? hashCode = null) : this()
			{
				this.target = target;

				if (key.HasValue)
				{
					this.key = key.GetValueOrDefault();
					// On an inactive index the hash key stays 0, which never matches a stored key,
					// so nothing is yielded.
					this.hashKey = target.IsActive ? target.GetHashKey(key.GetValueOrDefault()) : 0;
				}
				else
				{
					this.noKey = true;
					// The raw hash code goes through the same 0-to--1 mapping as stored keys, so
					// that matches are possible.
					this.hashKey = BOKeyIndex<TKey, TObject>.GetHashKey(hashCode.Value);
				}
				Reset();
			}

			public TObject Current
			{
				get { return current; }
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				current = next;
				while (current != null)
				{
					var a /*handle*/ = target.GetHandle(current);
					// The next link is read before current is yielded, so the walk goes on from
					// this cached link.
					next = a.NextNode;
					if (a.HashKey == hashKey)
					{
						// Objects whose hash keys collide are told apart by the controller's key
						// equality, a check that is skipped in hash-code-only lookups.
						if (noKey || target.Equals(key, target.GetKey(current)))
						{
							return true;
						}
					}
					current = next;
				}
				next = null;
				return false;
			}

			public void Reset()
			{
				// An empty index yields nothing without touching the buckets array, which may be
				// empty.
				next = target.count == 0 ? null : target.buckets[target.GetBucket(hashKey)];
				current = null;
			}

			public void Dispose()
			{
			}
		}
		#endregion
	}
}
