/*
 * Maps a ProposalUpdated event onto the proposal event handler base. The proposal comes straight
 * from the event, and the data holds its name and version. The collaboration event raised is
 * ProposalActivityUpdated, the same type that OnProposalEventUpdated handles.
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
    public sealed class OnProposalUpdated : ProposalDomainEventHandlerBase<ProposalUpdated, ProposalUpdatedData>, IDomainEventHandler<ProposalUpdated>
    {
        public OnProposalUpdated(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// No lookup is needed, because the event already carries the proposal.
        /// </summary>
        protected override Task<Proposal> GetSourceAsync(ProposalUpdated @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        protected override Task<ProposalUpdatedData> GetData(Proposal source, ProposalUpdated @event)
        {
            return Task.FromResult(new ProposalUpdatedData() {
                Proposal = new ProposalNameData() {
                    Name = @event.Proposal.Name.Name,
                    Version = @event.Proposal.Name.Version
                }
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The proposal is taken from args.Event, which is the handled ProposalUpdated event.
            return new ProposalActivityUpdated(args.Event.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
