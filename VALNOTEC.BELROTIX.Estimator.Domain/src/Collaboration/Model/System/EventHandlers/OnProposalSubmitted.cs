/*
 * Records a system activity entry for a ProposalActivitySubmitted event. The event exposes the
 * submitted proposal as Source, so the payload and the entry are both built from that member.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalSubmitted
        : SystemEventHandlerBase<ProposalActivitySubmitted>,
            IDomainEventHandler<ProposalActivitySubmitted>
    {
        public OnProposalSubmitted (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The proposal's name and version are read from Source.Name and stored as a plain pair.
        /// </summary>
        protected override EventData GetData (ProposalActivitySubmitted @event) {
            return new ProposalSubmittedData () {
                Proposal = new ProposalNameData () {
                    Name = @event.Source.Name.Name,
                        Version = @event.Source.Name.Version
                }
            };
        }

        /// <summary>
        /// Source, the user's name and the event info are passed straight to the submitted entry.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalActivitySubmitted @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalSubmitted (
                @event.Source, user.Name, eventInfo);
        }
    }
}
