/*
 * Sets the "EquivalentHeadsDecimalPlaces" parameter to the loaded Proposal's
 * EquivalentHeadDecimalDisplay, overwriting any value the parameter held before.
 */
using Task = System.Threading.Tasks.Task;
using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    [ParameterName("EquivalentHeadsDecimalPlaces")]
    public class EquivalentHeadsDecimalPlacesParameterConfigurator : IParameterConfigurator
    {
        public string Name => "EquivalentHeadsDecimalPlaces";
        public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
        {
            // There is no null check on the result, so the "Proposal" data must load.
            var proposal = await context.GetData<Proposal>("Proposal");
            parameter.Value = proposal.EquivalentHeadDecimalDisplay;
        }
    }
}
