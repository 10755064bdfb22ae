/*
 * Text report parameter whose value is parsed into an entity id each time the value changes.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("ProposalSelection")]
	public class ProposalSelectionParameter : TextRuntimeReportParameter
	{
		public ProposalSelectionParameter(ReportParameterDefinition definition) : base(definition)
		{
		}

		public EntityId PropoalId { get; private set; }

		/// <summary>
		/// A present value goes through EntityId.Parse, while an absent one resets PropoalId to
		/// null instead of keeping the previous id.
		/// </summary>
		protected override void OnValueChanged()
		{
			if (StringUtils.IsPresent(Value))
			{
				PropoalId = EntityId.Parse(Value);
			}
			else
			{
				PropoalId = null;
			}
		}
	}
}
