/*
 * Holds the settings a spread calculation needs: decimal precision, the spread container, task
 * offset, timescale, an optional period and a date type. Everything is fixed at construction
 * except precision and period, which can be replaced afterwards.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SpreadCalculationInfo
    {
        public SpreadCalculationInfo(ProposalResourceDecimalPrecision precision, ISpreadContainer spreadContainer, int taskOffset, Timescale timescale, Period period, VALNOTEC.ProPricer.Data.TimeUnit dateType)
        {
            Precision = precision;
            Spread = spreadContainer;
            TaskOffset = taskOffset;
            Timescale = timescale;
            Period = period;
            DateType = dateType;
        }

        public ProposalResourceDecimalPrecision Precision { get; private set; }
        public ISpreadContainer Spread { get; private set; }
        public int TaskOffset { get; private set; }
        public Timescale Timescale { get; private set; }
        public Period Period { get; private set; }
        /// <summary>
        /// A null Period means the estimate has no calendar period, for example when the proposal
        /// itself has none.
        /// </summary>
        public bool HasPeriod => Period != null;
        public VALNOTEC.ProPricer.Data.TimeUnit DateType { get; private set; }

        /// <summary>
        /// Replaces the precision in place, so every holder of this instance sees the new value.
        /// </summary>
        public void UpdatePrecision(ProposalResourceDecimalPrecision precision)
        {
            Precision = precision;
        }

        public void UpdatePeriod(Period period)
        {
            Period = period;
        }

    }
}
