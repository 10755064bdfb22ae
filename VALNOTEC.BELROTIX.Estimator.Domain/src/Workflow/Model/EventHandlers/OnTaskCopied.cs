/*
 * When a task is copied into a proposal whose workflow is task-linked, the copy gets a new Task
 * step assignment on the same current step as the source task. Each of the source task's step
 * overrides is then cloned onto the target with a fresh id, keeping its step, associated users and
 * due date. No events are recorded, so the response is always empty, and all effects go through
 * repository calls.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnTaskCopied : IDomainEventHandler<TaskCopied>
    {
        private readonly IServiceProvider provider;

        public OnTaskCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TaskCopied @event, IDomainContext context)
        {
            var workflowRepository = provider.GetService<IWorkflowRepository>();
            // The workflow is found through the target's proposal, so the target's link type
            // decides whether anything is copied.
            var workflow = await workflowRepository.FindByProposalAsync(@event.Target.Proposal);

            if (workflow.LinkType == WorkflowLinkType.Task)
            {
                var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
                var sourceAssignment = await assignmentRepository.FindBySourceIdAsync(@event.Source.Id, WorkflowLinkType.Task);

                var stepRepository = provider.GetService<IWorkflowStepRepository>();
                // Resolving the step confirms it still exists, and a missing step aborts the copy
                // with an exception that carries the step id.
                var currentStep = await stepRepository.FindByAsync(sourceAssignment.CurrentStep);

                if (currentStep == null)
                {
                    throw new WorkflowNotFoundException(sourceAssignment.CurrentStep);
                }

                // The new assignment uses the target task's id as its source and the resolved
                // step's id, so both tasks sit on the same workflow step.
                var assignment = WorkflowStepAssignment.Factory.CreateTask(EntityId.NextId(), @event.Target.Id, currentStep.Id);

                assignmentRepository.Create(assignment);

                var overridesRepo = provider.GetService<IWorkflowStepOverrideRepository>();
                var sourceOverrides = await overridesRepo.FindAllBySourceAsync(@event.Source.Id, WorkflowLinkType.Task);

                // If the source has no overrides, only the assignment is created.
                foreach (var sourceOverride in sourceOverrides)
                {
                    var stepOverride = WorkflowStepOverride.Factory.CreateTask(
                        EntityId.NextId(), 
                        @event.Target.Id, 
                        sourceOverride.Step, 
                        sourceOverride.AssociatedUsers, 
                        sourceOverride.DueDate);

                    await overridesRepo.CreateAsync(stepOverride);
                }
            }

            return DomainEventResponse.Empty;
        }
    }
}
