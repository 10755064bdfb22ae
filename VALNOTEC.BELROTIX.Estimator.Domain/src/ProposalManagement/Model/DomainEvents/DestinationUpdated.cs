/*
 * Domain event for an updated Destination. The constructor stores the reference as given, with no
 * null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationUpdated : DomainEvent
    {
        public DestinationUpdated(Destination destination)
        {
            Destination = destination;
        }
        public Destination Destination { get; private set; }
    }
}
