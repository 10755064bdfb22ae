/*
 * Records a change in a proposal's status as a collaboration activity. The event carries general
 * information, made up of a proposal reference and the new status, plus the previous status. The
 * handler resolves the proposal from that reference and stores its name, its version and both
 * statuses in ProposalStatusChangedData. It then builds a ProposalActivityStatusChanged from the
 * general information, the proposal and the previous status.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalStatusChanged : ProposalDomainEventHandlerBase<ProposalStatusChanged, ProposalStatusChangedData>, IDomainEventHandler<ProposalStatusChanged>
    {
        public OnProposalStatusChanged(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// The proposal is looked up from GeneralInfo.Proposal alone, and unlike
        /// OnProposalLockStatusUpdated the event is not passed to the lookup.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalStatusChanged @event)
        {
            return await GetProposalAsync(@event.GeneralInfo.Proposal);
        }

        protected override Task<ProposalStatusChangedData> GetData(Proposal source, ProposalStatusChanged @event)
        {
            // Status is the new value from GeneralInfo and Previous is the value before the
            // change.
            return Task.FromResult(new ProposalStatusChangedData()
            {
                Proposal = new() { Name = source.Name.Name, Version = source.Name.Version },
                Status = @event.GeneralInfo.Status,
                Previous = @event.Previous,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new ProposalActivityStatusChanged(args.Event.GeneralInfo, args.Proposal, args.Event.Previous, args.User.Name, args.EventInfo);
        }
    }
}
