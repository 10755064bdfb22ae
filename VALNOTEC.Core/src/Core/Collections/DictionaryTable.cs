using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core.Collections
{
	/// <summary>
	/// Represents a dictionary of values that uses integers as unique identifiers.
	/// </summary>
	[DebuggerDisplay("Count = {Count}")]
	public struct DictionaryTableBuffer<T> : ICountProvider, ICollection<KeyValuePair<int, T>>, ICloneable<DictionaryTableBuffer<T>>, IEquatable<DictionaryTableBuffer<T>>
	{
		#region Fields

		/// <summary>
		/// All storage and key assignment is delegated to this buffer. The struct adds duplicate
		/// checks and key validation on top.
		/// </summary>
		HashBuffer<T, T> buffer;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new <see cref="DictionaryTableBuffer"/> instance with a custom comparer.
		/// </summary>
		/// <param name="comparer">The implementation of <see cref="IEqualityComparer{T}"/> to use.</param>
		public DictionaryTableBuffer(IEqualityComparer<T> comparer) : this(0, comparer)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="DictionaryTableBuffer"/> instance that has the specified initial capacity.
		/// </summary>
		/// <param name="capacity">The number of items the dictionary table can initially store without triggering a resize.</param>
		public DictionaryTableBuffer(int capacity) : this(capacity, null)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="DictionaryTableBuffer"/> instance that has the specified initial capacity and uses a custom comparer.
		/// </summary>
		/// <param name="capacity">The number of items the dictionary table can initially store without triggering a resize.</param>
		/// <param name="comparer">The implementation of <see cref="IEqualityComparer{T}"/> to use.</param>
		public DictionaryTableBuffer(int capacity, IEqualityComparer<T> comparer)
		{
			// Negative capacities are rejected. Zero is allowed and starts an empty buffer.
			if (capacity < 0) throw new ArgumentOutOfRangeException("capacity");
			// Values map to themselves, so the value is also its own hash key. Comparer decides
			// uniqueness and lookup.
			this.buffer = new HashBuffer<T, T>(capacity, Mappers.ToSelf<T>(), comparer);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the comparer used to test if items are equal.
		/// </summary>
		public IEqualityComparer<T> Comparer
		{
			get { return buffer.KeyComparer; }
		}

		/// <summary>
		/// Gets the number of items the dictionary table can store.
		/// </summary>
		public int Capacity
		{
			get { return buffer.Capacity; }
		}

		/// <summary>
		/// Gets a value representing if the dictionary is read-only. Returns false.
		/// </summary>
		public bool IsReadOnly
		{
			// Always false. Mutating members, except ICollection.Add, are supported.
			get { return false; }
		}

		/// <summary>
		/// Gets the number of items stored in the dictionary.
		/// </summary>
		public int Count
		{
			get { return buffer.Count; }
		}

		/// <summary>
		/// Gets the key that was last assigned.
		/// </summary>
		public int LastKey
		{
			// This comes straight from the buffer's last assigned entry. It reflects the most
			// recent Add rather than the highest live key.
			get { return buffer.LastEntry; }
		}

		#endregion

		#region Methods

		#region Add

		/// <summary>
		/// Adds a new item to the dictionary table.
		/// </summary>
		/// <param name="value">The item to add to the table.</param>
		/// <exception cref="DuplicateKeyException">An item with the same value already exists in the dictionary table.</exception>
		/// <returns>The key newly assigned to the item.</returns>
		public int Add(T value)
		{
			// The duplicate test runs before inserting, so each value maps to exactly one key
			// under Comparer. GetKey and the indexer setter rely on this.
			if (Contains(value)) throw new DuplicateKeyException();
			return buffer.AddEntry(value);
		}
		#endregion

		#region Contains

		/// <summary>
		/// Returns if the dictionary contains the specified value.
		/// </summary>
		/// <param name="value">The item to search for.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Contains(T value)
		{
			// GetKey returns a negative number for "not found", so any non-negative key counts as
			// present. That includes key 0.
			return GetKey(value) >= 0;
		}

		/// <summary>
		/// Returns if the dictionary contains an item that matches the specified search criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Contains<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return GetKey(match) >= 0;
		}

		/// <summary>
		/// Returns if the dictionary contains the value with the specified key.
		/// </summary>
		/// <param name="key">The key of the value to locate.</param>
		/// <returns>True if the value exists in the dictionary, otherwise false.</returns>
		public bool ContainsKey(int key)
		{
			return buffer.ContainsEntry(key);
		}

		#endregion

		#region Indexer

		/// <summary>
		/// Gets or sets the item with the specified key. Performs no conversion during assignments.
		/// </summary>
		/// <param name="key">The key of the item to get or set.</param>
		/// <exception cref="KeyNotFoundException">An item with the specified key could not be found.</exception>
		/// <exception cref="InvalidOperationException">The specified value to assign is incompatible as identified by <see cref="Comparer"/>.</exception>
		/// <returns>The item with the specified key.</returns>
		public T this[int key]
		{
			// The getter throws KeyNotFoundException for any key that is not present, including
			// negative ones.
			get
			{
				if (!ContainsKey(key)) throw new KeyNotFoundException();
				return buffer[key];
			}
			set
			{
				if (!ContainsKey(key)) throw new KeyNotFoundException();
				// The new value must resolve to this same key through Comparer. So it has to
				// compare equal to the value already stored here. A value that is absent, which
				// gives a negative key, or one held under another key both throw. Only an
				// equivalent instance can be swapped in.
				if (GetKey(value) != key) throw new InvalidOperationException();
				buffer[key] = value;
			}
		}

		#endregion

		#region Search

		#region GetValue

		/// <summary>
		/// Gets the item that matches the specified search criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <exception cref="KeyNotFoundException">An item with the criteria could not be found.</exception>
		/// <returns>The item with the specified key.</returns>
		public T GetValue<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			// When nothing matches, GetKey gives a negative key and the indexer turns it into a
			// KeyNotFoundException.
			return this[GetKey(match)];
		}
		#endregion

		#region GetItem

		/// <summary>
		/// Gets a <see cref="KeyValuePair{TKey,TValue}"/> that contains the item matching the specified search criteria. If no item was found, the method will return a pair with a negative key and a default value.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <returns>The matching item, or a pair with a negative key.</returns>
		public KeyValuePair<int, T> GetItem<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return GetItem(this.GetKey(match));
		}

		#endregion

		#region TryGetValue

		/// <summary>
		/// Attempts to get the value with the specified key. If no value was found, a default value is returned.
		/// </summary>
		/// <param name="key">The key of the item to try and get.</param>
		/// <param name="value">Upon function completion, a reference to the item if it was found, otherwise the default value.</param>
		/// <returns>True if the value was found, otherwise false.</returns>
		public bool TryGetValue(int key, out T value)
		{
			// A missing or negative key yields default(T) and false rather than an exception.
			if (!ContainsKey(key))
			{
				value = default(T);
				return false;
			}
			value = buffer[key];
			return true;
		}

		/// <summary>
		/// Attempts to get the value that matches the specified search criteria. If no value was found, a default value is returned.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <param name="value">Upon function completion, a reference to the item if it was found, otherwise the default value.</param>
		/// <returns>True if the value was found, otherwise false.</returns>
		public bool TryGetValue<TKeySurrogate>(TKeySurrogate match, out T value) where TKeySurrogate : IKeySurrogate
		{
			// A failed match passes a negative key on to TryGetValue. That returns false with
			// default(T), not an exception.
			return TryGetValue(this.GetKey(match), out value);
		}

		#endregion

		#region GetKey

		/// <summary>
		/// Gets the key of the specified item in the dictionary.
		/// </summary>
		/// <param name="value">The item to search for.</param>
		/// <returns>An integer identifying the item, or a negative value if no such item was found.</returns>
		public int GetKey(T value)
		{
			return buffer.FindEntry(value);
		}

		/// <summary>
		/// Gets the key of the item that matches the specified search criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <returns>An integer identifying the item, or a negative value if no such item was found.</returns>
		public int GetKey<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return buffer.FindEntry(match);
		}
		#endregion

		#endregion

		#region Remove

		/// <summary>
		/// Removes the specified item from the dictionary.
		/// </summary>
		/// <param name="value">The item to remove from the dictionary.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Remove(T value)
		{
			// A missing value gives a negative key, and RemoveKey rejects that and returns false.
			return RemoveKey(GetKey(value));
		}

		/// <summary>
		/// Removes the item that matches the specified search criteria from the dictionary.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An class that contains the search criteria.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Remove<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return RemoveKey(GetKey(match));
		}

		/// <summary>
		/// Removes the item with the specified key from the dictionary.
		/// </summary>
		/// <param name="key">The key of the item to remove.</param>
		/// <returns>True if the item with the key was found, otherwise false.</returns>
		public bool RemoveKey(int key)
		{
			// An unknown or negative key, including the result of a failed value lookup, returns
			// false without touching the buffer.
			if (!ContainsKey(key)) return false;
			buffer.RemoveEntry(key);
			return true;
		}
		#endregion

		#region Clear

		/// <summary>
		/// Removes all items from the dictionary table.
		/// </summary>
		public void Clear()
		{
			buffer.Clear();
		}
		#endregion

		#region CopyTo/ToArray

		/// <summary>
		/// Copies all items in the dictionary table to the specified array at the specified starting index.
		/// </summary>
		/// <param name="array">The array to copy items to.</param>
		/// <param name="arrayIndex">The index into the array to start copying to.</param>
		public void CopyTo(KeyValuePair<int, T>[] array, int arrayIndex)
		{
			// There is no bounds check here. The array must have room for Count items from
			// arrayIndex, or indexing throws IndexOutOfRangeException partway through. Items
			// already written stay written.
			foreach (KeyValuePair<int, T> item in this) array[arrayIndex++] = item;
		}

		/// <summary>
		/// Copies all items in the dictionary table to a new array.
		/// </summary>
		/// <returns>A new array containing all items in the dictionary table.</returns>
		public KeyValuePair<int, T>[] ToArray()
		{
			// The array is sized from Count, so it matches the number of items enumerated by
			// CopyTo.
			KeyValuePair<int, T>[] array = new KeyValuePair<int, T>[Count];
			CopyTo(array, 0);
			return array;
		}
		#endregion

		#region Buffer Interface

		#region Search

		#region GetFirstKey/GetFirstValue/TryGetFirstValue/GetFirstItem

		/// <summary>
		/// Gets the key of the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>An integer that represents the key of the item that matched the criteria. If no such item was found, the value is negative.</returns>
		public int GetFirstKey<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			// First means first in the buffer's own enumeration order, not the lowest key.
			return buffer.FindFirstEntry(criteria);
		}
		
		/// <summary>
		/// Gets the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <exception cref="KeyNotFoundException">An item with the specified criteria could not be found.</exception>
		/// <returns>The first item in the dictionary that matches the criteria.</returns>
		public T GetFirstValue<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			// When nothing matches, GetFirstKey gives a negative key and the indexer turns it into
			// a KeyNotFoundException.
			return this[GetFirstKey(criteria)];
		}
		
		/// <summary>
		/// Attempts to get the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <param name="value">Upon function completion, the first item in the dictionary that matches the criteria, or default(<see cref="T"/>) if no item was found.</param>
		/// <returns>True if an item was found, otherwise false.</returns>
		public bool TryGetFirstValue<TCriteria>(TCriteria criteria, out T value) where TCriteria : IEquatable<T>
		{
			// A failed match passes a negative key on to TryGetValue. That returns false with
			// default(T), not an exception.
			return TryGetValue(GetFirstKey(criteria), out value);
		}

		/// <summary>
		/// Gets the first item that matches the specified criteria as a <see cref="KeyValuePair{TKey,TValue}"/>. If no item matching the criteria was found, a negative key is returned.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The first item that matches the criteria, or a pair with a negative key.</returns>
		public KeyValuePair<int, T> GetFirstItem<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return GetItem(GetFirstKey(criteria));
		}

		#endregion
		#region CountWhere/Exists

		/// <summary>
		/// Gets the number of items that match the specified criteria in the dictionary.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The number of items in the dictionary that match the specified criteria.</returns>
		public int CountWhere<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.CountEntries(criteria);
		}

		/// <summary>
		/// Returns if there is an item in the dictionary that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>True if an item in the dictionary matches the specified criteria, otherwise false</returns>
		public bool Exists<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			// Exists is answered by the buffer directly, not through CountWhere.
			return buffer.ExistsEntry(criteria);
		}
		#endregion

		#region RemoveWhere

		/// <summary>
		/// Removes all items from the dictionary that match the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The total number of items removed from the dictionary.</returns>
		public int RemoveWhere<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			// The buffer returns how many entries it removed. The class wrapper uses that count to
			// decide whether to bump its version.
			return buffer.RemoveEntries(criteria);
		}

		#endregion

		#region FindAll

		/// <summary>
		/// Finds all items in the dictionary that match the specified search criteria and allows iteration over them.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>An iterator that can be enumerated to iterate over all the items in the dictionary table that match the specified search criteria.</returns>
		public Iterator<FilteredEnumerator<TCriteria>, KeyValuePair<int, T>> FindAll<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return new Iterator<FilteredEnumerator<TCriteria>, KeyValuePair<int, T>>(new FilteredEnumerator<TCriteria>(this, criteria));
		}

		/// <summary>
		/// Represents an enumerator that iterates over elements in a dictionary table that match the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria.</typeparam>
		public struct FilteredEnumerator<TCriteria> : IEnumerator<KeyValuePair<int, T>> where TCriteria : IEquatable<T>
		{
			HashBuffer<T, T>.FilteredEnumerator<TCriteria> enumerator;

			internal FilteredEnumerator(DictionaryTableBuffer<T> target, TCriteria criteria)
			{
				// This enumerator has no modification check of its own. Changing the buffer while
				// enumerating is only guarded by the class wrapper.
				enumerator = target.buffer.FindEntries(criteria);
			}

			/// <summary>
			/// Resets the enumerator.
			/// </summary>
			public void Reset()
			{
				enumerator.Reset();
			}

			/// <summary>
			/// Gets the current value in the enumeration.
			/// </summary>
			public KeyValuePair<int, T> Current
			{
				get { return enumerator.Current; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			/// <summary>
			/// Moves the enumerator to the next value.
			/// </summary>
			/// <returns>True if the move was successful, otherwise false.</returns>
			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			/// <summary>
			/// Disposes of the current enumerator.
			/// </summary>
			public void Dispose()
			{
				enumerator.Dispose();
			}
		}
		#endregion

		#region GetEnumerator - BufferEnumerator

		/// <summary>
		/// Returns an enumerator that iterates over all items in the dictionary table.
		/// </summary>
		/// <returns>An IEnumerator that can iterator over all items in the dictionary table.</returns>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Represents an enumerator that iterates over all elements in a dictionary table.
		/// </summary>
		public struct Enumerator : IEnumerator<KeyValuePair<int, T>>
		{
			HashBuffer<T, T>.Enumerator enumerator;

			/// <summary>
			/// Initializes a new <see cref="Enumerator"/> instance used to iterate the specified dictionary item table.
			/// </summary>
			/// <param name="target">The target table to iterate.</param>
			public Enumerator(DictionaryTableBuffer<T> target)
			{
				// This enumerator has no modification check of its own. Changing the buffer while
				// enumerating is only guarded by the class wrapper.
				enumerator = target.buffer.GetEnumerator();
			}

			/// <summary>
			/// Resets the enumerator.
			/// </summary>
			public void Reset()
			{
				enumerator.Reset();
			}

			/// <summary>
			/// Gets the current value in the enumeration.
			/// </summary>
			public KeyValuePair<int, T> Current
			{
				get { return enumerator.Current; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			/// <summary>
			/// Moves the enumerator to the next value.
			/// </summary>
			/// <returns>True if the move was successful, otherwise false.</returns>
			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			/// <summary>
			/// Disposes of the current enumerator.
			/// </summary>
			public void Dispose()
			{
				enumerator.Dispose();
			}
		}
		#endregion

		#region Multi-Type GetEnumerator

		IEnumerator<KeyValuePair<int, T>> IEnumerable<KeyValuePair<int, T>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Clone

		DictionaryTableBuffer(DictionaryTableBuffer<T> source)
		{
			// The buffer is cloned rather than shared. Changes to the copy do not reach the
			// source, although the stored T references are the same.
			buffer = source.buffer.Clone();
		}

		/// <summary>
		/// Creates a full copy of this instance, including all its items.
		/// </summary>
		/// <returns>A new <see cref="DictionaryTableBuffer"/> containing references to the same items as the source buffer, but in a new underlining structure.</returns>
		public DictionaryTableBuffer<T> Clone()
		{
			return new DictionaryTableBuffer<T>(this);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Equals
		/// <summary>
		/// Returns if the specified other dictionary is equal to this. 
		/// </summary>
		/// <param name="other">The object to compare with this instance.</param>
		/// <returns>True if the specified object is equal to this instance, otherwise false.</returns>
		public bool Equals(DictionaryTableBuffer<T> other)
		{
			// Differing counts rule out equality early. With equal counts, finding every key of
			// other in this, with equal values, is enough.
			if (Count != other.Count) return false;
			using (Enumerator enumerator = other.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, T> current = enumerator.Current;
					if (!ContainsKey(current.Key) || !EqualityComparer<T>.Default.Equals(current.Value, this[current.Key])) return false;
				}
			}
			return true;
		}
		#endregion

		#region ICollection
		void ICollection<KeyValuePair<int, T>>.Add(KeyValuePair<int, T> item)
		{
			// Keys are always assigned by the table, so a caller-chosen key cannot be added
			// through ICollection. Use Add(T) instead.
			throw new NotSupportedException();
		}

		bool ICollection<KeyValuePair<int, T>>.Contains(KeyValuePair<int, T> item)
		{
			return ContainsItem(item);
		}

		bool ICollection<KeyValuePair<int, T>>.Remove(KeyValuePair<int, T> item)
		{
			return RemoveItem(item);
		}
		#endregion
		#endregion
		#region Internal Interface
		KeyValuePair<int, T> GetItem(int key)
		{
			// A negative key means "not found" and gives a default value without touching the
			// buffer. Non-negative keys are read without a ContainsKey check. Only pass keys that
			// came from a search on this buffer.
			return new KeyValuePair<int, T>(key, key < 0 ? default(T) : buffer[key]);
		}

		internal bool ContainsItem(KeyValuePair<int, T> item)
		{
			T value;
			// A pair matches only when the key exists and its stored value equals item.Value under
			// Comparer. The right key with a different value gives false.
			return TryGetValue(item.Key, out value) && Comparer.Equals(item.Value, value);
		}

		internal bool RemoveItem(KeyValuePair<int, T> item)
		{
			// The whole pair is checked before removing, so a pair whose value differs from the
			// stored one leaves the entry in place.
			if (!ContainsItem(item)) return false;
			buffer.RemoveEntry(item.Key);
			return true;
		}
		#endregion
		#endregion
		#endregion
	}

	/// <summary>
	/// Represents a dictionary of values that uses integers as unique identifiers.
	/// </summary>
	[DebuggerDisplay("Count = {Count}")]
	public sealed class DictionaryTable<T> : ICountProvider, ICollection<KeyValuePair<int, T>>, ICloneable<DictionaryTable<T>>, IEquatable<DictionaryTable<T>>
	{
		/// <summary>
		/// The buffer is a struct held in a field. Calls on it mutate this field in place, so it
		/// must not be copied into a local before mutating.
		/// </summary>
		DictionaryTableBuffer<T> buffer;
		/// <summary>
		/// This counts changes that alter membership. Enumerators compare against it to detect
		/// modification.
		/// </summary>
		int version;

		#region Constructors

		/// <summary>
		/// Initializes a new <see cref="DictionaryTable"/> instance.
		/// </summary>
		public DictionaryTable() : this(0, null)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="DictionaryTable"/> instance that uses a custom comparer.
		/// </summary>
		/// <param name="comparer">The implementation of <see cref="IEqualityComparer{T}"/> to use.</param>
		public DictionaryTable(IEqualityComparer<T> comparer) : this(0, comparer)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="DictionaryTable"/> instance that has the specified initial capacity.
		/// </summary>
		/// <param name="capacity">The number of items the dictionary table can initially store without triggering a resize.</param>
		public DictionaryTable(int capacity) : this(capacity, null)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="DictionaryTable"/> instance that has the specified initial capacity and uses a custom comparer.
		/// </summary>
		/// <param name="capacity">The number of items the dictionary table can initially store without triggering a resize.</param>
		/// <param name="comparer">The implementation of <see cref="IEqualityComparer{T}"/> to use.</param>
		public DictionaryTable(int capacity, IEqualityComparer<T> comparer)
		{
			// Capacity validation happens in the buffer constructor, so a negative capacity throws
			// ArgumentOutOfRangeException from there.
			buffer = new DictionaryTableBuffer<T>(capacity, comparer);
		}
		#endregion
		#region Properties

		/// <summary>
		/// Gets the comparer used to test if items are equal.
		/// </summary>
		public IEqualityComparer<T> Comparer
		{
			get { return buffer.Comparer; }
		}

		/// <summary>
		/// Gets the number of items the dictionary table can store.
		/// </summary>
		public int Capacity
		{
			get { return buffer.Capacity; }
		}

		/// <summary>
		/// Gets a value representing if the dictionary is read-only. Returns false.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the number of items stored in the dictionary.
		/// </summary>
		public int Count
		{
			get { return buffer.Count; }
		}

		/// <summary>
		/// Gets the key that was last assigned.
		/// </summary>
		public int LastKey
		{
			get { return buffer.LastKey; }
		}
		#endregion
		#region Methods

		#region Add

		/// <summary>
		/// Adds a new item to the dictionary table.
		/// </summary>
		/// <param name="value">The item to add to the table.</param>
		/// <exception cref="DuplicateKeyException">An item with the same value already exists in the dictionary table.</exception>
		/// <returns>The key newly assigned to the item.</returns>
		public int Add(T value)
		{
			// The version is bumped only after the buffer accepts the value. A duplicate throws
			// DuplicateKeyException first and leaves enumerators valid.
			int key = buffer.Add(value);
			version++;
			return key;
		}
		#endregion
		#region Contains

		/// <summary>
		/// Returns if the dictionary contains the specified value.
		/// </summary>
		/// <param name="value">The item to search for.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Contains(T value)
		{
			return buffer.Contains(value);
		}

		/// <summary>
		/// Returns if the dictionary contains an item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Contains<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return buffer.Contains(match);
		}

		/// <summary>
		/// Returns if the dictionary contains the value with the specified key.
		/// </summary>
		/// <param name="value">The key of the value to locate.</param>
		/// <returns>True if the value exists in the dictionary, otherwise false.</returns>
		public bool ContainsKey(int value)
		{
			return buffer.ContainsKey(value);
		}
		#endregion

		#region Indexer

		/// <summary>
		/// Gets or sets the item with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to get or set.</param>
		/// <exception cref="KeyNotFoundException">An item with the specified key could not be found.</exception>
		/// <returns>The item with the specified key.</returns>
		public T this[int key]
		{
			get { return buffer[key]; }
			// No version bump here. The buffer setter only accepts a value equal to the stored
			// one, so membership and keys never change. Running enumerators stay valid.
			set { buffer[key] = value; }
		}

		#endregion

		#region Search

		#region GetValue

		/// <summary>
		/// Gets the item that matches the specified search criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <exception cref="KeyNotFoundException">An item with the criteria could not be found.</exception>
		/// <returns>The item with the specified key.</returns>
		public T GetValue<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return buffer.GetValue(match);
		}
		#endregion

		#region GetItem

		/// <summary>
		/// Gets a <see cref="KeyValuePair{TKey,TValue}"/> that contains the item matching the specified search criteria. If no item was found, the method will return a pair with a negative key and a default value.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <returns>The matching item, or a pair with a negative key.</returns>
		public KeyValuePair<int, T> GetItem<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return buffer.GetItem(match);
		}

		#endregion

		#region TryGetValue

		/// <summary>
		/// Attempts to get the value with the specified key. If no value was found, a default value is returned.
		/// </summary>
		/// <param name="key">The key of the item to try and get.</param>
		/// <param name="value">Upon function completion, a reference to the item if it was found, otherwise the default value.</param>
		/// <returns>True if the value was found, otherwise false.</returns>
		public bool TryGetValue(int key, out T value)
		{
			return buffer.TryGetValue(key, out value);
		}

		/// <summary>
		/// Attempts to get the value that matches the specified search criteria. If no value was found, a default value is returned.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <param name="value">Upon function completion, a reference to the item if it was found, otherwise the default value.</param>
		/// <returns>True if the value was found, otherwise false.</returns>
		public bool TryGetValue<TKeySurrogate>(TKeySurrogate match, out T value) where TKeySurrogate : IKeySurrogate
		{
			return buffer.TryGetValue(match, out value);
		}
		#endregion

		#region GetKey

		/// <summary>
		/// Gets the key of the specified item in the dictionary.
		/// </summary>
		/// <param name="value">The item to search for.</param>
		/// <returns>An integer identifying the item, or a negative value if no such item was found.</returns>
		public int GetKey(T value)
		{
			return buffer.GetKey(value);
		}

		/// <summary>
		/// Gets the key of the item that matches the specified search criteria.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <returns>An integer identifying the item, or a negative value if no such item was found.</returns>
		public int GetKey<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return buffer.GetKey(match);
		}
		#endregion
		#endregion

		#region Remove

		/// <summary>
		/// Removes the specified item from the dictionary.
		/// </summary>
		/// <param name="value">The item to remove from the dictionary.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Remove(T value)
		{
			return ItemRemoved(buffer.Remove(value));
		}

		/// <summary>
		/// Removes the item that matches the specified search criteria from the dictionary.
		/// </summary>
		/// <typeparam name="TKeySurrogate">The type of object that represents the search criteria.</typeparam>
		/// <param name="match">An object that contains the search criteria.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Remove<TKeySurrogate>(TKeySurrogate match) where TKeySurrogate : IKeySurrogate
		{
			return ItemRemoved(buffer.Remove(match));
		}

		/// <summary>
		/// Removes the item with the specified key from the dictionary.
		/// </summary>
		/// <param name="value">The key of the item to remove.</param>
		/// <returns>True if the item with the key was found, otherwise false.</returns>
		public bool RemoveKey(int value)
		{
			return ItemRemoved(buffer.RemoveKey(value));
		}
		#endregion

		#region Clear

		/// <summary>
		/// Removes all items from the dictionary table.
		/// </summary>
		public void Clear()
		{
			// Clearing an empty table leaves the version alone, so enumerators over an empty table
			// are not invalidated for nothing.
			if (buffer.Count > 0)
			{
				buffer.Clear();
				version++;
			}
		}
		#endregion

		#region CopyTo/ToArray

		/// <summary>
		/// Copies all items in the dictionary table to the specified array at the specified starting index.
		/// </summary>
		/// <param name="array">The array to copy items to.</param>
		/// <param name="arrayIndex">The index into the array to start copying to.</param>
		public void CopyTo(KeyValuePair<int, T>[] array, int arrayIndex)
		{
			buffer.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Copies all items in the dictionary table to a new array.
		/// </summary>
		/// <returns>A new array containing all items in the dictionary table.</returns>
		public KeyValuePair<int, T>[] ToArray()
		{
			return buffer.ToArray();
		}
		#endregion

		#region Buffer Interface

		#region Search

		#region GetFirstKey/GetFirstValue/TryGetFirstValue/GetFirstItem

		/// <summary>
		/// Gets the key of the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>An integer that represents the key of the item that matched the criteria. If no such item was found, the value is negative.</returns>
		public int GetFirstKey<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.GetFirstKey(criteria);
		}
		
		/// <summary>
		/// Gets the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The first item in the dictionary that matches the criteria.</returns>
		/// <exception cref="KeyNotFoundException">An item with the specified criteria could not be found.</exception>
		public T GetFirstValue<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.GetFirstValue(criteria);
		}

		/// <summary>
		/// Attempts to get the first item that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <param name="value">Upon function completion, the first item in the dictionary that matches the criteria, or default(<see cref="T"/>) if no item was found.</param>
		/// <returns>True if an item was found, otherwise false.</returns>
		public bool TryGetFirstValue<TCriteria>(TCriteria criteria, out T value) where TCriteria : IEquatable<T>
		{
			return buffer.TryGetFirstValue(criteria, out value);
		}

		/// <summary>
		/// Gets the first item that matches the specified criteria as a <see cref="KeyValuePair{TKey,TValue}"/> where the key is negative if no item was found.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The first item that matches the criteria, or a pair with a negative key.</returns>
		public KeyValuePair<int, T> GetFirstItem<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.GetFirstItem(criteria);
		}
		#endregion
		#region CountWhere/Exists

		/// <summary>
		/// Gets the number of items that match the specified criteria in the dictionary.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The number of items in the dictionary that match the specified criteria.</returns>
		public int CountWhere<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.CountWhere(criteria);
		}

		/// <summary>
		/// Returns if there is an item in the dictionary that matches the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>True if an item in the dictionary matches the specified criteria, otherwise false</returns>
		public bool Exists<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return buffer.Exists(criteria);
		}
		#endregion
		#region RemoveWhere

		/// <summary>
		/// Removes all items from the dictionary that match the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>The total number of items removed from the dictionary.</returns>
		public int RemoveWhere<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			int removed = buffer.RemoveWhere(criteria);
			// Only a removal that actually took something bumps the version. A criteria that
			// matches nothing keeps enumerators valid.
			if (removed != 0) version++;
			return removed;
		}
		#endregion

		#region FindAll

		/// <summary>
		/// Finds all items in the dictionary that match the specified search criteria and allows iteration over them.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria. This type must implement <see cref="IEquatable{T}"/> where T is <see cref="T"/>.</typeparam>
		/// <param name="criteria">The criteria to search for.</param>
		/// <returns>An iterator that can be enumerated to iterate over all the items that match the search criteria.</returns>
		public Iterator<FilteredEnumerator<TCriteria>, KeyValuePair<int, T>> FindAll<TCriteria>(TCriteria criteria) where TCriteria : IEquatable<T>
		{
			return new Iterator<FilteredEnumerator<TCriteria>, KeyValuePair<int, T>>(new FilteredEnumerator<TCriteria>(this, criteria));
		}

		/// <summary>
		/// Represents an enumerator that iterates over elements in a dictionary table that match the specified criteria.
		/// </summary>
		/// <typeparam name="TCriteria">The type that represents the criteria.</typeparam>
		public struct FilteredEnumerator<TCriteria> : IEnumerator<KeyValuePair<int, T>> where TCriteria : IEquatable<T>
		{
			readonly DictionaryTable<T> target;
			readonly int version;
			DictionaryTableBuffer<T>.FilteredEnumerator<TCriteria> enumerator;

			/// <summary>
			/// Initializes a new <see cref="FilteredEnumerator{TCriteria}"/> instance used to iterate the specified dictionary item table.
			/// </summary>
			/// <param name="target">The target table to search.</param>
			/// <param name="criteria">The criteria to search for.</param>
			public FilteredEnumerator(DictionaryTable<T> target, TCriteria criteria)
			{
				this.target = target;
				// This snapshots the table's version. Any later Add, successful remove, non-empty
				// Clear or non-zero RemoveWhere makes this enumerator throw on MoveNext or Reset.
				version = target.version;
				// The inner filtered enumerator is taken from the buffer's FindAll iterator. This
				// wrapper only adds the version check.
				enumerator = target.buffer.FindAll(criteria).GetEnumerator();
			}

			/// <summary>
			/// Resets the enumerator.
			/// </summary>
			public void Reset()
			{
				CheckVersion();
				enumerator.Reset();
			}

			/// <summary>
			/// Gets the current value in the enumeration.
			/// </summary>
			public KeyValuePair<int, T> Current
			{
				// Current does not check the version. Only MoveNext and Reset throw after the
				// table has changed.
				get { return enumerator.Current; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			/// <summary>
			/// Moves the enumerator to the next value.
			/// </summary>
			/// <returns>True if the move was successful, otherwise false.</returns>
			public bool MoveNext()
			{
				// The version check runs before moving, so the first MoveNext after any counted
				// change throws, even if the inner enumerator could still advance.
				CheckVersion();
				return enumerator.MoveNext();
			}

			/// <summary>
			/// Disposes of the current enumerator.
			/// </summary>
			public void Dispose()
			{
				enumerator.Dispose();
			}

			/// <summary>
			/// The check compares against the live table, so changes made through the table after
			/// this enumerator was created are always seen.
			/// </summary>
			void CheckVersion()
			{
				if (version != target.version) throw new InvalidOperationException("Invalid enumerator version");
			}
		}
		#endregion

		#region GetEnumerator

		/// <summary>
		/// Returns an enumerator that iterates over all items in the dictionary table.
		/// </summary>
		/// <returns>An IEnumerator that can iterator over all items in the dictionary table.</returns>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Represents an enumerator that iterates over all elements in a dictionary table.
		/// </summary>
		public struct Enumerator : IEnumerator<KeyValuePair<int, T>>
		{
			readonly DictionaryTable<T> target;
			readonly int version;
			DictionaryTableBuffer<T>.Enumerator enumerator;

			/// <summary>
			/// Initializes a new <see cref="Enumerator"/> instance used to iterate the specified dictionary item table.
			/// </summary>
			/// <param name="target">The target table to iterate.</param>
			public Enumerator(DictionaryTable<T> target)
			{
				this.target = target;
				// This snapshots the table's version. Any later Add, successful remove, non-empty
				// Clear or non-zero RemoveWhere makes this enumerator throw on MoveNext or Reset.
				version = target.version;
				enumerator = target.buffer.GetEnumerator();
			}

			/// <summary>
			/// Resets the enumerator.
			/// </summary>
			public void Reset()
			{
				CheckVersion();
				enumerator.Reset();
			}

			/// <summary>
			/// Gets the current value in the enumeration.
			/// </summary>
			public KeyValuePair<int, T> Current
			{
				// Current does not check the version. Only MoveNext and Reset throw after the
				// table has changed.
				get { return enumerator.Current; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			/// <summary>
			/// Moves the enumerator to the next value.
			/// </summary>
			/// <returns>True if the move was successful, otherwise false.</returns>
			public bool MoveNext()
			{
				// The version check runs before moving, so the first MoveNext after any counted
				// change throws, even if the inner enumerator could still advance.
				CheckVersion();
				return enumerator.MoveNext();
			}

			/// <summary>
			/// Disposes of the current enumerator.
			/// </summary>
			public void Dispose()
			{
				enumerator.Dispose();
			}

			void CheckVersion()
			{
				if (version != target.version) throw new InvalidOperationException("Invalid enumerator version");
			}
		}
		#endregion

		#region Multi-Type GetEnumerator

		IEnumerator<KeyValuePair<int, T>> IEnumerable<KeyValuePair<int, T>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
		#endregion

		#region Clone

		DictionaryTable(DictionaryTable<T> source)
		{
			// The copy starts at version 0, separate from the source. Enumerators made on the
			// source are unaffected by changes to the clone.
			buffer = source.buffer.Clone();
		}

		/// <summary>
		/// Creates a full copy of this instance, including all its items.
		/// </summary>
		/// <returns>A new <see cref="DictionaryTable"/> containing references to the same items as the source table, but in a new underlining structure.</returns>
		public DictionaryTable<T> Clone()
		{
			return new DictionaryTable<T>(this);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Equals
		/// <summary>
		/// Returns if the specified other dictionary is equal to this. 
		/// </summary>
		/// <param name="other">The object to compare with this instance.</param>
		/// <returns>True if the specified object is equal to this instance, otherwise false.</returns>
		public bool Equals(DictionaryTable<T> other)
		{
			// A null argument is never equal. The same reference always is, and that case skips
			// the item-by-item comparison.
			if (other == null) return false;
			// Reference identity short-circuits, so a table always equals itself.
			if (other == this) return true;
			return buffer.Equals(other.buffer);
		}
		#endregion

		#region ICollection
		void ICollection<KeyValuePair<int, T>>.Add(KeyValuePair<int, T> item)
		{
			// Keys are always assigned by the table, so a caller-chosen key cannot be added
			// through ICollection. Use Add(T) instead.
			throw new NotSupportedException();
		}

		bool ICollection<KeyValuePair<int, T>>.Contains(KeyValuePair<int, T> item)
		{
			return buffer.ContainsItem(item);
		}

		bool ICollection<KeyValuePair<int, T>>.Remove(KeyValuePair<int, T> item)
		{
			// This goes through ItemRemoved so that removal through ICollection also invalidates
			// enumerators.
			return ItemRemoved(buffer.RemoveItem(item));
		}
		#endregion
		#region Internal

		/// <summary>
		/// This is the single place that turns a successful removal into a version bump. Failed
		/// removals return false and leave the version unchanged.
		/// </summary>
		bool ItemRemoved(bool removed)
		{
			if (removed) version++;
			return removed;
		}
		#endregion
		#endregion
		#endregion
	}
	/// <summary>
	/// The Exception that is thrown when an item to a collection has a non-unique key.
	/// </summary>
	[Serializable]
	public class DuplicateKeyException : SystemException, ISerializable
	{
		/// <summary>
		/// Initializes a new DuplicateKeyException instance with a default error message.
		/// </summary>
		public DuplicateKeyException() : base("An item with the same key has already been added.")
		{
		}

		/// <summary>
		/// Initializes a new DuplicateKeyException instance with a custom error message.
		/// </summary>
		/// <param name="message">The error message to use.</param>
		public DuplicateKeyException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new DuplicateKeyException instance with a custom error message that wraps an existing exception.
		/// </summary>
		/// <param name="message">The error message to use.</param>
		/// <param name="innerException">The exception you are wrapping.</param>
		public DuplicateKeyException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new DuplicateKeyException instance using the provided Info and Streaming context.
		/// </summary>
		protected DuplicateKeyException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
