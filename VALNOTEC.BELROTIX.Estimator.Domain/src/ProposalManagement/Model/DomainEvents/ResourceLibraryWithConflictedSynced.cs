/*
 * Domain event for a conflicted sync of a ResourceLibrary. It carries only the library reference,
 * which the constructor stores unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceLibraryWithConflictedSynced : DomainEvent
    {
        public ResourceLibraryWithConflictedSynced(ResourceLibrary library)
        {
            Library = library;
        }
        public ResourceLibrary Library { get; private set; }
    }
}
