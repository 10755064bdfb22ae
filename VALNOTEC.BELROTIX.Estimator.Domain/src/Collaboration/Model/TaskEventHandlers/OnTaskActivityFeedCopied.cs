/*
 * Handles a single TaskActivityFeedCopied event by filling in the hooks of its task handler base:
 * the copied task as source, the event's feed as activity, display data, and the collaboration
 * event to emit. Source and feed come straight from the event, wrapped in completed tasks, with no
 * lookup.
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
    public class OnTaskActivityFeedCopied : TaskDomainEventHandlerBase<Collaboration.Model.DomainEvents.TaskActivityFeedCopied, TaskCopiedData>,
                                          IDomainEventHandler<Collaboration.Model.DomainEvents.TaskActivityFeedCopied>
    {
        public OnTaskActivityFeedCopied(IServiceProvider provider) : base(provider) { }

        protected override Task<Task> GetSourceAsync(Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.Task);

        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);

        /// <summary>
        /// This is the only awaited step, and it loads the proposal's general info just to get its
        /// PBSName. The task names come from the event's tasks rather than from source, and PBS
        /// comes from the container.
        /// </summary>
        protected override async Task<TaskCopiedData> GetData(Task source, ProposalBreakdownStructure container, Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event)
        {
            var info = await GetProposalGeneralInfoAsync(container.Proposal);

            return new TaskCopiedData
                {
                    FromTask = @event.FromTask.Name.Value,
                    Task = @event.Task.Name.Value,

                    PBS = container.Name.Value,
                    PBSName = info.PBSName.Value
                };
        }

        /// <summary>
        /// Builds TaskActivityCopied from the event's original and new tasks, the acting user's
        /// name, and the event info and proposal carried in args.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new TaskActivityCopied(args.Event.FromTask, args.Event.Task,
                args.User.Name, args.EventInfo, args.Proposal);
    }
}
