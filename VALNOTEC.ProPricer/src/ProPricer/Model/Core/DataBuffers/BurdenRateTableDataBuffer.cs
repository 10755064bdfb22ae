/*
 * Holds a burden rate table's links to an algorithm and an asset table, both assigned through
 * SetReferenceField, plus an OriginalName string, on top of the shared rate table state.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class BurdenRateTableDataBuffer : RateTableDataBuffer
	{
		private Algorithm algorithm;
		private AssetTable assetTable;
		internal string OriginalName;

		internal Algorithm Algorithm
		{
			get => algorithm;
			set => this.SetReferenceField(ref algorithm, value);
		}

		internal AssetTable AssetTable
		{
			get => assetTable;
			set => this.SetReferenceField(ref assetTable, value);
		}

		private BurdenRateTableDataBuffer() { }
	}
}
