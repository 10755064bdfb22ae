/*
 * When a task activity feed is copied, the handler looks up the step assignment whose source is
 * the feed's task, searching with the Task link type. If one exists, it records a
 * task-step-assignment-created event for it. The response always wraps the recorder, so a task
 * without an assignment yields a response with no recorded events.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnTaskActivityFeedCopied : IDomainEventHandler<TaskActivityFeedCopied>
    {
        private readonly IServiceProvider provider;

        public OnTaskActivityFeedCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityFeedCopied @event, IDomainContext context)
        {
            var recorder = new EventRecorder();
            var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
            // Only assignments of the Task link type are searched.
            var assignment = await assignmentRepository.FindBySourceIdAsync(@event.Task.Id, WorkflowLinkType.Task);

            if (assignment != null)
            {
                recorder.Record(new WorkflowTaskStepAssignmentCreated(assignment));
            }

            return new DomainEventResponse(recorder);
        }
    }
}
