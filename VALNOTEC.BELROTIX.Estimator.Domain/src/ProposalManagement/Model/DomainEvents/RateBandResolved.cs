/*
 * Domain event for a resolved RateBand. It stores the rate band reference passed in, behind a
 * private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class RateBandResolved : DomainEvent
    {
        public RateBandResolved(RateBand rateBand)
        {
            RateBand = rateBand;
        }
        public RateBand RateBand { get; private set; }
    }
}
