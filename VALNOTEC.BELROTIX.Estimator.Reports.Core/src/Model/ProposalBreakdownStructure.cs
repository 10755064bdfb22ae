namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public class ProposalBreakdownStructure {
		public Guid Id { get; set; }
		public Guid? ParentId { get; set; }
		public Guid ProposalId { get; set; }
		public String Name { get; set; }
		public String Description { get; set; }
		public String SOW { get; set; }
		public String BOE { get; set; }

		public override string ToString() {
			return this.Name;
		}
	}
}
