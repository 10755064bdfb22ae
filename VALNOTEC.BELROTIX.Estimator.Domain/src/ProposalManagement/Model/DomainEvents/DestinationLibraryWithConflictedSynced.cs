/*
 * Domain event for a conflicted sync of a DestinationLibrary. It carries only the library
 * reference, set once in the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DestinationLibraryWithConflictedSynced : DomainEvent
    {
        public DestinationLibraryWithConflictedSynced(DestinationLibrary library)
        {
            Library = library;
        }
        public DestinationLibrary Library { get; private set; }
    }
}
