/*
 * Sets the "HoursDecimalPlaces" parameter from the loaded Proposal's DecimalPrecision, replacing
 * any earlier value.
 */
using Task = System.Threading.Tasks.Task;
using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    [ParameterName("HoursDecimalPlaces")]
    public class HoursDecimalParameterConfigurator : IParameterConfigurator
    {
        public string Name => "HoursDecimalPlaces";
        public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
        {
            // The Proposal is used without a null check, so this data source must resolve.
            var proposal = await context.GetData<Proposal>("Proposal");
            parameter.Value = proposal.DecimalPrecision;
        }
    }
}
