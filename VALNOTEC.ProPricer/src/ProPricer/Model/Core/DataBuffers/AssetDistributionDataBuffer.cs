/*
 * Holds one period's asset distribution: an interest rate plus land, building and equipment
 * values, each nullable so any may stay unset.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class AssetDistributionDataBuffer : BODataBuffer
	{
		internal TimePeriod Period;
		internal double InterestRate;
		internal double? Land;
		internal double? Building;
		internal double? Equipment;

		private AssetDistributionDataBuffer() { }
	}
}
