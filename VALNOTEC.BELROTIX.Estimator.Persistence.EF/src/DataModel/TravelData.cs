/*
 * Describes one travel item in a proposal breakdown structure: a destination and resource, an
 * optional indirect pool and rate band, and a timestamp. Its child rows cover resource field picks
 * and local custom field picks for the whole item, the same two kinds per expense, the attached
 * expenses, the estimates that place this travel on tasks, and locks. The info rows all carry
 * TravelId, and the expense-level ones add TravelExpenseId, so a field can hold a different value
 * for each expense.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelData
	{
		public Guid Id { get; set; }
		public Guid ProposalBreakdownStructureId { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// DestinationId and ResourceId are required Guids, while the pool and rate band ids below
		/// are nullable and may be left unset.
		/// </summary>
		public Guid DestinationId { get; set; }
		public Guid ResourceId { get; set; }
		public Guid? IndirectPoolId { get; set; }
		public Guid? RateBandId { get; set; }
		public DateTime Timestamp { get; set; }

		public DestinationData Destination { get; set; }
		public ResourceData Resource { get; set; }
        public IndirectPoolData IndirectPool { get; set; }
        public RateBandData RateBand { get; set; }

		public ICollection<TravelResourceFieldInfoData> ResourceFields { get; set; }
		public ICollection<TravelLocalResourceCustomFieldInfoData> LocalResourceCustomFields { get; set; }
		public ICollection<TravelExpenseResourceFieldInfoData> ExpenseResourceFields { get; set; }
		public ICollection<TravelExpenseLocalResourceCustomFieldInfoData> ExpenseLocalResourceCustomFields { get; set; }
		public ICollection<TravelExpenseData> Expenses { get; set; }
		public ICollection<TravelEstimateData> TravelEstimates { get; set; }
		public ICollection<TravelLockObjectData> Locks { get; set; }

        public ProposalBreakdownStructureData ProposalBreakdownStructure { get; set; }
	}
}
