/*
 * Declares one async check of a TaskCustomFieldName within a proposal EntityId; with a plain Task
 * result, a failure can only surface through the Task itself.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IValidateCustomTaskFieldNameService
    {
        Task ValidateAsync(EntityId proposal, TaskCustomFieldName name);
    }
}
