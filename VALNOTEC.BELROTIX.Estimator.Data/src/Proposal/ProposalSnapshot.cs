/*
 * Holds a proposal's core header data: name, version, duration, dates, lock state and time
 * settings.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalSnapshot
    {
        public Guid Id;
        public string Name;
        public string Version;
        public string Description;
        public int Duration;
        public DateTime? StartDate;
        public DateTime? EndDate;
        /// <summary>
        /// DueDate is non-nullable, while StartDate and EndDate may be null.
        /// </summary>
        public DateTime DueDate;
        public bool IsLocked;
        public Timescale Timescale;
        public FiscalStartMonth FiscalStartMonth;
        public FiscalYearDefinition FiscalYearDefinition;
        /// <summary>
        /// Fully qualified so it uses TimeUnit from the ProPricer data namespace.
        /// </summary>
        public VALNOTEC.ProPricer.Data.TimeUnit DateType;
    }
}
