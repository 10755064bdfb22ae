/*
 * Records a reply added under a comment on a task. The event names the comment and the reply but
 * not the task, so the handler finds the task through the comment's activity feed. The payload
 * stores the task name and the raw id values of the comment and the reply. The activity event gets
 * the comment and reply objects themselves.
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
    public sealed class OnTaskReplyAdded : TaskDomainEventHandlerBase<TaskReplyAdded, TaskReplyAddedData>, IDomainEventHandler<TaskReplyAdded>
    {
        public OnTaskReplyAdded(IServiceProvider provider) : base(provider) { }

        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskReplyAdded @event)
        {
            // The task is found from the activity feed the comment belongs to, because the event
            // has no direct task reference.
            return await GetTaskFromActivityAsync(@event.Comment.ActivityFeed);
        }

        protected override Task<TaskReplyAddedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskReplyAdded @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(new TaskReplyAddedData
            {
                Task = source.Name,
                Comment = @event.Comment.Id.Value,
                Reply = @event.Reply.Id.Value
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityReplyAdded(args.Event.Comment, args.Event.Reply, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
