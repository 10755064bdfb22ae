using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    /// <summary>
    /// An event handler for the TaskActivityFeedCreated event.
    /// </summary>
    public sealed class OnTaskActivityFeedCreated : IDomainEventHandler<TaskActivityFeedCreated>
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTaskActivityFeedCreated"/> type.
        /// </summary>
        /// <param name="provider">The application service provider</param>
        public OnTaskActivityFeedCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Executes the actions related to the TaskActivityFeedCreated event.
        /// </summary>
        /// <param name="event">The event received as true notification</param>
        /// <param name="context">The context on which the event was performed</param>
        public async Task<DomainEventResponse> HandleAsync(TaskActivityFeedCreated @event, IDomainContext context)
        {
            // The lock is reported first, so a feed consumer sees a TaskLocked event before the
            // step assignment event for the same task.
            var lockRepository = provider.GetService<ILockRepository>();
            var entityLock = await lockRepository.FindByRootAsync(@event.Task.Id, LockAggregateType.Task);
            var recorder = new EventRecorder();

            // No lock on the task means no TaskLocked event; the assignment lookup below runs
            // either way.
            if (entityLock != null)
            {
                recorder.Record(new TaskLocked(entityLock.Root.Source, entityLock));
            }

            var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
            var assignment = await assignmentRepository.FindBySourceIdAsync(@event.Task.Id, WorkflowLinkType.Task);

            // A task outside a task-linked workflow has no assignment, so only the lock event, if
            // any, is reported.
            if (assignment != null)
            {
                recorder.Record(new WorkflowTaskStepAssignmentCreated(assignment));
            }
         
            return new DomainEventResponse(recorder);
        }
    }
}
