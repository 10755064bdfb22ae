/*
 * Records a task rename as collaboration activity. TaskRenamed already holds the task object, so
 * the handler does no repository lookup. The payload keeps the new name and the previous one. The
 * previous value is also passed on to the TaskActivityRenamed event.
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
    public sealed class OnTaskRenamed : TaskDomainEventHandlerBase<TaskRenamed, TaskRenamedData>, IDomainEventHandler<TaskRenamed>
    {
        public OnTaskRenamed(IServiceProvider provider) : base(provider) { }

        protected override Task<ProposalManagement.Model.Task> GetSourceAsync(TaskRenamed @event)
        {
            // The task comes straight from the event and is returned as a completed task, so no
            // lookup or await is needed.
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        protected override Task<TaskRenamedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskRenamed @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(new TaskRenamedData
            {
                Task = @event.Task.Name,
                Previous = @event.Previous
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityRenamed(args.Source, args.Event.Previous, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
