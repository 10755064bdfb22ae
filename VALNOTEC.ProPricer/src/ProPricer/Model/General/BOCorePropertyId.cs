/*
 * Identifies a business-object property by its name alone and is the root from which indexed ids
 * are built. Indexed wraps this instance with a struct index, or with a pair packed into a
 * ValueTuple, in a BOIndexedPropertyId whose Base points back here. Equality and hashing use only
 * the name string, so two separately created instances with the same name compare equal.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using System;
	using System.Diagnostics;

	public sealed class BOCorePropertyId : BOPropertyId, IEquatable<BOCorePropertyId>
	{
		private readonly string name;

		public override string Name
		{
			[DebuggerStepThrough]
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// A core id is its own base, which lets BOPropertyId.IsAnyOf compare the Base of any id
		/// the same way.
		/// </summary>
		public override BOCorePropertyId Base
		{
			[DebuggerStepThrough]
			get
			{
				return this;
			}
		}

		public override bool HasIndex
		{
			[DebuggerStepThrough]
			get
			{
				return false;
			}
		}

		public override Type IndexType
		{
			[DebuggerStepThrough]
			get
			{
				return null;
			}
		}

		internal BOCorePropertyId(string name)
		{
			this.name = name;
		}

		protected override object GetIndex()
		{
			return null;
		}

		[DebuggerStepThrough]
		public BOIndexedPropertyId<TIndex> Indexed<TIndex>(TIndex index) where TIndex : struct
		{
			return new BOIndexedPropertyId<TIndex>(this, index);
		}

		[DebuggerStepThrough]
		public BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>> Indexed<TIndex1, TIndex2>(TIndex1 index1, TIndex2 index2) where TIndex1 : struct where TIndex2 : struct
		{
			return new BOIndexedPropertyId<ValueTuple<TIndex1, TIndex2>>(this, new ValueTuple<TIndex1, TIndex2>(index1, index2));
		}

		public bool Equals(BOCorePropertyId other)
		{
			if (!ReferenceEquals(this, other))
			{
				return !ReferenceEquals(other, null) && this.name == other.name;
			}

			return true;
		}

		/// <summary>
		/// An indexed id fails the cast and becomes null, so a core id never equals an indexed id,
		/// even when they share a name.
		/// </summary>
		public override bool Equals(BOPropertyId other)
		{
			return this.Equals(other as BOCorePropertyId);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as BOCorePropertyId);
		}

		public override int GetHashCode()
		{
			return this.name.GetHashCode();
		}

		public override string ToString()
		{
			return this.name;
		}

		public static bool operator==(BOCorePropertyId x, BOCorePropertyId y)
		{
			if (!ReferenceEquals(x, null))
			{
				return x.Equals(y);
			}

			return ReferenceEquals(y, null);
		}

		public static bool operator!=(BOCorePropertyId x, BOCorePropertyId y)
		{
			return !(x == y);
		}
	}
}
