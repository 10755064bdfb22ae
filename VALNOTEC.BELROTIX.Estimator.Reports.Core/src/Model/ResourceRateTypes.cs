namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	/// <summary>
	/// Rate types of resources by their stored number (the ProPricer rate type numbers).
	/// </summary>
	public enum ResourceRateTypes : byte {
		CostRate = 3
	}
}
