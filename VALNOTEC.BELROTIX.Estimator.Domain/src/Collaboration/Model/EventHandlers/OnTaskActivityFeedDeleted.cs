/*
 * Handles a batch event, MultipleTaskActivityFeedDeleted, which is the only type this class
 * registers as an IDomainEventHandler. The overridden hooks take a single TaskActivityFeedDeleted,
 * so each hook works per inner deletion. Each deletion is mapped to its structure, to
 * TaskDeletedData holding names, and to a ProposalBreakdownStructureActivityTaskDeleted feed
 * event.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public class OnTaskActivityFeedDeleted : ProposalBreakdownStructureBatchDomainEventHandlerBase<
        MultipleTaskActivityFeedDeleted,
        TaskActivityFeedDeleted,
        TaskDeletedData>, IDomainEventHandler<MultipleTaskActivityFeedDeleted>
    {
        public OnTaskActivityFeedDeleted(IServiceProvider provider)
            : base(provider)
        {
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedDeleted @event)
        {
            // The deleted task still carries its structure reference, and that reference is how
            // the source structure is found.
            return await GetProposalBreakdownStructureAsync(@event.Task.ProposalBreakdownStructure);
        }

        protected override async Task<TaskDeletedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedDeleted @event)
        {
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            // Task takes the Name object itself, while PBS and PBSName take .Value.
            return new TaskDeletedData
            {
                Task = @event.Task.Name,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new ProposalBreakdownStructureActivityTaskDeleted(args.Source, args.User.Name, args.EventInfo, args.Event.Task, args.Proposal);
        }
    }
}
