/*
 * Domain event for an updated RateBand. The constructor keeps the reference as given, with no null
 * check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class RateBandUpdated : DomainEvent
    {
        public RateBandUpdated(RateBand rateBand)
        {
            RateBand = rateBand;
        }
        public RateBand RateBand { get; private set; }
    }
}
