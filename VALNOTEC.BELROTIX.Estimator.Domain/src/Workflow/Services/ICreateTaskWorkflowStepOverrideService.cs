/*
 * Task counterpart of the PBS override factory: takes step and task EntityId values, with
 * associatedUsers and dueDate both defaulting to null, and yields a WorkflowStepOverride.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface ICreateTaskWorkflowStepOverrideService
    {
        Task<WorkflowStepOverride> CreateAsync(EntityId step, EntityId task,
            IEnumerable<EntityId> associatedUsers = null, DateTime? dueDate = null);
    }
}
