/*
 * Wraps an injected workflow step override repository and exposes the same repository interface.
 * Single create, update and delete calls first ask the base class's CanEditAsync for the matching
 * EditAction and write only when it returns true. Lookups pass straight through to the wrapped
 * repository.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    /// <summary>
    /// Implementing IWorkflowStepOverrideRepository lets this class be handed to callers in place
    /// of the plain repository.
    /// </summary>
    public sealed class WorkflowStepOverrideAssociatedUserEditManager : WorkflowAssociatedUserEditManager<WorkflowStepOverride>, IWorkflowStepOverrideRepository
    {
        private IWorkflowStepOverrideRepository repository;

        public WorkflowStepOverrideAssociatedUserEditManager(IServiceProvider provider, IWorkflowStepOverrideRepository repository) : base(provider)
        {
            // A null repository fails here at construction, so later calls never meet a missing
            // repository.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(WorkflowStepOverride stepOverride)
        {
            // When CanEditAsync returns false, the method completes without writing and without
            // signalling the refusal to the caller.
            if (await CanEditAsync(EditAction.Create, stepOverride))
                await repository.CreateAsync(stepOverride);
        }

        public async Task UpdateAsync(WorkflowStepOverride stepOverride)
        {
            if (await CanEditAsync(EditAction.Update, stepOverride))
                await repository.UpdateAsync(stepOverride);
        }

        public async Task DeleteAsync(WorkflowStepOverride stepOverride)
        {
            if (await CanEditAsync(EditAction.Delete, stepOverride))
                await repository.DeleteAsync(stepOverride);
        }

        public async Task DeleteAsync(IEnumerable<WorkflowStepOverride> stepOverrides)
        {
            await repository.DeleteAsync(stepOverrides);
        }

        /// <summary>
        /// Each find method awaits and returns the repository's result unchanged.
        /// </summary>
        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByProposalAsync(EntityId proposal, WorkflowLinkType type) => await repository.FindAllByProposalAsync(proposal, type);

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByStepAsync(EntityId step, WorkflowLinkType type) => await repository.FindAllByStepAsync(step, type);

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllBySourceAsync(EntityId source, WorkflowLinkType type) => await repository.FindAllBySourceAsync(source, type);

        public async Task<WorkflowStepOverride> FindBySourceAsync(EntityId step, EntityId source, WorkflowLinkType type) => await repository.FindBySourceAsync(step, source, type);
    }
}
