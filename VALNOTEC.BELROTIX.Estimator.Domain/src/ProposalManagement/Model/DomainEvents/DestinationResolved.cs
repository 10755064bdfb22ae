/*
 * Domain event for a resolved Destination. It holds the destination reference passed in, and only
 * the class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationResolved : DomainEvent
    {
        public DestinationResolved(Destination destination)
        {
            Destination = destination;
        }
        public Destination Destination { get; private set; }
    }
}
