/*
 * Integer report parameter limited to 0 through 2 whose value is mirrored as a
 * DisclosureFormatLevel.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("DisclosureFormat")]
	public class DisclosureFormatParameter : IntRuntimeReportParameter
	{
		public DisclosureFormatParameter(ReportParameterDefinition definition) : base(definition)
		{
		}

		protected override int MinValue => 0;
		protected override int MaxValue => 2;

		/// <summary>
		/// Recomputes Level by casting the integer on every value change, which keeps Level in step
		/// with Value.
		/// </summary>
		protected override void OnValueChanged()
		{
			Level = (DisclosureFormatLevel)Value;
		}

		public DisclosureFormatLevel Level { get; private set; }
	}
}
