namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public class TaskCustomField {
		public Guid Id { get; set; }
		public Guid ProposalId { get; set; }
		public String Name { get; set; }
		public Int32 Position { get; set; }

		public override string ToString() {
			return this.Name;
		}
	}
}
