/*
 * Domain event for an added Destination. It stores the given destination reference, and only the
 * class can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationAdded : DomainEvent
    {
        public DestinationAdded(Destination destination)
        {
            Destination = destination;
        }
        public Destination Destination { get; private set; }
    }
}
