using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The one task custom field of the sample proposal (BIDDER).
    /// </summary>
    [DataLoaderName("TaskCustomFieldDefinition")]
    public class TaskCustomFieldDefinitionInMemoryDataLoader : EstimatorDataLoader<IEnumerable<TaskCustomField>>
    {
        protected override Task<IEnumerable<TaskCustomField>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var bidder = new TaskCustomField
            {
                Id = Data.TCFBidderId,
                ProposalId = Data.ProposalId,
                Name = Data.TCFBidderName,
                Position = Data.TCFBidderPosition
            };

            return System.Threading.Tasks.Task.FromResult(new List<TaskCustomField> { bidder }.AsEnumerable());
        }
    }
}
