/*
 * Describes a named accounting calendar and its per-period hour entries.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class AccountingCalendarSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public IList<AccountingHourSnapshot> AccountingHours;
    }

    [Serializable]
    public sealed class AccountingHourSnapshot
    {
        public DateTime Period;
        public Double Hours;
    }
}
