/*
 * Records a TaskActivityCommentCreated collaboration event when a comment is added to a task's
 * activity feed. The event carries only the comment, so the task is resolved from the comment's
 * activity feed. The data stored for the event holds the task name and the raw comment id.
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
    public sealed class OnTaskCommentCreated :
        TaskDomainEventHandlerBase<TaskCommentCreated, TaskCommentCreatedData>,
        IDomainEventHandler<TaskCommentCreated>
    {
        public OnTaskCommentCreated(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// GetTaskFromActivityAsync, inherited from the base, finds the task that owns the
        /// comment's feed. No GetActivityAsync override appears here.
        /// </summary>
        protected override async Task<Task> GetSourceAsync(TaskCommentCreated @event)
        {
            return await GetTaskFromActivityAsync(@event.Comment.ActivityFeed);
        }

        protected override Task<TaskCommentCreatedData> GetData(Task source, ProposalBreakdownStructure container, TaskCommentCreated @event)
        {
            // The name comes from the resolved source task, because this event carries no task.
            // Id.Value stores the comment id as its raw value.
            return global::System.Threading.Tasks.Task.FromResult(new TaskCommentCreatedData
            {
                Task = source.Name,
                Comment = @event.Comment.Id.Value,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Unlike the import handlers, the comment itself is passed in as well as the task.
            return new TaskActivityCommentCreated(args.Event.Comment, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
