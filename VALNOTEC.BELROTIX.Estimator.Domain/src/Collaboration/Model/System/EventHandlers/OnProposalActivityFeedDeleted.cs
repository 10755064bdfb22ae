/*
 * Records a system activity entry when a proposal's activity feed is deleted. The payload keeps
 * the proposal's name and version. The collaboration event uses the same
 * SystemActivityProposalDeleted type that OnMultipleProposalDeleted builds for each proposal in a
 * batch.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalActivityFeedDeleted
        : SystemEventHandlerBase<ProposalActivityFeedDeleted>,
            IDomainEventHandler<ProposalActivityFeedDeleted>
    {
        public OnProposalActivityFeedDeleted (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Only the name and version are copied, so the payload stays readable when the proposal is
        /// gone.
        /// </summary>
        protected override EventData GetData (ProposalActivityFeedDeleted @event) {
            return new ProposalDeletedData () {
                Proposal = new ProposalNameData () {
                    Name = @event.Proposal.Name.Name,
                        Version = @event.Proposal.Name.Version
                }
            };
        }

        /// <summary>
        /// Unlike the other single-event handlers here, this one also passes the event's own
        /// Timestamp to the entry.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalActivityFeedDeleted @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalDeleted (
                @event.Proposal, user.Name, eventInfo, @event.Timestamp);
        }
    }
}
