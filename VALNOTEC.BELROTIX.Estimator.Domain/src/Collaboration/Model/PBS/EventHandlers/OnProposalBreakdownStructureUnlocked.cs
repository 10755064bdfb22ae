/*
 * Handles the domain event raised when a PBS is unlocked and turns it into collaboration output
 * through the shared PBS handler base. The PBS is resolved directly from the event's PBS
 * reference. The payload combines the PBS name with the PBSName read from the containing
 * proposal's general info, which adds one more async lookup. The resulting activity carries no
 * fields beyond the common ones.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
    public class OnProposalBreakdownStructureUnlocked :
        ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureUnlocked, ProposalBreakdownStructureUnlockedData>, IDomainEventHandler<ProposalBreakdownStructureUnlocked>
    {
        public OnProposalBreakdownStructureUnlocked(IServiceProvider provider)
            : base(provider)
        {
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureUnlocked @event)
        {
            // Unlike the comment and reply handlers, the PBS is looked up from the event itself
            // rather than through an activity feed.
            return await this.GetProposalBreakdownStructureAsync(@event.PBS);
        }

        protected override async Task<ProposalBreakdownStructureUnlockedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureUnlocked @event)
        {
            // PBSName comes from the proposal's general info, fetched by the container's id, not
            // from the PBS object.
            var proposal = await this.GetProposalGeneralInfoAsync(container.Id);
                
            return new ProposalBreakdownStructureUnlockedData
            {
                PBS = source.Name.Value,
                PBSName = proposal.PBSName.Value
            };
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Only the common arguments are needed, because an unlock has no event-specific data
            // to show.
            return new ProposalBreakdownStructureActivityUnlocked(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
