/*
 * Loads the tasks of the selected proposal, with the id from the ProposalSelection setting
 * appended to the path and no query.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("Task")]
    public class ProposalTaskDataLoader : WebApiDataLoader<IEnumerable<Task>>
    {
        protected override string Path => "/api/Report/getAllProposalTasks/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
