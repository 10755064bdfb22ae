namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public class ProposalInfo {
		public Guid Id { get; set; }
		public String Name { get; set; }
		public String Version { get; set; }

		public override string ToString() {
			return this.Name;
		}
	}
}
