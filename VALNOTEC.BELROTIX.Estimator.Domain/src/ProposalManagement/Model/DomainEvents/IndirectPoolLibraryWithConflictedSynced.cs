/*
 * Domain event for a conflicted sync of an IndirectPoolLibrary. It carries only the library
 * reference, set in the constructor without checks.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class IndirectPoolLibraryWithConflictedSynced : DomainEvent
    {
        public IndirectPoolLibraryWithConflictedSynced(IndirectPoolLibrary library)
        {
            Library = library;
        }
        public IndirectPoolLibrary Library { get; private set; }
    }
}
