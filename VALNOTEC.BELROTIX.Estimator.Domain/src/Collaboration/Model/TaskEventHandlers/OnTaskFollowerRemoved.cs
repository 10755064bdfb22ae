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
    /// <summary>
    /// Records a TaskActivityFollowerRemoved collaboration event when a user stops following a
    /// task's activity feed. The task is loaded through the Source of the feed carried by the
    /// event, and that same feed is returned as the activity. The recorded data keeps the task
    /// name, the removed follower's user id and name. The follower object goes to the collaboration
    /// event as well.
    /// </summary>
    public sealed class OnTaskFollowerRemoved :
        TaskDomainEventHandlerBase<TaskFollowerRemoved, TaskFollowerRemovedData>,
        IDomainEventHandler<TaskFollowerRemoved>
    {
        public OnTaskFollowerRemoved(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// GetTaskAsync, inherited from the base, resolves the task that the feed's Source points
        /// to.
        /// </summary>
        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskFollowerRemoved @event)
        {
            return await GetTaskAsync(@event.ActivityFeed.Source);
        }

        /// <summary>
        /// Returns the event's feed as is; the task argument is not used.
        /// </summary>
        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, TaskFollowerRemoved @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);
        }

        protected override Task<TaskFollowerRemovedData> GetData(Task source, ProposalBreakdownStructure container, TaskFollowerRemoved @event)
        {
            // Follower holds the raw user id value and Name holds the follower's name value.
            return global::System.Threading.Tasks.Task.FromResult(new TaskFollowerRemovedData
                {
                    Task = source.Name,
                    Follower = @event.Follower.User.Value,
                    Name = @event.Follower.Name.Value
                });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The removed follower is passed on along with the task, user name, event info and
            // proposal.
            return new TaskActivityFollowerRemoved(args.Event.Follower, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
