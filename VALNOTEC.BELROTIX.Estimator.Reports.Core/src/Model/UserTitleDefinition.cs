namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;

	public class UserTitleDefinition {
		public String Line1 { get; set; }
		public String Line2 { get; set; }
	}
}
