/*
 * Collaboration event over a Proposal with SystemEventInfo that adds nothing. All validation and
 * state come from the CollaborationEvent constructor it calls.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemActivityProposalRestored : CollaborationEvent<Proposal, SystemEventInfo>
    {
        public SystemActivityProposalRestored(Proposal proposal, StandardName userName,
                                    SystemEventInfo eventInfo)
            : base(proposal, userName, eventInfo)
        {
        }
    }
}
