/*
 * Turns a task period change event into an activity feed entry. The task comes straight from the
 * event with no lookup. The stored data copies the start and end dates of both the current and the
 * previous period, and the activity receives both period objects whole.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    /// <summary>
    /// Records a change of a task's start and end dates, keeping both the new and the previous
    /// period.
    /// </summary>
    public sealed class OnTaskPeriodChanged : TaskDomainEventHandlerBase<TaskPeriodChanged, TaskPeriodChangedData>, IDomainEventHandler<TaskPeriodChanged>
    {
        public OnTaskPeriodChanged(IServiceProvider provider) : base(provider) { }

        protected override Task<ProposalManagement.Model.Task> GetSourceAsync(TaskPeriodChanged @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        protected override Task<TaskPeriodChangedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskPeriodChanged @event)
        {
            // The name is read from @event.Task, which is the same object as source here.
            // PreviousDuration is computed from the old period only, so no duration of the current
            // period is stored.
            return global::System.Threading.Tasks.Task.FromResult(new TaskPeriodChangedData
            {
                Task = @event.Task.Name,
                Period = new PeriodData { Start = @event.Current.StartDate, End = @event.Current.EndDate },
                Previous = new PeriodData { Start = @event.Previous.StartDate, End = @event.Previous.EndDate },
                PreviousDuration = @event.Previous.GetDuration()
            });
        }

        /// <summary>
        /// The previous and current periods are passed to the activity alongside the task.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The period objects are passed through as they are, while the data record keeps only
            // their dates.
            return new TaskActivityPeriodChanged(args.Source, args.Event.Previous, args.Event.Current, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
