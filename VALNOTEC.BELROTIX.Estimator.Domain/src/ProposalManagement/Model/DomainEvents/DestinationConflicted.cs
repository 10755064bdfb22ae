/*
 * Domain event for a conflicted Destination. The constructor stores the reference as passed, null
 * included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationConflicted : DomainEvent
    {
        public DestinationConflicted(Destination destination)
        {
            Destination = destination;
        }
        public Destination Destination { get; private set; }
    }
}
