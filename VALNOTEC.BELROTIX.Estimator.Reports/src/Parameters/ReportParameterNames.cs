namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	/// <summary>
	/// Name of report parameters.
	/// </summary>
	public static class ReportParameterNames
	{
		/// <summary>
		/// User title definition parameter 1
		/// </summary>
		public const string UserTitleDefinition1 = "UserTitleDefinition1";

		/// <summary>
		/// User title definition parameter 2
		/// </summary>
		public const string UserTitleDefinition2 = "UserTitleDefinition2";
	}
}
