/*
 * Domain event for a conflicted RateBand. The constructor keeps the rate band reference as passed,
 * null included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class RateBandConflicted : DomainEvent
    {
        public RateBandConflicted(RateBand rateBand)
        {
            RateBand = rateBand;
        }
        public RateBand RateBand { get; private set; }
    }
}
