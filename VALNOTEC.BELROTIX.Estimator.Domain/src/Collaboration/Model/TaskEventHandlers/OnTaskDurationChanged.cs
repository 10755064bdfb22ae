using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    using DomainEvents = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;

    /// <summary>
    /// Records a TaskActivityDurationChanged collaboration event when a task's duration changes.
    /// This happens only for proposals that have no period, because Skip rejects the rest. The task
    /// comes straight from the event. The recorded data keeps both the new and the previous
    /// duration, each with its offset, next to the task name. The event's Adjustment is passed on
    /// to the collaboration event.
    /// </summary>
    public sealed class OnTaskDurationChanged :
        TaskDomainEventHandlerBase<DomainEvents.TaskDurationChanged, TaskDurationChangedData>,
        IDomainEventHandler<DomainEvents.TaskDurationChanged>
    {
        public OnTaskDurationChanged(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// Returns true whenever the proposal has a period, so duration changes in those proposals
        /// are skipped.
        /// </summary>
        protected override bool Skip(DomainEvents.TaskDurationChanged @event, Proposal proposal)
        {
            return proposal.HasPeriod;
        }

        /// <summary>
        /// The event already carries the task, so nothing is looked up.
        /// </summary>
        protected override Task<Task> GetSourceAsync(DomainEvents.TaskDurationChanged @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        protected override Task<TaskDurationChangedData> GetData(Task source, ProposalBreakdownStructure container, DomainEvents.TaskDurationChanged @event)
        {
            // Each duration is split into Value and Offset. For example, a change from value 3
            // offset 0 to value 5 offset 2 stores Duration 5, Offset 2, Previous 3, PreviousOffset
            // 0.
            return global::System.Threading.Tasks.Task.FromResult(new TaskDurationChangedData
            {
                Task = @event.Task.Name,
                Duration = @event.Task.Duration.Value,
                Offset = @event.Task.Duration.Offset,
                Previous = @event.Previous.Value,
                PreviousOffset = @event.Previous.Offset
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Adjustment is taken from the domain event, not from the data built above.
            return new TaskActivityDurationChanged(args.Source, args.Event.Adjustment, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
