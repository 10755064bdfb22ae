/*
 * Integer report parameter marked with the name HoursDecimalPlaces, whose MinValue and MaxValue
 * overrides give the base integer parameter bounds of 0 to 12, the same as the public constants.
 */
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("HoursDecimalPlaces")]
	public class HoursDecimalPlacesParameter : IntRuntimeReportParameter
	{
		public const int DefaultMinValue = 0;
		public const int DefaultMaxValue = 12;

		public HoursDecimalPlacesParameter(ReportParameterDefinition definition) : base(definition)
		{
		}

		protected override int MinValue => DefaultMinValue;
		protected override int MaxValue => DefaultMaxValue;
	}
}
