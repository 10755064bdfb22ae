/*
 * Declares one async factory yielding a WorkflowStepOverride for a step and a PBS EntityId;
 * associatedUsers and dueDate both default to null, so callers may pass neither.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface ICreatePBSWorkflowStepOverrideService
    {
        Task<WorkflowStepOverride> CreateAsync(EntityId step, EntityId pbs,
            IEnumerable<EntityId> associatedUsers = null, DateTime? dueDate = null);
    }
}
