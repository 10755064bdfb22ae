/*
 * Domain event for a conflicted sync of a CurveLibrary. It carries only the library reference,
 * which the constructor stores unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveLibraryWithConflictedSynced : DomainEvent
    {
        public CurveLibraryWithConflictedSynced(CurveLibrary library)
        {
            Library = library;
        }
        public CurveLibrary Library { get; private set; }
    }
}
