/*
 * Records the submission of a proposal as a collaboration activity. It needs nothing beyond the
 * proposal itself, which comes directly from the event. The ProposalSubmittedData payload holds
 * only the proposal's name and version. A ProposalActivitySubmitted event is created from that
 * proposal and the acting user's name.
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
    public sealed class OnProposalSubmitted : ProposalDomainEventHandlerBase<ProposalSubmitted, ProposalSubmittedData>, IDomainEventHandler<ProposalSubmitted>
    {
        public OnProposalSubmitted(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<Proposal> GetSourceAsync(ProposalSubmitted @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        /// <summary>
        /// The source argument is unused, because it is the same proposal the event carries.
        /// </summary>
        protected override Task<ProposalSubmittedData> GetData(Proposal source, ProposalSubmitted @event)
        {
            return Task.FromResult(new ProposalSubmittedData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The event's proposal is used rather than args.Proposal, and User.Name records who
            // submitted it.
            return new ProposalActivitySubmitted(args.Event.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
