/*
 * Domain event for a proposal status change. It carries the ProposalGeneralInfo and the
 * ProposalStatus the proposal had before, but stores no separate new status.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalStatusChanged : DomainEvent
    {
        public ProposalStatusChanged( ProposalGeneralInfo generalInfo, ProposalStatus previous)
        {
            GeneralInfo = generalInfo;
            Previous = previous;
        }
        public ProposalGeneralInfo GeneralInfo { get; private set; }
        public ProposalStatus Previous { get; private set; }
    }
}
