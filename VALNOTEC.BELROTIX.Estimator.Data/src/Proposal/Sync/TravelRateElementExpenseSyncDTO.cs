/*
 * Holds one expense row of a travel rate element: its position, expense name, optional resource
 * name, three rate slots each paired with its own override flag, and resource field values keyed
 * by string.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class TravelRateElementExpenseSyncDTO
	{
		//--- Full state.
		public int Position;
		
		public StandardName ExpenseName;
		
		public OptionalName ResourceName;
		
		public bool IsDefaultRateOverride;
		
		public bool IsDefaultRate2Override;
		
		public bool IsDefaultRate3Override;
		
		public RateInfoSyncDTO RateInfo;
		
		public RateInfoSyncDTO RateInfo2;
		
		public RateInfoSyncDTO RateInfo3;

		public Dictionary<string, string> ResourceFields;
    }
}
