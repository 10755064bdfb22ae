/*
 * Loads the summary texts of the selected proposal with a GET to the fixed path, the
 * ProposalSelection id appended, and no query.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("SummaryText")]
    public class SummaryTextDataLoader : WebApiDataLoader<IEnumerable<SummaryText>>
    {
        protected override string Path => "/api/Report/getProposalSummaryText/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
