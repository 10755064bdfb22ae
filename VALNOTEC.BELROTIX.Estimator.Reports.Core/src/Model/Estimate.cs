/*
 * Estimate holds the identifiers and money figures shared by every estimate line. ResourceEstimate
 * adds a date and hour figures, while TravelEstimate adds a date range and a trip count.
 * ProposalEstimateData<TEstimate> accepts only these subclasses.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public abstract class Estimate {
		public Guid Id { get; set; }
		public Guid SourceId { get; set; }
		public Guid TaskId { get; set; }
		public Double Amount { get; set; }
		public Double DirectCost { get; set; }
		public Double TotalPrice { get; set; }
	}

	public class ResourceEstimate : Estimate {
		public DateTime? Date { get; set; }
		public Int32 Position { get; set; }
		public Double AccountingHours { get; set; }
		public Double EquivalentHeads { get; set; }
	}

	public class TravelEstimate : Estimate {
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public Double Trips { get; set; }
	}
}
