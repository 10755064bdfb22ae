/*
 * Handles a TaskActivityFeedCreated event by filling in the hooks of the task handler base: the
 * event's task as source, the event's feed as activity, TaskCreatedData for display, and a
 * TaskActivityCreated collaboration event. Source and feed are returned as already completed
 * tasks, so no lookup happens for them.
 */
using System;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskActivityFeedCreated : TaskDomainEventHandlerBase<Collaboration.Model.DomainEvents.TaskActivityFeedCreated, TaskCreatedData>,
                                                    IDomainEventHandler<Collaboration.Model.DomainEvents.TaskActivityFeedCreated>
    {
        public OnTaskActivityFeedCreated(IServiceProvider provider) : base(provider) { }

        protected override Task<Task> GetSourceAsync(Collaboration.Model.DomainEvents.TaskActivityFeedCreated @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.Task);

        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, Collaboration.Model.DomainEvents.TaskActivityFeedCreated @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);

        /// <summary>
        /// Awaits the general info of the container's proposal only to read PBSName, while the task
        /// name is assigned from the event itself.
        /// </summary>
        protected override async Task<TaskCreatedData> GetData(Task source, ProposalBreakdownStructure container, Collaboration.Model.DomainEvents.TaskActivityFeedCreated @event)
        {
            var info = await GetProposalGeneralInfoAsync(container.Proposal);

            return new TaskCreatedData
                {
                    Task = @event.Task.Name,

                    PBS = container.Name.Value,
                    PBSName = info.PBSName.Value
                };
        }

        /// <summary>
        /// Builds the event from args.Source rather than from the event's task, adding the user's
        /// name, the event info and the proposal from args.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new TaskActivityCreated(args.Source, args.User.Name, args.EventInfo, args.Proposal);
    }
}
