/*
 * Domain event for an added RateBand. It stores the given reference, and only the class itself can
 * reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class RateBandAdded : DomainEvent
    {
        public RateBandAdded(RateBand rateBand)
        {
            RateBand = rateBand;
        }
        public RateBand RateBand { get; private set; }
    }
}
