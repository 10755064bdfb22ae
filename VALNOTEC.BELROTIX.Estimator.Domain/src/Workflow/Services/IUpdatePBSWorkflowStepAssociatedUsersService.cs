/*
 * Declares one async call taking a WorkflowStepOverride and a sequence of user EntityId values,
 * returning a plain Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdatePBSWorkflowStepAssociatedUsersService
    {
        Task UpdateAsync(WorkflowStepOverride stepOverride, IEnumerable<EntityId> associatedUsers);
    }
}
