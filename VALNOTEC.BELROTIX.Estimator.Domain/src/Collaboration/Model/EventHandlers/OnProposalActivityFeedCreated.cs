/*
 * Records the creation of a proposal's activity feed. The feed and the proposal both come straight
 * from the event, so every override returns a completed task without any lookup. GetData keeps
 * only the new proposal's name and version. GetCollaborationEvent builds a ProposalActivityCreated
 * event for that proposal and the acting user.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// The event handler that handles proposal activity feed created event 
    /// </summary>
    public sealed class OnProposalActivityFeedCreated : ProposalDomainEventHandlerBase<ProposalActivityFeedCreated, ProposalCreatedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnProposalActivityFeedCreated"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalActivityFeedCreated(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override Task<ProposalActivityFeed> GetActivityAsync(Proposal source, ProposalActivityFeedCreated @event)
        {
            // The event already holds the created feed, so it is handed back as is instead of
            // being resolved.
            return Task.FromResult(@event.ActivityFeed);
        }

        /// <inheritdoc />
        protected override Task<Proposal> GetSourceAsync(ProposalActivityFeedCreated @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        /// <inheritdoc />
        protected override Task<ProposalCreatedData> GetData(Proposal proposal, ProposalActivityFeedCreated @event)
        {
            // Only a single name entry is stored; there is no FromProposal entry as in the copied
            // handler.
            return Task.FromResult(new ProposalCreatedData
            {
                Proposal = new ProposalNameData
                {
                    Name = @event.Proposal.Name.Name,
                    Version = @event.Proposal.Name.Version
                }
            });
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The proposal is taken from args.Event rather than args.Proposal, so it is the one
            // carried by the event.
            return new ProposalActivityCreated(
                args.Event.Proposal,
                args.User.Name,
                args.EventInfo);
        }
    }
}
