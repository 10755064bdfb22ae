/*
 * Declares synchronous spread calculations: a total amount and a per-period distribution from
 * SpreadCalculationInfo, resizing of discrete spread arrays, compression of monthly spreads to a
 * given TimeUnit, and cutting of values at period boundaries.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.ProPricer.Data;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISpreadResourceService
    {
        double GetTotalSpreadAmount(SpreadCalculationInfo info);

        List<SpreadValue> GetSpreadDistribution(SpreadCalculationInfo info);

        /// <summary>
        /// One overload takes the target length directly; the other takes a timescale and the old
        /// and new periods instead.
        /// </summary>
        double[] GetFlexDiscreteSpread(double[] values, int newLength);

        double[] GetFlexDiscreteSpread(double[] values, Timescale timescale, TimePeriod period, TimePeriod newPeriod);

        /// <summary>
        /// Input and output are sequences of TimeFrame and amount pairs.
        /// </summary>
        IEnumerable<KeyValuePair<TimeFrame, double>> GetCompressMonthlySpread(IEnumerable<KeyValuePair<TimeFrame, double>> monthlySpread, TimeUnit timescale);

        /// <summary>
        /// Adjusts the value in place through ref instead of returning a result.
        /// </summary>
        void CutValue(ref double value, TimeFrame oldDay, TimeFrame newDay, bool startPeriod);

        /// <summary>
        /// differenceSum is also passed by ref, so the caller's running total can be changed along
        /// with the value.
        /// </summary>
        void CutValue(ref double value, ref double differenceSum, TimePeriod days, TimeFrame month, bool cutMode);
    }
}
