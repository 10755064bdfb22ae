/*
 * A rate as a double, with a flag marking it as overridden.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class RateInfoValueSyncDTO
	{
		//--- Full state.
		public double Rate;

		public bool IsOverride;
	}
}
