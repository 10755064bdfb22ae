/*
 * Integer report parameter marked with the name SummarizationLevel, whose MinValue and MaxValue
 * overrides give the base integer parameter bounds of 0 to 255, the same as the public constants.
 */
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("SummarizationLevel")]
	public class SummarizationLevelParameter : IntRuntimeReportParameter
	{
		public const int DefaultMinValue = 0;
		public const int DefaultMaxValue = 255;

		public SummarizationLevelParameter(ReportParameterDefinition definition) : base(definition)
		{
		}

		protected override int MinValue => DefaultMinValue;
		protected override int MaxValue => DefaultMaxValue;
	}
}
