/*
 * Domain event for a conflicted sync of an AccountingCalendarLibrary. The constructor stores the
 * library reference without a null check, and only the class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class AccountingCalendarLibraryWithConflictedSynced : DomainEvent
    {
        public AccountingCalendarLibraryWithConflictedSynced(AccountingCalendarLibrary library)
        {
            Library = library;
        }
        public AccountingCalendarLibrary Library { get; private set; }
    }
}
