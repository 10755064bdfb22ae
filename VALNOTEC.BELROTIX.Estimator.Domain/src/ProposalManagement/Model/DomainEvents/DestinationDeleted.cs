/*
 * Domain event for a deleted Destination. It keeps the destination reference it was constructed
 * with, without validation.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationDeleted : DomainEvent
    {
        public DestinationDeleted(Destination destination)
        {
            Destination = destination;
        }
        public Destination Destination { get; private set; }
    }
}
