/*
 * Presets the ProposalSelection report parameter to the proposal id read from the report's data
 * context, without giving it any lookup list.
 */
using System.Threading.Tasks;

using DevExpress.XtraReports.Parameters;

using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters {

  [ParameterName("ProposalSelection")]
  public class ProposalSelectionParameterConfigurator : IParameterConfigurator {

    public string Name => "ProposalSelection";

    public Task Configure(Parameter parameter, ParameterConfigurationContext context) {
      // Each Configure call assigns the value again, replacing whatever value the parameter held
      // before.
      parameter.Value = context.DataContext.ToEstimatorContext().GetProposalId();
      return Task.CompletedTask;
    }

  }

}
