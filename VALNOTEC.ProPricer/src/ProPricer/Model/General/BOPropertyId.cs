/*
 * Abstract base for property identifiers. Its internal constructor limits subclasses to this
 * assembly, here a core id and an indexed id. It gives typed access to the index through
 * exact-type casts, and its matching rule, IsAnyOf, lets an unindexed id stand for every index of
 * the same property. Equality is virtual, so the == operator dispatches to the override of the
 * left operand.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using System;

	public abstract class BOPropertyId : IEquatable<BOPropertyId>
	{
		public abstract string Name
		{
			get;
		}

		public abstract BOCorePropertyId Base
		{
			get;
		}

		public abstract bool HasIndex
		{
			get;
		}

		public abstract Type IndexType
		{
			get;
		}

		protected abstract object GetIndex();

		public abstract bool Equals(BOPropertyId other);

		internal BOPropertyId()
		{
		}

		/// <summary>
		/// The check is an exact generic type test: an id indexed by a ValueTuple&lt;int, int&gt;
		/// passes HasIndexOfType&lt;int, int&gt;() but fails HasIndexOfType&lt;int&gt;().
		/// </summary>
		public bool HasIndexOfType<TIndex>() where TIndex : struct
		{
			return this is BOIndexedPropertyId<TIndex>;
		}

		public bool HasIndexOfType<TIndex1, TIndex2>() where TIndex1 : struct where TIndex2 : struct
		{
			return this is BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>>;
		}

		/// <summary>
		/// Boxes the index through GetIndex; a core id yields null.
		/// </summary>
		public object Index
		{
			get
			{
				return this.GetIndex();
			}
		}

		public TIndex GetIndexOfType<TIndex>() where TIndex : struct
		{
			BOIndexedPropertyId<TIndex> boindexedPropertyId = this as BOIndexedPropertyId<TIndex>;

			if (ReferenceEquals(boindexedPropertyId, null))
			{
				// Thrown both for core ids and for indexed ids whose TIndex differs from the
				// requested type.
				throw new NotSupportedException();
			}

			return boindexedPropertyId.Index;
		}

		public ValueTuple<TIndex1, TIndex2> GetIndexOfType<TIndex1, TIndex2>() where TIndex1 : struct where TIndex2 : struct
		{
			BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>> boindexedPropertyId = this as BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>>;

			if (ReferenceEquals(boindexedPropertyId, null))
			{
				throw new NotSupportedException();
			}

			return boindexedPropertyId.Index;
		}

		public bool TryGetIndex<TIndex>(out TIndex index) where TIndex : struct
		{
			BOIndexedPropertyId<TIndex> boindexedPropertyId = this as BOIndexedPropertyId<TIndex>;

			if (!ReferenceEquals(boindexedPropertyId, null))
			{
				index = boindexedPropertyId.Index;
				return true;
			}

			// On a mismatch the out value is the default, for example 0 for int, and the method
			// returns false.
			index = default(TIndex);
			return false;
		}

		public bool TryGetIndex<TIndex1, TIndex2>(out ValueTuple<TIndex1, TIndex2> index) where TIndex1 : struct where TIndex2 : struct
		{
			BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>> boindexedPropertyId = this as BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>>;

			if (!ReferenceEquals(boindexedPropertyId, null))
			{
				index = boindexedPropertyId.Index;
				return true;
			}

			index = default(ValueTuple<TIndex1, TIndex2>);
			return false;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as BOPropertyId);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

		public override string ToString()
		{
			return this.Name;
		}

		public static bool operator==(BOPropertyId x, BOPropertyId y)
		{
			if (!ReferenceEquals(x, null))
			{
				return x.Equals(y);
			}

			return ReferenceEquals(y, null);
		}

		public static bool operator!=(BOPropertyId x, BOPropertyId y)
		{
			return !(x == y);
		}

		public bool IsAnyOf(BOPropertyId item)
		{
			// When either side has no index, only the bases are compared, so a core id Qty matches
			// both Qty[3] and Qty[5]. When both sides have indexes, Qty[3] matches only a Qty[3]
			// with the same index type.
			if (!this.HasIndex || !item.HasIndex)
			{
				return this.Base == item.Base;
			}

			return this == item;
		}

		public bool IsAnyOf(BOPropertyId item1, BOPropertyId item2)
		{
			return this.IsAnyOf(item1) || this.IsAnyOf(item2);
		}

		public bool IsAnyOf(BOPropertyId item1, BOPropertyId item2, BOPropertyId item3)
		{
			return this.IsAnyOf(item1) || this.IsAnyOf(item2) || this.IsAnyOf(item3);
		}

		public bool IsAnyOf(BOPropertyId item1, BOPropertyId item2, BOPropertyId item3, BOPropertyId item4)
		{
			return this.IsAnyOf(item1) || this.IsAnyOf(item2) || this.IsAnyOf(item3) || this.IsAnyOf(item4);
		}

		public bool IsAnyOf(params BOPropertyId[] items)
		{
			// Stops at the first match; an empty array returns false.
			for (int index = 0; index < items.Length; index++)
			{
				if (this.IsAnyOf(items[index]))
				{
					return true;
				}
			}

			return false;
		}
	}
}
