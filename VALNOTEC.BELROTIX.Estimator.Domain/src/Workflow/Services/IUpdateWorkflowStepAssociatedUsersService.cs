/*
 * Declares an asynchronous contract for updating the users associated with a workflow step.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateWorkflowStepAssociatedUsersService
    {
        /// <summary>
        /// Users arrive as an array of entity ids, unlike the override variant, which takes any
        /// sequence.
        /// </summary>
        Task UpdateAsync(WorkflowStep step, EntityId[] associatedUsers);
    }
}
