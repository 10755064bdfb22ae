/*
 * One named field value with its description, listed in ResourceFieldSyncDTO.Values.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class ResourceFieldValueSyncDTO
	{
		//--- Full state.
		public SpecialFieldValueName Name;

		public StandardText Description;
	}
}
