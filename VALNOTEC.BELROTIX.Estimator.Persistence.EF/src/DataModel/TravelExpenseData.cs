/*
 * Attaches one expense definition to a travel item through TravelId and TravelExpenseId, with an
 * optional resource, indirect pool and rate band of its own.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelExpenseData
	{
		public Guid TravelId { get; set; }
		public Guid TravelExpenseId { get; set; }
		public Guid? ResourceId { get; set; }
		public Guid? IndirectPoolId { get; set; }
		public Guid? RateBandId { get; set; }

		/// <summary>
		/// These per-expense field picks carry the same TravelId and TravelExpenseId pair as this
		/// row.
		/// </summary>
		public ICollection<TravelExpenseResourceFieldInfoData> ResourceFields { get; set; }
		public ICollection<TravelExpenseLocalResourceCustomFieldInfoData> LocalResourceCustomFields { get; set; }

		public TravelData Travel {get; set;}
        public TravelExpenseDefinitionData ExpenseDefinition { get; set; }
        public ResourceData Resource { get; set; }
        public IndirectPoolData IndirectPool { get; set; }
        public RateBandData RateBand { get; set; }
	}
}
