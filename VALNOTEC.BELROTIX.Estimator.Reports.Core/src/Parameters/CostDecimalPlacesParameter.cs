/*
 * Integer report parameter marked with the name CostDecimalPlaces, whose MinValue and MaxValue
 * overrides give the base integer parameter bounds of 0 to 6.
 */
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("CostDecimalPlaces")]
	public class CostDecimalPlacesParameter : IntRuntimeReportParameter
	{
		public const int DefaultMinValue = 0;
		public const int DefaultMaxValue = 6;

		public CostDecimalPlacesParameter(ReportParameterDefinition definition) : base(definition)
		{
		}

		protected override int MinValue => DefaultMinValue;
		protected override int MaxValue => DefaultMaxValue;
	}
}
