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
    /// Records a TaskActivityFollowerAdded collaboration event when a user starts following a
    /// task's activity feed. The event carries the feed, so the task is loaded from the feed's
    /// Source, and the feed itself is returned unchanged. The recorded data holds the task name,
    /// the follower's user id value and the follower's name. The follower object is also passed to
    /// the collaboration event.
    /// </summary>
    public sealed class OnTaskFollowerAdded :
        TaskDomainEventHandlerBase<TaskFollowerAdded, TaskFollowerAddedData>,
        IDomainEventHandler<TaskFollowerAdded>
    {
        public OnTaskFollowerAdded(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// GetTaskAsync, inherited from the base, loads the task that the feed's Source refers to.
        /// </summary>
        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskFollowerAdded @event)
        {
            return await GetTaskAsync(@event.ActivityFeed.Source);
        }

        /// <summary>
        /// Returns the feed carried by the event instead of finding it from the task.
        /// </summary>
        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, TaskFollowerAdded @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);
        }

        protected override Task<TaskFollowerAddedData> GetData(Task source, ProposalBreakdownStructure container, TaskFollowerAdded @event)
        {
            // Follower stores the follower's user id and Name stores the follower's display name,
            // both as raw values.
            return global::System.Threading.Tasks.Task.FromResult(new TaskFollowerAddedData
                {
                    Task = source.Name,
                    Follower = @event.Follower.User.Value,
                    Name = @event.Follower.Name.Value
                });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The follower is passed on together with the task, user name, event info and
            // proposal.
            return new TaskActivityFollowerAdded(args.Event.Follower, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
