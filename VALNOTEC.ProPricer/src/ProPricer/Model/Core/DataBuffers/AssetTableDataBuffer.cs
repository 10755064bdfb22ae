/*
 * Asset tables add no fields to the shared rate table state.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class AssetTableDataBuffer : RateTableDataBuffer
	{
		private AssetTableDataBuffer() { }
	}
}
