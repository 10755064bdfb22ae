/*
 * Carries a resource field's name, data type, position and list of named values; Values starts as
 * an empty list rather than null.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class ResourceFieldSyncDTO
	{
		//--- Full state.
		public StandardName Name;

		public StandardName DataType;

		public IList<ResourceFieldValueSyncDTO> Values = new List<ResourceFieldValueSyncDTO>();
		
		public Position Position;
	}
}
