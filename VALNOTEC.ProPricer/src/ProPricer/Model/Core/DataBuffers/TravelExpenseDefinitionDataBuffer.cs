/*
 * Holds a travel expense definition's name data plus its quantity formula.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class TravelExpenseDefinitionDataBuffer : BONameDataBuffer
	{
		#region Fields

		internal Data.TravelExpenseQtyFormula QtyFormula;

		#endregion

		#region Constructor

		private TravelExpenseDefinitionDataBuffer()
		{
		}

		#endregion
	}
}
