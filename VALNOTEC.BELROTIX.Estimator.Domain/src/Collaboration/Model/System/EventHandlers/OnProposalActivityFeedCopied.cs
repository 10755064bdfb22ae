/*
 * Records a system activity entry when a proposal's activity feed is copied. The entry keeps both
 * the proposal it was copied from and the proposal it was copied to. GetData builds the stored
 * payload and GetCollaborationEvent builds the domain event, both from the same
 * ProposalActivityFeedCopied event.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalActivityFeedCopied
        : SystemEventHandlerBase<ProposalActivityFeedCopied>,
            IDomainEventHandler<ProposalActivityFeedCopied>
    {
        public OnProposalActivityFeedCopied (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// FromProposal and Proposal are each cut down to their name and version. The payload
        /// therefore stores no reference to the proposal objects.
        /// </summary>
        protected override EventData GetData (ProposalActivityFeedCopied @event) {
            return new ProposalCopiedData () {
                FromProposal = new ProposalNameData () {
                    Name = @event.FromProposal.Name.Name,
                        Version = @event.FromProposal.Name.Version
                },
                Proposal = new ProposalNameData () {
                    Name = @event.Proposal.Name.Name,
                        Version = @event.Proposal.Name.Version
                }
            };
        }

        /// <summary>
        /// The source proposal goes before the target, the same order that OnProposalImported uses.
        /// Only the user's name is passed on.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalActivityFeedCopied @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalCopied (
                @event.FromProposal, @event.Proposal, user.Name, eventInfo);
        }
    }
}
