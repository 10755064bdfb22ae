/*
 * For a batch import of task activity feeds, the handler collects the task id from every inner
 * event. It then fetches the locks on those tasks and their Task-linked step assignments, with one
 * batched repository call each. A lock event is recorded per lock, followed by an assignment event
 * per assignment, the same order the single-feed created handler uses. An empty batch returns the
 * empty response without resolving any repository.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    /// <summary>
    /// An event handler for the TaskActivityFeedsImported event.
    /// </summary>
    public sealed class OnTaskActivityFeedsImported : IDomainEventHandler<TaskActivityFeedsImported>
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTaskActivityFeedsImported"/> type.
        /// </summary>
        /// <param name="provider">The application service provider</param>
        public OnTaskActivityFeedsImported(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Executes the actions related to the TaskActivityFeedsImported event.
        /// </summary>
        /// <param name="event">The event received as true notification</param>
        /// <param name="context">The context on which the event was performed</param>
        public async Task<DomainEventResponse> HandleAsync(TaskActivityFeedsImported @event, IDomainContext context)
        {
            if (@event.InnerEvents.Any())
            {
                // The ids are materialized into an array once, so both batched queries receive the
                // same set; three imported feeds give three ids.
                var sources = @event.InnerEvents
                    .Select(t => (t as TaskActivityFeedImported).Task.Id)
                    .ToArray();

                var lockRepository = provider.GetService<ILockRepository>();
                // One call covers every task in the batch, instead of a lookup per task as in the
                // single-feed handler.
                var locks = await lockRepository.FindByRootAsync(LockAggregateType.Task, sources);
                var recorder = new EventRecorder();

                // Each lock is reported under the source of its root, the same value the
                // single-feed handler passes to TaskLocked.
                foreach (var entityLock in locks)
                {
                    recorder.Record(new TaskLocked(entityLock.Root.Source, entityLock));
                }

                var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
                var assignments = await assignmentRepository.FindBySourcesAsync(sources, WorkflowLinkType.Task);

                foreach (var assignment in assignments)
                {
                    recorder.Record(new WorkflowTaskStepAssignmentCreated(assignment));
                }

                // A non-empty batch always returns the wrapped recorder, even when no locks or
                // assignments matched.
                return new DomainEventResponse(recorder);
            }

            return DomainEventResponse.Empty;
        }
    }
}
