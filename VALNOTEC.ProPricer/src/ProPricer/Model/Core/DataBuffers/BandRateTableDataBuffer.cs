/*
 * Band rate tables add a multi-currency flag and an OriginalName string to the shared rate table
 * state.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class BandRateTableDataBuffer : RateTableDataBuffer
	{
		internal bool MultiCurrency;
		internal string OriginalName;

		private BandRateTableDataBuffer() { }
	}
}
