/*
 * Returns a one-element proposal list built from the shared sample id, name and version, as an
 * already completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ProposalList")]
    public class ProposalListInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ProposalInfo>>
    {
        protected override Task<IEnumerable<ProposalInfo>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            // The id is Data.ProposalId, the same id the breakdown-structure loader stamps on its
            // nodes, so the listed proposal matches them within a run.
            var proposalInfo = new ProposalInfo
                                   {
                                       Id = Data.ProposalId,
                                       Name = Data.ProposalName,
                                       Version = Data.ProposalVersion
                                   };
            return System.Threading.Tasks.Task.FromResult(new List<ProposalInfo>{proposalInfo}.AsEnumerable());
        }
    }
}
