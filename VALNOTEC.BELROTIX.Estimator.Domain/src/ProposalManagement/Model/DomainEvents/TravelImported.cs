/*
 * Domain event raised with a travel item brought in by import, held in a single property assigned
 * by the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelImported : DomainEvent
    {
        public TravelImported(Travel travel)
        {
            this.Travel = travel;
        }

        public Travel Travel { get; private set; }
    }
}
