/*
 * Records a system activity entry for a MultipleProposalDeleted batch. The batch base class is
 * given three types: the batch event, the per-proposal ProposalDeleted event, and the
 * ProposalDeletedData payload. This class fills in only two hooks: one builds the stored payload
 * and the other builds the collaboration event.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnMultipleProposalDeleted
        : SystemBatchDomainEventHandlerBase<MultipleProposalDeleted, ProposalDeleted, ProposalDeletedData>,
            IDomainEventHandler<MultipleProposalDeleted>
    {
        public OnMultipleProposalDeleted (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Builds the entry from the args bundle. The proposal and the timestamp come from
        /// args.Event, and only the name is taken from args.User.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (CollaborationEventArgs args) {
            return new SystemActivityProposalDeleted (
                args.Event.Proposal,
                args.User.Name,
                args.EventInfo,
                args.Event.Timestamp);
        }

        /// <summary>
        /// Nothing here awaits, so the payload is wrapped in an already completed task. It keeps
        /// only the inner event's proposal name and version, as a plain ProposalNameData pair.
        /// </summary>
        protected override Task<ProposalDeletedData> GetData (ProposalDeleted innerEvent) {
            return Task.FromResult (new ProposalDeletedData () {
                    Proposal = new ProposalNameData () {
                        Name = innerEvent.Proposal.Name.Name,
                            Version = innerEvent.Proposal.Name.Version
                    }
                });
        }
    }
}
