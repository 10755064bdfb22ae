/*
 * Turns a TaskLocked event from the lock module into task activity for collaboration. The handler
 * loads the locked task from the event's task reference and stores the task's name as the data
 * payload. It then builds a TaskActivityLocked from the shared event arguments.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskLocked : TaskDomainEventHandlerBase<TaskLocked, TaskLockedData>, IDomainEventHandler<TaskLocked>
    {
        public OnTaskLocked(IServiceProvider provider) : base(provider) { }

        /// <summary>
        /// The event carries only a reference to the task, so the inherited GetTaskAsync helper
        /// loads the task entity before anything else can use it.
        /// </summary>
        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskLocked @event)
        {
            return await GetTaskAsync(@event.Task);
        }

        protected override Task<TaskLockedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskLocked @event)
        {
            // No work here is asynchronous, so the payload is wrapped in an already-completed task
            // to fit the async signature.
            return global::System.Threading.Tasks.Task.FromResult(new TaskLockedData
            {
                Task = source.Name
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityLocked(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
