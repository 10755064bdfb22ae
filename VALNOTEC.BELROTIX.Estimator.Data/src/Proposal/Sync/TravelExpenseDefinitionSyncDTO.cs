/*
 * Defines one travel expense by index, name, position, expense type and the default formula for
 * its quantity.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class TravelExpenseDefinitionSyncDTO
	{
		//--- Full state.
		public int Index;

		public StandardName Name;

		public Position Position;

		public TravelExpenseType Type;

		public TravelExpenseQtyFormula DefaultQuantityFormula;
	}
}
