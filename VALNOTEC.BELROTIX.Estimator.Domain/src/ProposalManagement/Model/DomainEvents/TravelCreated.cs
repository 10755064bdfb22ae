/*
 * Domain event raised with a newly created travel item, exposed through one constructor-assigned
 * property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelCreated : DomainEvent
    {
        public TravelCreated(Travel travel)
        {
            this.Travel = travel;
        }

        public Travel Travel { get; private set; }
    }
}
