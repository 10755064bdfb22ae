/*
 * Loads the resources of the selected proposal by appending its id from the ProposalSelection
 * setting to the path, without a query string.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("Resource")]
    public class ProposalResourceDataLoader : WebApiDataLoader<IEnumerable<Resource>>
    {
        protected override string Path => "/api/Report/getAllProposalResources/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
