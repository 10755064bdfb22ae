/*
 * Composite rate tables add no fields to the derived resource rate table state.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class CompositeRateTableDataBuffer : DerivedResourceRateTableDataBuffer
	{
		private CompositeRateTableDataBuffer() { }
	}
}
