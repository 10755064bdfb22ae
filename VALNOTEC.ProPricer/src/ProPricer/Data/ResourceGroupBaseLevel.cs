/*
 * Identifies the level a resource group is based on: a kind plus an integer. Burden cost levels
 * carry a position of zero or more, while the fixed kinds use negative values.
 */
using System;

namespace VALNOTEC.ProPricer.Data
{
	public struct ResourceGroupBaseLevel
	{
		public ResourceGroupBaseLevelType Type { get; }

		public Int32 Value { get; }


		private ResourceGroupBaseLevel(ResourceGroupBaseLevelType type, Int32 value)
		{
			this.Type = type;
			this.Value = value;
		}

		public static ResourceGroupBaseLevel BurdenCost(Int32 position)
		{
			// Negative positions are refused, which keeps burden cost values apart from the
			// negative values of the fixed levels.
			if (position < 0)
				throw new System.ArgumentOutOfRangeException(nameof(position));

			return new ResourceGroupBaseLevel(ResourceGroupBaseLevelType.BurdenCost, position);
		}


		public static readonly ResourceGroupBaseLevel Undefined = new ResourceGroupBaseLevel(ResourceGroupBaseLevelType.Undefined, Int32.MinValue);
		/// <summary>
		/// Units and EquivalentHeads both use -2, so Value alone cannot tell them apart; compare
		/// Type as well.
		/// </summary>
		public static readonly ResourceGroupBaseLevel Units = new ResourceGroupBaseLevel(ResourceGroupBaseLevelType.Units, -2);
		public static readonly ResourceGroupBaseLevel EquivalentHeads = new ResourceGroupBaseLevel(ResourceGroupBaseLevelType.EquivalentHeads, -2);
		public static readonly ResourceGroupBaseLevel DirectCost = new ResourceGroupBaseLevel(ResourceGroupBaseLevelType.DirectCost, -1);
	}
}
