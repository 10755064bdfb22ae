/*
 * Loads all breakdown structure entries of the selected proposal. The GET path is the fixed
 * prefix, ending in a slash, with the proposal id appended, and no query is added.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ProposalBreakdownStructure")]
    public class ProposalBreakdownStructureDataLoader : WebApiDataLoader<IEnumerable<ProposalBreakdownStructure>>
    {
        protected override string Path => "/api/Report/getAllProposalPBS/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
