/*
 * Holds a burden rate override: a description, override flags tested and changed bit by bit, and a
 * BurdenRateBuffer of rates that is re-cloned for each copy.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class BurdenRateOverrideDataBuffer: BODataBuffer
	{
		#region Fields
		
		internal BurdenRateOverrideFlags OverrideFlags;

		internal string Description;

		internal BurdenRateBuffer Rates = new BurdenRateBuffer(0);
		
		#endregion
		
		#region Construction

		private BurdenRateOverrideDataBuffer() {}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Runs after the base step and swaps the Rates reference carried over from the source
			// for what Rates.Clone() returns.
			Rates = Rates.Clone();
		}

		#endregion
		
		#region Data Values
		#endregion
		
		#region Validation
		#endregion
		
		#region Instance Values
		internal bool GetOverrideFlags(BurdenRateOverrideFlags flags)
		{
			// True if any of the given bits is set.
			return (OverrideFlags & flags) != 0;
		}

		internal void SetOverrideFlags(BurdenRateOverrideFlags flags, bool set)
		{
			if(set)
			{
				OverrideFlags |= flags;
			}
			else
			{
				// Removes only the given bits and keeps the rest.
				OverrideFlags = (BurdenRateOverrideFlags)((byte)OverrideFlags & ~(byte)flags);
			}
		}
		#endregion
		
	}
}
