/*
 * Imports one TaskInfo into a Proposal, given the TaskCustomFieldDefinition set the task's custom
 * fields are checked or mapped against.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalTaskService
    {
        ImportTaskResult Import(TaskInfo task, Proposal proposal, IEnumerable<TaskCustomFieldDefinition> definitions);
    }
}
