/*
 * Pairs a core property id with a struct index, so that one named property can be addressed per
 * position or key. Name and Base come from the wrapped core id. Two ids are equal only if they
 * have the same TIndex type, equal bases and indexes that are equal under the default comparer.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.Core;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	public sealed class BOIndexedPropertyId<TIndex> : BOPropertyId, IEquatable<BOIndexedPropertyId<TIndex>> where TIndex : struct
	{
		private readonly BOCorePropertyId basePropertyId;

		private readonly TIndex index;

		public override string Name
		{
			[DebuggerStepThrough]
			get
			{
				return this.basePropertyId.Name;
			}
		}

		public override BOCorePropertyId Base
		{
			[DebuggerStepThrough]
			get
			{
				return this.basePropertyId;
			}
		}

		public override bool HasIndex
		{
			[DebuggerStepThrough]
			get
			{
				return true;
			}
		}

		public override Type IndexType
		{
			[DebuggerStepThrough]
			get
			{
				return typeof(TIndex);
			}
		}

		public TIndex Index
		{
			[DebuggerStepThrough]
			get
			{
				return this.index;
			}
		}

		internal BOIndexedPropertyId(BOCorePropertyId basePropertyId, TIndex index)
		{
			this.basePropertyId = basePropertyId;
			this.index = index;
		}

		protected override object GetIndex()
		{
			return this.index;
		}

		public bool Equals(BOIndexedPropertyId<TIndex> other)
		{
			if (!ReferenceEquals(this, other))
			{
				// Ids whose TIndex types differ never reach this point as equal, because
				// Equals(BOPropertyId) first casts to this exact closed generic type.
				return !ReferenceEquals(other, null) && this.basePropertyId.Equals(other.basePropertyId) && EqualityComparer<TIndex>.Default.Equals(this.index, other.index);
			}

			return true;
		}

		public override bool Equals(BOPropertyId other)
		{
			return this.Equals(other as BOIndexedPropertyId<TIndex>);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as BOIndexedPropertyId<TIndex>);
		}

		public override int GetHashCode()
		{
			int num = this.basePropertyId.GetHashCode();
			TIndex tindex = this.index;
			// The base hash and the index hash are mixed, so ids that differ only by index can
			// land in different buckets.
			return HashHelper.Combine(num, tindex.GetHashCode());
		}

		public override string ToString()
		{
			// For a base named Qty, index 3 prints as Qty[3], and a two-part index prints through
			// ValueTuple as Qty[(1, 2)].
			return string.Format("{0}[{1}]", this.basePropertyId, this.index);
		}
	}
}
