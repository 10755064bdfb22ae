/*
 * Describes one travel rate element with its name, description, resource, comments, an array of
 * expense rows and resource fields keyed by string.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class TravelRateElementSyncDTO
	{
		//--- Full state.
		public StandardName TravelName;

		public StandardText TravelDescription;
		
		public StandardName ResourceName;

		public Content Comments;

		/// <summary>
		/// Unlike the table's Elements list, Expenses and ResourceFields have no initializer and
		/// start null.
		/// </summary>
		public TravelRateElementExpenseSyncDTO[] Expenses;

        public Dictionary<string, string> ResourceFields;
	}
}
