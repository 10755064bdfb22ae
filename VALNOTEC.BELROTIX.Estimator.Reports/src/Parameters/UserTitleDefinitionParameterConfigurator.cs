/*
 * Two configurators fill the UserTitleDefinition1 and UserTitleDefinition2 report parameters from
 * the proposal's user title definition lines. Each awaits the "Proposal" data from the
 * configuration context, then assigns its line to the parameter.
 */
using Task = System.Threading.Tasks.Task;
using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName(ReportParameterNames.UserTitleDefinition1)]
	public class UserTitleDefinition1ParameterConfigurator : IParameterConfigurator
	{
		public string Name => ReportParameterNames.UserTitleDefinition1;

		public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
		{
			var proposal = await context.GetData<Proposal>("Proposal");
			// UserTitleDefinitionReportProcessor reads this value as a macro expression and
			// overwrites it with the formatted text.
			parameter.Value = proposal.UserTitleDefinition.Line1;
		}
	}

	[ParameterName(ReportParameterNames.UserTitleDefinition2)]
	public class UserTitleDefinition2ParameterConfigurator : IParameterConfigurator
	{
		public string Name => ReportParameterNames.UserTitleDefinition2;

		public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
		{
			var proposal = await context.GetData<Proposal>("Proposal");
			// The same as the first configurator, but it takes Line2.
			parameter.Value = proposal.UserTitleDefinition.Line2;
		}
	}
}
