/*
 * Records a system activity entry when a proposal's activity feed is created. GetData stores the
 * proposal's name and version as the payload, and GetCollaborationEvent wraps the proposal, the
 * acting user's name and the event info into a created entry.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalActivityFeedCreated
        : SystemEventHandlerBase<ProposalActivityFeedCreated>,
            IDomainEventHandler<ProposalActivityFeedCreated>
    {
        public OnProposalActivityFeedCreated (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The proposal is read through Proposal.Name, which holds both the name and the version.
        /// </summary>
        protected override EventData GetData (ProposalActivityFeedCreated @event) {
            return new ProposalCreatedData () {
                Proposal = new ProposalNameData () {
                    Name = @event.Proposal.Name.Name,
                        Version = @event.Proposal.Name.Version
                }
            };
        }

        /// <summary>
        /// The full proposal object is passed here, while the payload above keeps only its name and
        /// version.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalActivityFeedCreated @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalCreated (
                @event.Proposal, user.Name, eventInfo);
        }
    }
}
