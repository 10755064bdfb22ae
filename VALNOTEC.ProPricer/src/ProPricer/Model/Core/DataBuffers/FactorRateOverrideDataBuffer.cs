/*
 * Holds a factor rate override: a description, bitwise override flags and a map from TimeFrame to
 * rate, which is re-cloned so copies don't keep the source's map.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class FactorRateOverrideDataBuffer: BODataBuffer
	{
		#region Fields
		
		internal FactorRateOverrideFlags OverrideFlags;

		internal string Description;

		internal MapBuffer<TimeFrame, double> Rates = new MapBuffer<TimeFrame, double>(0);
		
		#endregion
		
		#region Construction

		private FactorRateOverrideDataBuffer() {}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Must follow base.InitializeClone so that the map assigned here is the one the clone
			// keeps.
			Rates = Rates.Clone();
		}

		#endregion
		
		#region Data Values
		#endregion
		
		#region Validation
		#endregion
		
		#region Instance Values
		internal bool GetOverrideFlags(FactorRateOverrideFlags flags)
		{
			// Any overlap counts, so stored A against query A|B gives true.
			return (OverrideFlags & flags) != 0;
		}

		internal void SetOverrideFlags(FactorRateOverrideFlags flags, bool set)
		{
			if(set)
			{
				OverrideFlags |= flags;
			}
			else
			{
				OverrideFlags = (FactorRateOverrideFlags)((byte)OverrideFlags & ~(byte)flags);
			}
		}
		#endregion
		
	}
}
