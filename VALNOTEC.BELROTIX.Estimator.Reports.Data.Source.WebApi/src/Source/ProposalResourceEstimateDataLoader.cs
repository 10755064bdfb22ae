/*
 * Loads resource estimates for a proposal whose id comes from the ProposalSelectionParameter
 * report parameter, not from the ProposalSelection guid setting the other loaders use.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ResourceEstimate")]
    public class ProposalResourceEstimateDataLoader : WebApiDataLoader<IEnumerable<ResourceEstimate>>
    {
        protected override string Path => "/api/Report/getAllProposalResourcesEstimates";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            // The ?. makes a missing parameter yield null before ToString is applied.
            return (context.GetParameter<ProposalSelectionParameter>()?.PropoalId).ToString();
        }
    }
}
