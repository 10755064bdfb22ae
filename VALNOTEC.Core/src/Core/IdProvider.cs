/*
 * Builds KeyedSet and KeyedSetBuffer collections keyed by each item's Id. Every factory passes a
 * cached Extractor, a stateless mapper that reads Id, together with whatever capacity, initial
 * items and id comparer the caller supplies. The collections themselves do the storing and the
 * lookup.
 */
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core
{
	public static class IdProvider
	{
		#region Extractor
		/// <summary>
		/// Stateless, so one shared Instance per closed type pair serves every collection built
		/// with those types.
		/// </summary>
		[Serializable]
		private sealed class Extractor<TId, TProvider> : IMapper<TProvider, TId>
			where TProvider : IIdProvider<TId>
		{
			public static readonly Extractor<TId, TProvider> Instance = new Extractor<TId, TProvider>();

			private Extractor() { }

			public TId Map(TProvider source)
			{
				return source.Id;
			}
		}

		/// <summary>
		/// Works on the interface type, for callers that hold items as IIdProvider&lt;TId&gt;
		/// rather than as a concrete type.
		/// </summary>
		public static IMapper<IIdProvider<TId>, TId> GetExtractor<TId>()
		{
			return Extractor<TId, IIdProvider<TId>>.Instance;
		}
		/// <summary>
		/// With the concrete item type as TProvider, Map reads Id through a constrained generic
		/// call, so value-type items are not boxed.
		/// </summary>
		public static IMapper<TProvider, TId> GetExtractor<TId, TProvider>()
			where TProvider : IIdProvider<TId>
		{
			return Extractor<TId, TProvider>.Instance;
		}
		#endregion


		/// <summary>
		/// These overloads differ only in the arguments forwarded to the KeyedSet constructor; the
		/// extractor always comes from GetExtractor&lt;TId, TItem&gt;.
		/// </summary>
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>()
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(GetExtractor<TId, TItem>());
		}
		/// <summary>
		/// idComparer decides which ids count as equal; for string ids, for example, a
		/// case-insensitive comparer would treat "A" and "a" as one id.
		/// </summary>
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>(IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(GetExtractor<TId, TItem>(), idComparer);
		}
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>(int capacity)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(capacity, GetExtractor<TId, TItem>());
		}
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>(int capacity, IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(capacity, GetExtractor<TId, TItem>(), idComparer);
		}
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>(IEnumerable<TItem> items)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(items, GetExtractor<TId, TItem>());
		}
		public static KeyedSet<TId, TItem> CreateKeyedSet<TId, TItem>(IEnumerable<TItem> items, IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSet<TId, TItem>(items, GetExtractor<TId, TItem>(), idComparer);
		}

		/// <summary>
		/// Does the same forwarding as CreateKeyedSet, but builds a KeyedSetBuffer with the same
		/// extractor.
		/// </summary>
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>()
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(GetExtractor<TId, TItem>());
		}
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>(IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(GetExtractor<TId, TItem>(), idComparer);
		}
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>(int capacity)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(capacity, GetExtractor<TId, TItem>());
		}
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>(int capacity, IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(capacity, GetExtractor<TId, TItem>(), idComparer);
		}
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>(IEnumerable<TItem> items)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(items, GetExtractor<TId, TItem>());
		}
		public static KeyedSetBuffer<TId, TItem> CreateKeyedSetBuffer<TId, TItem>(IEnumerable<TItem> items, IEqualityComparer<TId> idComparer)
			where TItem : IIdProvider<TId>
		{
			return new KeyedSetBuffer<TId, TItem>(items, GetExtractor<TId, TItem>(), idComparer);
		}
	}
}
