/*
 * Domain event for a conflicted sync of a RateBandLibrary. It carries only the library reference,
 * which the constructor stores unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class RateBandLibraryWithConflictedSynced : DomainEvent
    {
        public RateBandLibraryWithConflictedSynced(RateBandLibrary library)
        {
            Library = library;
        }
        public RateBandLibrary Library { get; private set; }
    }
}
