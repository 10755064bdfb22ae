using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services.PPImplementation
{
    /// <summary>
    /// The ProPricer 9 spread algorithms over the estimator's own types: a spread lies on the
    /// estimate's dates when the proposal has a period, else on as many timescale periods as its
    /// duration holds. Results are keyed by the 0-based timescale period from the spread's start.
    /// </summary>
    public abstract class PP9Spread
    {
        /// <summary>
        /// Start of the months a spread without dates is laid on; a January, so whole years stay
        /// whole.
        /// </summary>
        private static readonly TimeFrame Origin = new TimeFrame(new DateTime(2000, 1, 1), TimeUnit.Month);

        protected abstract WeightValues GetWeights(EntityId id);

        protected abstract WeightValues GetWeights(CurveKey key);

        protected IEnumerable<KeyValuePair<int, double>> EvenDistribution(double amount, Duration duration, Period period, Timescale timescale, int precision)
            => SpreadUtils.EvenDistribution(amount, GetPeriod(duration, period, timescale), timescale.Unit(), precision);

        /// <summary>
        /// Each period takes the amount times the curve's weight for that month; the weights are
        /// repeated when the spread is longer than the curve.
        /// </summary>
        protected IEnumerable<KeyValuePair<int, double>> LoadingCurveDistribution(double amount, CurveKey curve, Duration duration, Period period, Timescale timescale, int precision)
            => SpreadUtils.LoadingCurveDistribution(amount, GetPeriod(duration, period, timescale), timescale.Unit(), precision, GetWeights(curve));

        protected IEnumerable<KeyValuePair<int, double>> WeightedAverageDistribution(double amount, CurveKey curve, Duration duration, Period period, Timescale timescale, int precision)
            => SpreadUtils.WeightedAverageDistribution(amount, GetPeriod(duration, period, timescale), timescale.Unit(), precision, GetWeights(curve));

        protected IEnumerable<KeyValuePair<int, double>> RepeatingAverageDistribution(double amount, CurveKey curve, Duration duration, Period period, Timescale timescale, int precision)
            => SpreadUtils.RepeatingAverageDistribution(amount, GetPeriod(duration, period, timescale), timescale.Unit(), precision, GetWeights(curve));

        /// <summary>
        /// The full amount in each of the length periods.
        /// </summary>
        protected IEnumerable<KeyValuePair<int, double>> RepeatingValueDistribution(double amount, int length)
            => SpreadUtils.RepeatingValueDistribution(amount, length);

        /// <summary>
        /// The number of timescale periods the spread covers.
        /// </summary>
        protected int GetLength(SpreadCalculationInfo info)
        {
            if (info.HasPeriod)
            {
                return info.Period.TimePeriod.ConvertTo(info.Timescale.Unit()).Duration;
            }

            return info.Spread.Info.Duration.Value.Value;
        }

        protected double[] FlexDiscreteSpread(double[] values, int newLength)
            => SpreadUtils.FlexDiscreteSpread(values, newLength);

        protected double[] FlexDiscreteSpread(double[] values, Timescale timescale, TimePeriod oldPeriod, TimePeriod newPeriod)
            => SpreadUtils.FlexDiscreteSpread(values, timescale.Unit(), oldPeriod, newPeriod);

        protected IEnumerable<KeyValuePair<TimeFrame, double>> CompressMonthlySpread(IEnumerable<KeyValuePair<TimeFrame, double>> monthlySpread, TimeUnit timescale)
            => SpreadUtils.CompressMonthlySpread(monthlySpread, timescale);

        /// <summary>
        /// Scales a month's value when the first (startPeriod) or last day of the spread moves
        /// inside that month from oldDay to newDay, by the days covered after over before.
        /// </summary>
        public void CutValue(ref double value, TimeFrame oldDay, TimeFrame newDay, bool startPeriod)
        {
            TimePeriod monthDays = oldDay.ConvertTo(TimeUnit.Month).ToPeriod(TimeUnit.Day);

            TimePeriod oldDays = startPeriod
                ? new TimePeriod(TimeUnit.Day, oldDay, monthDays.End)
                : new TimePeriod(TimeUnit.Day, monthDays.Start, oldDay);
            TimePeriod newDays = (startPeriod
                ? new TimePeriod(TimeUnit.Day, newDay, monthDays.End)
                : new TimePeriod(TimeUnit.Day, monthDays.Start, newDay)).Intersect(monthDays);

            if (oldDays.Duration == 0)
            {
                return;
            }

            value = value * newDays.Duration / oldDays.Duration;
        }

        public void CutValue(ref double value, ref double differenceSum, TimePeriod days, TimeFrame month, bool cutMode)
            => SpreadUtils.CutValue(ref value, ref differenceSum, days, month, cutMode);

        /// <summary>
        /// The estimate's dates, or the duration laid on months from a fixed January.
        /// </summary>
        private static TimePeriod GetPeriod(Duration duration, Period period, Timescale timescale)
        {
            if (period != null)
            {
                return period.TimePeriod;
            }

            TimePeriod periods = new TimePeriod(new TimeFrame(Origin.Start, timescale.Unit()) + duration.Offset.Value, duration.Value.Value);

            return periods.ConvertTo(TimeUnit.Month);
        }
    }
}
