/*
 * Merges permission sets into one view that records, for each single permission bit, whether any
 * source defines it, whether all defining sources agree, and the agreed value. Build a set from a
 * defined mask and values, combine sets with operator |, then read each bit through the indexer as
 * granted, denied or mixed (null).
 */
using VALNOTEC.Core;
using System.Diagnostics;
using System.Text;

namespace VALNOTEC.ProPricer.Data
{
	[DebuggerStepThrough, DebuggerDisplay("{ToString(),nq}")]
	public struct CompositePermissionSet
	{
		public static readonly CompositePermissionSet Empty;

		private PermissionSet definedItems;
		private PermissionSet uniformItems;
		private PermissionSet items;

		public CompositePermissionSet(PermissionSet definedItems, PermissionSet items)
		{
			// One source always agrees with itself, so every defined bit starts uniform and values
			// outside the defined mask are dropped.
			this.uniformItems = this.definedItems = definedItems;
			this.items = items & definedItems;
		}

		public PermissionSet DefinedItems
		{
			get { return definedItems; }
		}

		public PermissionSet UniformItems
		{
			get { return uniformItems; }
		}

		public PermissionSet Items
		{
			get { return items; }
		}

		public bool IsDefined(PermissionSet item)
		{
			return definedItems.Contains(item);
		}

		public bool IsUniform(PermissionSet item)
		{
			return uniformItems.Contains(item);
		}

		public bool IsReadOnly(PermissionSet item)
		{
			// Undefined items are always read-only. Defined items other than Access turn read-only
			// once Access is uniformly denied.
			return IsDefined(item) ? item != PermissionSet.Access && this[PermissionSet.Access] == false : true;
		}

		public bool? this[PermissionSet item]
		{
			get
			{
				return IsDefined(item) && IsUniform(item) ? items.ContainsCore(item) : (bool?)null;
			}
		}

		public static CompositePermissionSet operator |(CompositePermissionSet a, CompositePermissionSet b)
		{
			var result = new CompositePermissionSet();

			result.definedItems = a.definedItems | b.definedItems;
			// A bit stays uniform when only one side defines it and that side is uniform, or when
			// both are uniform with equal values. Empty | x therefore equals x.
			result.uniformItems = (
				  ((a.uniformItems | b.uniformItems) & (a.definedItems ^ b.definedItems))
				| (a.uniformItems & b.uniformItems) & ~(a.items ^ b.items)
				);
			result.items = (a.items | b.items) & result.uniformItems;

			return result;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			var index = 0;
			foreach (var item in EnumDescriptor.GetValues<PermissionSet>())
			{
				if (MathUtils.BitCount((int)item) != 1 || !IsDefined(item))
					continue;

				if (index++ != 0)
					builder.Append(" ");

				builder.Append(item.ToString());
				builder.Append(!IsUniform(item) ? '*' : (items.AllowAny(item) ? '+' : '-'));
			}

			return '{' + builder.ToString() + '}';
		}
	}
}
