/*
 * Supports items that expose a Key in four ways. A cached extractor reads the key for KeyedSet and
 * KeyedSetBuffer, and an Adapter makes any value its own key. Equality and ordering comparers
 * judge providers by comparing their keys. The comparer factories reuse one Default instance per
 * type pair when given null or the framework's default key comparer, and allocate a wrapper only
 * for a custom one. The collection factories forward capacity, items and key comparer just as
 * IdProvider does for ids.
 */
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core
{
	public static class KeyProvider
	{
		#region Extractor
		/// <summary>
		/// Stateless, so one Instance per closed type pair is shared by every caller.
		/// </summary>
		[Serializable]
		private sealed class Extractor<TKey, TProvider> : IMapper<TProvider, TKey>
			where TProvider : IKeyProvider<TKey>
		{
			internal static readonly Extractor<TKey, TProvider> Instance = new Extractor<TKey, TProvider>();

			private Extractor() { }

			public TKey Map(TProvider source)
			{
				return source.Key;
			}
		}

		public static IMapper<TProvider, TKey> GetExtractor<TKey, TProvider>()
			where TProvider : IKeyProvider<TKey>
		{
			return Extractor<TKey, TProvider>.Instance;
		}
		#endregion

		#region Adapter
		/// <summary>
		/// Wraps a value so that the value itself is the key, which lets plain values such as
		/// strings be stored where an IKeyProvider is required.
		/// </summary>
		[Serializable]
		public struct Adapter<T> : IKeyProvider<T>
		{
			private T value;

			public Adapter(T value)
			{
				this.value = value;
			}

			public T Key { get { return this.value; } }

			/// <summary>
			/// A null value prints as {null} instead of throwing.
			/// </summary>
			public override string ToString()
			{
				return (this.value == null) ? "{null}" : this.value.ToString();
			}

			/// <summary>
			/// Conversions in both directions let a T be passed where an Adapter&lt;T&gt; is
			/// expected and be read back without calling Key.
			/// </summary>
			public static implicit operator Adapter<T>(T value) { return new Adapter<T>(value); }
			public static implicit operator T(Adapter<T> value) { return value.value; }
		}

		public static Adapter<T> CreateAdapter<T>(T value)
		{
			return new Adapter<T>(value);
		}
		#endregion

		#region Comparer
		/// <summary>
		/// Its arity of two keeps it distinct from
		/// System.Collections.Generic.EqualityComparer&lt;T&gt;, so
		/// EqualityComparer&lt;TKey&gt;.Default in this class still resolves to the framework
		/// comparer.
		/// </summary>
		[Serializable]
		private sealed class EqualityComparer<TProvider, TKey> : IEqualityComparer<TProvider>
			where TProvider : IKeyProvider<TKey>
		{
			internal static readonly EqualityComparer<TProvider, TKey> Default = new EqualityComparer<TProvider, TKey>(EqualityComparer<TKey>.Default);
			private IEqualityComparer<TKey> keyComparer;

			internal EqualityComparer(IEqualityComparer<TKey> keyComparer)
			{
				this.keyComparer = keyComparer;
			}

			/// <summary>
			/// Key is read from both arguments before the key comparer sees them, so both must be
			/// non-null; two providers are equal exactly when their keys are.
			/// </summary>
			public bool Equals(TProvider x, TProvider y)
			{
				return this.keyComparer.Equals(x.Key, y.Key);
			}

			/// <summary>
			/// Hashes the key only, which stays consistent with Equals comparing keys only.
			/// </summary>
			public int GetHashCode(TProvider obj)
			{
				return this.keyComparer.GetHashCode(obj.Key);
			}

		}


		/// <summary>
		/// Orders providers by key. As with the equality comparer, its arity keeps
		/// Comparer&lt;TKey&gt;.Default pointing at the framework comparer.
		/// </summary>
		[Serializable]
		private sealed class Comparer<TProvider, TKey> : IComparer<TProvider>
			where TProvider : IKeyProvider<TKey>
		{
			internal static readonly Comparer<TProvider, TKey> Default = new Comparer<TProvider, TKey>(Comparer<TKey>.Default);
			private IComparer<TKey> keyComparer;

			internal Comparer(IComparer<TKey> keyComparer)
			{
				this.keyComparer = keyComparer;
			}

			public int Compare(TProvider x, TProvider y)
			{
				return this.keyComparer.Compare(x.Key, y.Key);
			}

		}

		public static IEqualityComparer<TProvider> GetEqualityComparer<TProvider, TKey>()
			where TProvider : IKeyProvider<TKey>
		{
			return EqualityComparer<TProvider, TKey>.Default;
		}
		public static IEqualityComparer<TProvider> GetEqualityComparer<TProvider, TKey>(IEqualityComparer<TKey> keyComparer)
			where TProvider : IKeyProvider<TKey>
		{
			// Null or the default comparer returns the shared instance, so repeated calls without
			// a custom comparer allocate nothing; any other comparer gets a fresh wrapper on each
			// call.
			if (keyComparer == null || System.Object.ReferenceEquals(keyComparer, EqualityComparer<TKey>.Default))
				return EqualityComparer<TProvider, TKey>.Default;

			return new EqualityComparer<TProvider, TKey>(keyComparer);
		}

		public static IComparer<TProvider> GetComparer<TProvider, TKey>()
			where TProvider : IKeyProvider<TKey>
		{
			return Comparer<TProvider, TKey>.Default;
		}
		public static IComparer<TProvider> GetComparer<TProvider, TKey>(IComparer<TKey> keyComparer)
			where TProvider : IKeyProvider<TKey>
		{
			// The same reuse rule applies to ordering: null or Comparer<TKey>.Default maps to the
			// shared instance.
			if (keyComparer == null || System.Object.ReferenceEquals(keyComparer, Comparer<TKey>.Default))
				return Comparer<TProvider, TKey>.Default;

			return new Comparer<TProvider, TKey>(keyComparer);
		}
		#endregion

		/// <summary>
		/// Each overload passes the cached key extractor plus the given capacity, items or key
		/// comparer to the matching KeyedSet constructor.
		/// </summary>
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>()
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(GetExtractor<TKey, TItem>());
		}
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>(IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(GetExtractor<TKey, TItem>(), keyComparer);
		}
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>(int capacity)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(capacity, GetExtractor<TKey, TItem>());
		}
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>(int capacity, IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(capacity, GetExtractor<TKey, TItem>(), keyComparer);
		}
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>(IEnumerable<TItem> items)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(items, GetExtractor<TKey, TItem>());
		}
		public static KeyedSet<TKey, TItem> CreateKeyedSet<TKey, TItem>(IEnumerable<TItem> items, IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSet<TKey, TItem>(items, GetExtractor<TKey, TItem>(), keyComparer);
		}

		/// <summary>
		/// These are the KeyedSetBuffer counterparts of the overloads above, with the same
		/// extractor and arguments.
		/// </summary>
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>()
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(GetExtractor<TKey, TItem>());
		}
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>(IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(GetExtractor<TKey, TItem>(), keyComparer);
		}
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>(int capacity)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(capacity, GetExtractor<TKey, TItem>());
		}
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>(int capacity, IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(capacity, GetExtractor<TKey, TItem>(), keyComparer);
		}
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>(IEnumerable<TItem> items)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(items, GetExtractor<TKey, TItem>());
		}
		public static KeyedSetBuffer<TKey, TItem> CreateKeyedSetBuffer<TKey, TItem>(IEnumerable<TItem> items, IEqualityComparer<TKey> keyComparer)
			where TItem : IKeyProvider<TKey>
		{
			return new KeyedSetBuffer<TKey, TItem>(items, GetExtractor<TKey, TItem>(), keyComparer);
		}
	}
}
