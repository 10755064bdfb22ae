/*
 * Records a system activity entry when a proposal is restored. The payload keeps the proposal's
 * name and version along with its lock status before and after the restore.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalRestored
        : SystemEventHandlerBase<ProposalRestored>,
            IDomainEventHandler<ProposalRestored>
    {
        public OnProposalRestored (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Both lock statuses are copied straight from the event into the payload.
        /// </summary>
        protected override EventData GetData (ProposalRestored @event) {
            return new ProposalRestoredData () {
                Proposal = new ProposalNameData () {
                    Name = @event.Proposal.Name.Name,
                        Version = @event.Proposal.Name.Version
                },
                PreviousLockStatus = @event.PreviousLockStatus,
                ChangedLockStatus = @event.ChangedLockStatus
            };
        }

        /// <summary>
        /// The lock statuses are not passed here. They survive only in the payload built by
        /// GetData.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalRestored @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalRestored (
                @event.Proposal, user.Name, eventInfo);
        }
    }
}
