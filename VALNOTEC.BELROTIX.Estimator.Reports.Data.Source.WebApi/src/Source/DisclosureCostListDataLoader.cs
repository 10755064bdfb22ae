/*
 * Loads a proposal's disclosure cost items with a GET to a fixed path followed by the proposal id
 * from the ProposalSelection setting. No query string is added.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("DisclosureCostList")]
    public class DisclosureCostListDataLoader : WebApiDataLoader<IEnumerable<ProposalDisclosureCostItem>>
    {
        protected override string Path => "/api/Report/getDisclosureCostItems/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
