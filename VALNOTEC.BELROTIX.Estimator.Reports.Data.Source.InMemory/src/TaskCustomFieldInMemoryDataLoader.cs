/*
 * Returns three fixed custom-field entries for the proposal on Data, under the loader name
 * "TaskCustomFieldList". The entries are a PBS label, a task label and a bidder field, wrapped in
 * an already-completed task.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("TaskCustomFieldList")]
    public class TaskCustomFieldInMemoryDataLoader : EstimatorDataLoader<IEnumerable<TaskCustomField>>
    {
        protected override Task<IEnumerable<TaskCustomField>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var list = new List<TaskCustomField>();

            // The two label rows pass no id and take the negative positions -2 and -1.
            Add(list, Data.ProposalId, Data.ProposalName, Data.ProposalVersion, null, Data.ProposalPBSLabel, -2, Data.ProposalPBSSortOrder);
            Add(list, Data.ProposalId, Data.ProposalName, Data.ProposalVersion, null, Data.ProposalTaskLabel, -1, Data.ProposalTaskSortOrder);
            Add(list, Data.ProposalId, Data.ProposalName, Data.ProposalVersion, Data.TCFBidderId, Data.TCFBidderName, Data.TCFBidderPosition, Data.TCFBidderSortOrder);

            return System.Threading.Tasks.Task.FromResult(list.AsEnumerable());
        }

        /// <summary>
        /// A null id is stored as Guid.Empty, so both label rows end up sharing that same id value.
        /// </summary>
        private void Add(List<TaskCustomField> list, Guid proposalId, string proposalName, string proposalVersion, Guid? id, string name, int position, int sortOrder)
        {
            var field = new TaskCustomField
            {
                ProposalId = proposalId,
                Id = id ?? Guid.Empty,
                Name = name,
                Position = position
            };

            list.Add(field);
        }
    }

}
