/*
 * Loads the list of all proposals; with no parameter or request overridden, the GET goes to the
 * bare path.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ProposalList")]
    public class ProposalListDataLoader : WebApiDataLoader<IEnumerable<ProposalInfo>>
    {
        protected override string Path => "/api/Report/getAllProposals";
    }
}
