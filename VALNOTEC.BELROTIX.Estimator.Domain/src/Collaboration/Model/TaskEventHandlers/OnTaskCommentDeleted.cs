/*
 * Records a TaskActivityCommentDeleted collaboration event when a comment is removed from a task's
 * activity feed. The event carries only the comment, so the owning task is resolved from the
 * comment's activity feed. The recorded data holds the task name and the raw id of the deleted
 * comment.
 */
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
    public sealed class OnTaskCommentDeleted :
        TaskDomainEventHandlerBase<TaskCommentDeleted, TaskCommentDeletedData>,
        IDomainEventHandler<TaskCommentDeleted>
    {
        public OnTaskCommentDeleted(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// The deleted comment still exposes its ActivityFeed, and GetTaskFromActivityAsync
        /// resolves the task from that feed.
        /// </summary>
        protected override async Task<Task> GetSourceAsync(TaskCommentDeleted @event)
        {
            return await GetTaskFromActivityAsync(@event.Comment.ActivityFeed);
        }

        protected override Task<TaskCommentDeletedData> GetData(Task source, ProposalBreakdownStructure container, TaskCommentDeleted @event)
        {
            // The task name comes from the resolved source task, and Id.Value stores the comment
            // id as its raw value.
            return global::System.Threading.Tasks.Task.FromResult(new TaskCommentDeletedData
            {
                Task = source.Name,
                Comment = @event.Comment.Id.Value,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The deleted comment is passed along with the task, user name, event info and
            // proposal.
            return new TaskActivityCommentDeleted(args.Event.Comment, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
