/*
 * Records an update to a task's travel details as collaboration activity. The TaskTravelUpdated
 * event carries the task object, so the handler needs no repository. The payload keeps only the
 * task name. None of the travel values are copied into the data or into the
 * TaskActivityTravelUpdated event.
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
    public sealed class OnTaskTravelUpdated : TaskDomainEventHandlerBase<TaskTravelUpdated, TaskTravelUpdatedData>, IDomainEventHandler<TaskTravelUpdated>
    {
        public OnTaskTravelUpdated(IServiceProvider provider) : base(provider) { }

        protected override Task<ProposalManagement.Model.Task> GetSourceAsync(TaskTravelUpdated @event)
        {
            // The event's own task is returned as a completed task, with no lookup and no await.
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        protected override Task<TaskTravelUpdatedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskTravelUpdated @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(new TaskTravelUpdatedData
            {
                Task = @event.Task.Name
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityTravelUpdated(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
