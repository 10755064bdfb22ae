/*
 * Declares an asynchronous contract for updating the users associated with a workflow step
 * override, with the users identified by entity ids.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateTaskWorkflowStepAssociatedUsersService
    {
        /// <summary>
        /// Accepts the users as any sequence of ids, whereas the plain step variant requires an
        /// array.
        /// </summary>
        Task UpdateAsync(WorkflowStepOverride stepOverride, IEnumerable<EntityId> associatedUsers);
    }
}
