/*
 * Reacts to a proposal timescale update by supplying what the proposal event handler base needs.
 * It provides the proposal concerned, a data record with that proposal's name, version and new
 * timescale, and a ProposalTimescaleChanged collaboration event.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalTimescaleChanged : ProposalDomainEventHandlerBase<ProposalTimescaleUpdated, ProposalTimescaleUpdatedData>,
        IDomainEventHandler<ProposalTimescaleUpdated>
    {
        public OnProposalTimescaleChanged(IServiceProvider provider)
            : base(provider)
        {
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Carries the timescale from the triggering event together with the acting user's name
            // and the event info.
            return new ProposalTimescaleChanged(args.Proposal, args.Event.Timescale, args.User.Name, args.EventInfo);
        }

        /// <summary>
        /// Name and version come from the loaded proposal, while the timescale comes from the event
        /// itself.
        /// </summary>
        protected override Task<ProposalTimescaleUpdatedData> GetData(Proposal source, ProposalTimescaleUpdated @event)
        {
            return Task.FromResult(new ProposalTimescaleUpdatedData() { 
                Proposal = new ProposalNameData() { 
                    Name = source.Name.Name,
                    Version = source.Name.Version
                },
                Timescale = @event.Timescale
            });
        }

        /// <summary>
        /// The proposal is resolved from the event's proposal reference through the base helper
        /// GetProposalAsync.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalTimescaleUpdated @event)
        {
            return await GetProposalAsync(@event.Proposal, @event);
        }
    }
}
