/*
 * Ties one estimate to the PBS node and Task it belongs to. Subclasses add the resource or travel
 * side. ToString builds "PBS:…|Task:…" and each subclass appends its own part. PBS, Task and the
 * added member must all be non-null, or ToString throws.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public abstract class ProposalEstimateData {
		public ProposalBreakdownStructure PBS { get; set; }
		public Task Task { get; set; }

		public override String ToString() {
			return "PBS:" + this.PBS.ToString() + "|Task:" + this.Task.ToString();
		}
	}

	public abstract class ProposalEstimateData<TEstimate> : ProposalEstimateData where TEstimate : Estimate {
		public TEstimate Estimate { get; set; }
	}

	public class ProposalResourceEstimateData : ProposalEstimateData<ResourceEstimate> {
		public Resource Resource { get; set; }

		public override String ToString() {
			return base.ToString() + "|Resource:" + this.Resource.ToString();
		}
	}

	public class ProposalTravelEstimateData : ProposalEstimateData<TravelEstimate> {
		public Travel Travel { get; set; }
		/// <summary>
		/// TravelExpense is carried along but is not part of ToString.
		/// </summary>
		public TravelExpense TravelExpense { get; set; }

		public override String ToString() {
			return base.ToString() + "|Travel:" + this.Travel.ToString();
		}
	}
}
