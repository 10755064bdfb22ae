/*
 * Mirrors the PBS batch contract for tasks: one overload takes a task EntityId, the other a
 * proposal and a StandardName-to-EntityId map of created tasks.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface ICreateBatchTaskWorkflowStepOverrideService
    {
        Task CreateBatchAsync(EntityId task, CreateTaskWorkflowOverride[] overrides);

        Task CreateBatchAsync(EntityId proposal, System.Collections.Generic.IDictionary<StandardName, EntityId> tasksCreated,
            CreateMultipleTaskWorkflowOverride[] overrides);
    }
}
