/*
 * Keeps a band rate override's description and a set of override flags that callers test and
 * change bit by bit.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class BandRateOverrideDataBuffer: BODataBuffer
	{
		#region Fields
		
		internal BandRateOverrideFlags OverrideFlags;
		
		internal string Description;
		
		#endregion
		
		#region Construction
		#endregion
		
		#region Data Values
		#endregion
		
		#region Validation
		#endregion
		
		#region Instance Values
		internal bool GetOverrideFlags(BandRateOverrideFlags flags)
		{
			// True when any of the given bits is set, so stored A queried with A|B returns true.
			return (OverrideFlags & flags) != 0;
		}

		internal void SetOverrideFlags(BandRateOverrideFlags flags, bool set)
		{
			if(set)
			{
				OverrideFlags |= flags;
			}
			else
			{
				// Clears just the given bits, so stored A|B cleared with B leaves A.
				OverrideFlags = (BandRateOverrideFlags)((byte)OverrideFlags & ~(byte)flags);
			}
		}
		#endregion

	}
}
