/*
 * Turns a single task-copied event into an activity-feed entry on the proposal breakdown structure
 * that holds the copied task. The handler fills three hooks of its base class. GetSourceAsync
 * resolves the structure from the event's task. GetData packs display names into TaskCopiedData.
 * GetCollaborationEvent builds the feed event from the arguments it is handed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public class OnTaskActivityFeedCopied : ProposalBreakdownStructureDomainEventHandlerBase<TaskActivityFeedCopied, TaskCopiedData>, IDomainEventHandler<TaskActivityFeedCopied>
    {
        public OnTaskActivityFeedCopied(IServiceProvider provider)
            : base(provider)
        {
        }


        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedCopied @event)
        {
            // The structure is looked up through the copy target, Task, not through FromTask, so
            // the source is the structure the copy landed in.
            return await GetProposalBreakdownStructureAsync(@event.Task.ProposalBreakdownStructure);
        }


        protected override async Task<TaskCopiedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedCopied @event)
        {
            // PBSName comes from the proposal's general info, keyed by container.Id, while PBS is
            // the structure's own name.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            return new TaskCopiedData
            {
                FromTask = @event.FromTask.Name.Value,
                Task = @event.Task.Name.Value,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }


        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The event carries both tasks, FromTask before Task, which matches the order of the
            // FromTask and Task fields in GetData.
            return new ProposalBreakdownStructureActivityTaskCopied(args.Source, args.User.Name, args.EventInfo, args.Event.FromTask, args.Event.Task, args.Proposal);
        }
    }
}
