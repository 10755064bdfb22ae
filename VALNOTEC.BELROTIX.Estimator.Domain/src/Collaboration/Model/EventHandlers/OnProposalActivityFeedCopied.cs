/*
 * Records that a proposal's activity feed was copied from another proposal. Unlike the import
 * handler, it also overrides GetActivityAsync and returns the feed carried by the event instead of
 * resolving one. GetData stores the name and version of both the origin and the target proposal.
 * GetCollaborationEvent builds a ProposalActivityCopied event from the same two proposals and the
 * acting user.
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
    /// The event handler that handles proposal activity feed copied event 
    /// </summary>
    public sealed class OnProposalActivityFeedCopied : ProposalDomainEventHandlerBase<ProposalActivityFeedCopied, ProposalCopiedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnProposalActivityFeedCopied"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalActivityFeedCopied(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override Task<ProposalActivityFeed> GetActivityAsync(Proposal source, ProposalActivityFeedCopied @event)
        {
            // The copied feed travels inside the event, so it is returned unchanged as a completed
            // task.
            return Task.FromResult(@event.ActivityFeed);
        }

        /// <inheritdoc />
        protected override Task<Proposal> GetSourceAsync(ProposalActivityFeedCopied @event)
        {
            // The target proposal, not FromProposal, is returned as the source.
            return Task.FromResult(@event.Proposal);
        }

        /// <inheritdoc />
        protected override Task<ProposalCopiedData> GetData(Proposal proposal, ProposalActivityFeedCopied @event)
        {
            // Both entries are read through Name.Name and Name.Version, so FromProposal here is a
            // full proposal, unlike the full import event where FromProposal already exposes Name
            // and Version itself.
            return Task.FromResult(new ProposalCopiedData
            {
                FromProposal = new ProposalNameData
                {
                    Name = @event.FromProposal.Name.Name,
                    Version = @event.FromProposal.Name.Version
                },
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
            // Argument order is FromProposal, then Proposal; swapping them would record the copy
            // in the opposite direction.
            return new ProposalActivityCopied(
                args.Event.FromProposal,
                args.Event.Proposal,
                args.User.Name,
                args.EventInfo);
        }
    }
}
