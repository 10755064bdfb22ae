using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The WorkflowStepOverride store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class WorkflowStepOverrideRootEditManager : RootEditManager<IWorkflowStepOverrideRepository>, IWorkflowStepOverrideRepository
    {
        public WorkflowStepOverrideRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(WorkflowStepOverride stepOverride)
        {
            await repository.CreateAsync(stepOverride);
            ThrowIfAny();
        }

        public async Task UpdateAsync(WorkflowStepOverride stepOverride)
        {
            await repository.UpdateAsync(stepOverride);
            ThrowIfAny();
        }

        public async Task DeleteAsync(WorkflowStepOverride stepOverride)
        {
            await repository.DeleteAsync(stepOverride);
            ThrowIfAny();
        }

        public async Task DeleteAsync(IEnumerable<WorkflowStepOverride> stepOverrides)
        {
            await repository.DeleteAsync(stepOverrides);
            ThrowIfAny();
        }

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByProposalAsync(EntityId proposal, WorkflowLinkType type)
            => await repository.FindAllByProposalAsync(proposal, type);

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByStepAsync(EntityId step, WorkflowLinkType type)
            => await repository.FindAllByStepAsync(step, type);

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllBySourceAsync(EntityId source, WorkflowLinkType type)
            => await repository.FindAllBySourceAsync(source, type);

        public async Task<WorkflowStepOverride> FindBySourceAsync(EntityId step, EntityId source, WorkflowLinkType type)
            => await repository.FindBySourceAsync(step, source, type);
    }
}
