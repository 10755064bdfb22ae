/*
 * DisclosureFormatLevel has only three underlying values, 0 to 2. Cost, Simple and None equal
 * Input, Summary equals DirectCost, and Detail equals TotalPrice.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public enum DisclosureFormatLevel {
		Input = 0,
		DirectCost,
		TotalPrice,

		Cost = Input,
		Simple = Input,
		None = Input,
		Summary = DirectCost,
		Detail = TotalPrice,
	}

	public class ProposalDisclosureCostItem {
		public Guid ProposalId { get; set; }
		public Int32 Level { get; set; }
		public String Display { get; set; }
	}
}
