/*
 * Records the removal of a reply from a task comment. As with added replies, the event does not
 * name the task, so the owning task is found through the activity feed of the parent comment. The
 * data keeps the task name with unwrapped comment and reply ids. TaskActivityReplyRemoved receives
 * the full comment and reply objects.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskReplyRemoved : TaskDomainEventHandlerBase<TaskReplyRemoved, TaskReplyRemovedData>, IDomainEventHandler<TaskReplyRemoved>
    {
        public OnTaskReplyRemoved(IServiceProvider provider) : base(provider) { }

        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskReplyRemoved @event)
        {
            // The path goes through the comment, not the removed reply, so the task is still found
            // through the comment's feed.
            return await GetTaskFromActivityAsync(@event.Comment.ActivityFeed);
        }

        protected override Task<TaskReplyRemovedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskReplyRemoved @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(new TaskReplyRemovedData
            {
                Task = source.Name,
                Comment = @event.Comment.Id.Value,
                Reply = @event.Reply.Id.Value
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The comment and reply are read from args.Event and placed before the shared
            // arguments that every task activity event takes.
            return new TaskActivityReplyRemoved(args.Event.Comment, args.Event.Reply, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
