/*
 * Carries an accounting calendar for sync, with value-object name and description and hours keyed
 * by period date.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class AccountingCalendarSyncDTO
    {
        public StandardName Name;

        public StandardText Description;

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public Dictionary<DateTime, double> AccountingCalendarHours;
    }
}
