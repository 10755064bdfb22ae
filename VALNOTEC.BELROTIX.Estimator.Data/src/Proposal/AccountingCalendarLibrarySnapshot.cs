/*
 * Groups a proposal's accounting calendars into two lists of the same type with a nullable
 * LastSync; both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class AccountingCalendarLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<AccountingCalendarSnapshot> AccountingCalendars = new List<AccountingCalendarSnapshot>();
        public IList<AccountingCalendarSnapshot> ConflictedAccountingCalendars = new List<AccountingCalendarSnapshot>();
    }
}
