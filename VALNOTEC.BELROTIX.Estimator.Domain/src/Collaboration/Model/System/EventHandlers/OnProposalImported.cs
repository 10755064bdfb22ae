/*
 * Records a system activity entry when a proposal is imported from another one. The payload and
 * the collaboration event both keep the target proposal and the source it came from.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnProposalImported
        : SystemEventHandlerBase<ProposalImported>,
            IDomainEventHandler<ProposalImported>
    {
        public OnProposalImported (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The two proposals are read in different ways. Proposal exposes its name and version
        /// through Proposal.Name, while FromProposal carries Name and Version directly. Swapping
        /// the access paths would not compile.
        /// </summary>
        protected override EventData GetData (ProposalImported @event) {
            return new ProposalImportedData () {
                Proposal = new ProposalNameData () {
                    Name = @event.Proposal.Name.Name,
                        Version = @event.Proposal.Name.Version
                },
                FromProposal = new ProposalNameData () {
                    Name = @event.FromProposal.Name,
                        Version = @event.FromProposal.Version
                }
            };
        }

        /// <summary>
        /// The source comes first and the target second, the same order as the copied-feed handler.
        /// Only the user's name is passed on.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (ProposalImported @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityProposalImported (
                @event.FromProposal, @event.Proposal, user.Name, eventInfo);
        }
    }
}
