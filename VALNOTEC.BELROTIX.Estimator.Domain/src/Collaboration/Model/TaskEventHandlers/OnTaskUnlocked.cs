/*
 * Turns a TaskUnlocked event from the lock module into task activity. The event carries only a
 * task reference, so the handler loads the task from ITaskRepository. The payload stores the
 * loaded task's name. It then builds a TaskActivityUnlocked from the shared arguments.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskUnlocked : TaskDomainEventHandlerBase<TaskUnlocked, TaskUnlockedData>, IDomainEventHandler<TaskUnlocked>
    {
        public OnTaskUnlocked(IServiceProvider provider) : base(provider) { }

        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskUnlocked @event)
        {
            // The repository is resolved from Provider on every call rather than held in a field.
            // FindByAsync then loads the task entity for the event's task reference.
            return await Provider.GetService<ITaskRepository>().FindByAsync(@event.Task);
        }

        protected override Task<TaskUnlockedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskUnlocked @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(new TaskUnlockedData
            {
                Task = source.Name
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityUnlocked(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
