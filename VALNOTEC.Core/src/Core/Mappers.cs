/*
 * Supplies small IMapper implementations and their factories: identity, upcast, the key of a
 * KeyValuePair, an enumerator's current item, composition of two mappers, list lookup by index and
 * a delegate wrapper. Stateless mappers are cached as one Instance per closed type and returned by
 * every factory call. Mappers that hold a list, other mappers or a delegate are created anew on
 * each call and keep references to what they were given.
 */
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core
{
	public static class Mappers
	{
		#region SelfMapper
		[Serializable]
		private class SelfMapper<T> : IMapper<T, T>
		{
			public static readonly SelfMapper<T> Instance = new SelfMapper<T>();
			private SelfMapper() { }

			public T Map(T source) { return source; }
		}

		public static IMapper<T, T> ToSelf<T>()
		{
			return SelfMapper<T>.Instance;
		}
		#endregion
		#region DerivedToBaseMapper
		/// <summary>
		/// The TDerived : TBase constraint lets the implicit conversion compile; a value-type
		/// TDerived mapped to an interface or object TBase is boxed.
		/// </summary>
		[Serializable]
		private class DerivedToBaseMapper<TDerived, TBase> : IMapper<TDerived, TBase>
			where TDerived : TBase
		{
			public static readonly DerivedToBaseMapper<TDerived, TBase> Instance = new DerivedToBaseMapper<TDerived, TBase>();

			private DerivedToBaseMapper() { }

			public TBase Map(TDerived source) { return source; }
		}

		public static IMapper<TDerived, TBase> DerivedToBase<TDerived, TBase>()
			where TDerived : TBase
		{
			return DerivedToBaseMapper<TDerived, TBase>.Instance;
		}
		#endregion
		#region KeyValuePairToKeyMapper
		[Serializable]
		private class KeyValuePairToKeyMapper<TKey, TValue> : IMapper<KeyValuePair<TKey, TValue>, TKey>
		{
			public static readonly KeyValuePairToKeyMapper<TKey, TValue> Instance = new KeyValuePairToKeyMapper<TKey, TValue>();

			private KeyValuePairToKeyMapper() { }

			public TKey Map(KeyValuePair<TKey, TValue> source) { return source.Key; }
		}

		public static IMapper<KeyValuePair<TKey, TValue>, TKey> KeyValuePairToKey<TKey, TValue>()
		{
			return KeyValuePairToKeyMapper<TKey, TValue>.Instance;
		}
		#endregion
		#region IndirectMapper
		/// <summary>
		/// Applies mapper1 first and feeds its result to mapper2, for example turning an index into
		/// an item and then the item into its key.
		/// </summary>
		[Serializable]
		private class IndirectMapper<TInput, TIntermediate, TOutput> : IMapper<TInput, TOutput>
		{
			private IMapper<TInput, TIntermediate> mapper1;
			private IMapper<TIntermediate, TOutput> mapper2;

			public IndirectMapper(IMapper<TInput, TIntermediate> mapper1, IMapper<TIntermediate, TOutput> mapper2)
			{
				this.mapper1 = mapper1;
				this.mapper2 = mapper2;
			}

			public TOutput Map(TInput source) { return mapper2.Map(mapper1.Map(source)); }
		}

		public static IMapper<TInput, TOutput> Indirect<TInput, TIntermediate, TOutput>(IMapper<TInput, TIntermediate> mapper1, IMapper<TIntermediate, TOutput> mapper2)
		{
			return new IndirectMapper<TInput, TIntermediate, TOutput>(mapper1, mapper2);
		}
		#endregion
		#region ListIndexMapper
		[Serializable]
		private class ListIndexToItemMapper<TItem> : IMapper<int, TItem>
		{
			private IList<TItem> list;

			/// <summary>
			/// The list is held by reference, so later changes to it show up in Map, and an
			/// out-of-range index throws from the list's indexer.
			/// </summary>
			public ListIndexToItemMapper(IList<TItem> list)
			{
				this.list = list;
			}

			public TItem Map(int source) { return list[source]; }
		}

		[Serializable]
		private class ListIndexToItemKeyMapper<TItem, TKey> : IMapper<int, TKey>
		{
			private IList<TItem> list;
			private IMapper<TItem, TKey> keyExtractor;

			public ListIndexToItemKeyMapper(IList<TItem> list, IMapper<TItem, TKey> keyExtractor)
			{
				this.list = list;
				this.keyExtractor = keyExtractor;
			}

			/// <summary>
			/// Equivalent to Indirect(ListIndexToItem(list), keyExtractor), but done in a single
			/// object.
			/// </summary>
			public TKey Map(int source) { return keyExtractor.Map(list[source]); }
		}

		public static IMapper<int, TItem> ListIndexToItem<TItem>(IList<TItem> list)
		{
			return new ListIndexToItemMapper<TItem>(list);
		}
		public static IMapper<int, TKey> ListIndexToItemKey<TItem, TKey>(IList<TItem> list, IMapper<TItem, TKey> keyExtractor)
		{
			return new ListIndexToItemKeyMapper<TItem, TKey>(list, keyExtractor);
		}
		#endregion
		#region EnumeratorToItemMapper
		[Serializable]
		private class EnumeratorToItemMapper<T> : IMapper<IEnumerator<T>, T>
		{
			public static readonly EnumeratorToItemMapper<T> Instance = new EnumeratorToItemMapper<T>();

			private EnumeratorToItemMapper() { }

			/// <summary>
			/// Reads Current only, so the caller must first have advanced the enumerator with
			/// MoveNext returning true.
			/// </summary>
			public T Map(IEnumerator<T> source) { return source.Current; }
		}

		public static IMapper<IEnumerator<T>, T> EnumeratorToItem<T>()
		{
			return EnumeratorToItemMapper<T>.Instance;
		}
		#endregion
		#region SelectMapper
		[Serializable]
		private class SelectMapper<TInput, TOutput> : IMapper<TInput, TOutput>
		{
			private Func<TInput, TOutput> selector;

			public SelectMapper(Func<TInput, TOutput> selector)
			{
				this.selector = selector;
			}

			public TOutput Map(TInput source) { return selector(source); }
		}

		/// <summary>
		/// Lets a lambda or method group be used wherever an IMapper is required; any exception the
		/// delegate throws reaches the caller of Map.
		/// </summary>
		public static IMapper<TInput, TOutput> Select<TInput, TOutput>(Func<TInput, TOutput> selector)
		{
			return new SelectMapper<TInput, TOutput>(selector);
		}
		#endregion
	}
}
