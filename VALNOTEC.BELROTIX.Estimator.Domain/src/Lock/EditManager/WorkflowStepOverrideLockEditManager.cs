/*
 * Wraps an IWorkflowStepOverrideRepository so that creating, updating or deleting a single step
 * override first has to pass the lock check inherited from LockEditManager. Bulk delete and all
 * finds go straight to the wrapped repository. The lock strategy for the check is chosen from the
 * link type of the overrides being edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    public sealed class WorkflowStepOverrideLockEditManager
        : LockEditManager<WorkflowStepOverride>, IWorkflowStepOverrideRepository
    {
        /// <summary>
        /// This is the wrapped repository that performs every actual read and write.
        /// </summary>
        private IWorkflowStepOverrideRepository repository;

        public WorkflowStepOverrideLockEditManager(IServiceProvider provider, IWorkflowStepOverrideRepository repository)
            : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException("repository");
        }

        /// <summary>
        /// Only the first aggregate's Type is checked: PBS selects the PBS strategy and any other
        /// type selects the task strategy; First throws InvalidOperationException on an empty
        /// array.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(WorkflowStepOverride[] aggregates, EditAction action)
        {
            if(aggregates.First().Type == WorkflowLinkType.PBS)
            {
                return new WorkflowStepPBSOverrideLockEditStrategy(provider);
            }
            return new WorkflowStepTaskOverrideLockEditStrategy(provider);
        }

        /// <summary>
        /// These are explicit interface implementations, reached only through an
        /// IWorkflowStepOverrideRepository reference; when CanEditAsync returns false, the create
        /// is skipped and the method completes without an error.
        /// </summary>
        async Task IWorkflowStepOverrideRepository.CreateAsync(WorkflowStepOverride stepOverride)
        {
            if (await CanEditAsync(EditAction.Create, stepOverride))
            {
                await this.repository.CreateAsync(stepOverride);
            }
        }

        /// <summary>
        /// As with create, a failed lock check skips the update without raising an error.
        /// </summary>
        async Task IWorkflowStepOverrideRepository.UpdateAsync(WorkflowStepOverride stepOverride)
        {
            if (await CanEditAsync(EditAction.Update, stepOverride))
            {
                await this.repository.UpdateAsync(stepOverride);
            }
        }

        async Task IWorkflowStepOverrideRepository.DeleteAsync(WorkflowStepOverride stepOverride)
        {
            if (await CanEditAsync(EditAction.Delete, stepOverride))
            {
                await this.repository.DeleteAsync(stepOverride);
            }
        }

        /// <summary>
        /// The bulk delete makes no lock check and forwards the whole collection.
        /// </summary>
        async Task IWorkflowStepOverrideRepository.DeleteAsync(IEnumerable<WorkflowStepOverride> stepOverrides)
        {
            await this.repository.DeleteAsync(stepOverrides);
        }

        /// <summary>
        /// Reads are forwarded unchanged, with no lock check.
        /// </summary>
        async Task<IEnumerable<WorkflowStepOverride>> IWorkflowStepOverrideRepository.FindAllByProposalAsync(EntityId proposal, WorkflowLinkType type)
        {
            return await this.repository.FindAllByProposalAsync(proposal, type);
        }

        async Task<IEnumerable<WorkflowStepOverride>> IWorkflowStepOverrideRepository.FindAllByStepAsync(EntityId step, WorkflowLinkType type)
        {
            return await this.repository.FindAllByStepAsync(step, type);
        }

        async Task<IEnumerable<WorkflowStepOverride>> IWorkflowStepOverrideRepository.FindAllBySourceAsync(EntityId source, WorkflowLinkType type)
        {
            return await this.repository.FindAllBySourceAsync(source, type);
        }

        async Task<WorkflowStepOverride> IWorkflowStepOverrideRepository.FindBySourceAsync(EntityId step, EntityId source, WorkflowLinkType type)
        {
            return await this.repository.FindBySourceAsync(step, source, type);
        }
    }
}
