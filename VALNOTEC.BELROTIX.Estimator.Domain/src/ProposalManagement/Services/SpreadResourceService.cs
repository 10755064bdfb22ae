/*
 * Computes spread totals and per-period distributions for a resource estimate on top of the
 * PP9Spread algorithms, looking up curve keys and weights through the injected curve weight
 * service. Both public entry points run the same checks: a non-null info, one of four methods, and
 * a curve present exactly when the method is not Repeating. Both then round the amount to the
 * info's precision and shift the duration's offset and constraint by the task offset before
 * distributing. The remaining public methods pass straight through to the base class.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services.PPImplementation;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SpreadResourceService : PP9Spread, ISpreadResourceService
    {
        private readonly ICurveWeightService weightService;

        /// <summary>
        /// A null weight service is refused here, since every curve-based spread and both
        /// overridden weight lookups go through it.
        /// </summary>
        public SpreadResourceService(ICurveWeightService weightService) => 
            this.weightService = weightService ?? throw new ArgumentNullException(nameof(weightService));

        public double GetTotalSpreadAmount(SpreadCalculationInfo info)
        {
            if (info is null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (!info.Spread.Info.Method.IsIn(SpreadMethod.Even, SpreadMethod.Repeating, SpreadMethod.RepeatingAvg, SpreadMethod.LoadingCurve))
            {
                throw new ArgumentOutOfRangeException("Spread Method");
            }

            // This parses as (Method != Repeating) != HasCurve, so it throws when a non-Repeating
            // spread has no curve or a Repeating one has one.
            if (info.Spread.Info.Method != SpreadMethod.Repeating != info.Spread.Info.HasCurve)
            {
                throw new ArgumentOutOfRangeException("Curve");
            }

            SpreadMethod method = info.Spread.Info.Method;
            int durationInPeriods = info.Spread.Info.Duration.Value.Value;

            // Rounding comes first, so an amount that rounds to zero at the given precision yields
            // a zero total below, without any curve lookup.
            double amount = PPMath.Round(info.Spread.Info.Amount, (int)info.Precision.Value);

            if (amount == 0)
            {
                return 0;
            }

            switch (method)
            {
                case SpreadMethod.Even:
                    {
                        return amount;
                    }

                case SpreadMethod.Repeating:
                    {
                        // Each period carries the full amount, so 100 over 12 periods totals 1200.
                        return amount * durationInPeriods;
                    }
                case SpreadMethod.RepeatingAvg:
                    {
                        var weights = GetWeights(info.Spread.Info.Curve.Id.Value);
                        // Only weights inside the spread's duration count. With duration 3 and
                        // weights 0, 0, 0, 5 the scan covers indices 2 down to 0, finds no
                        // non-zero weight and returns 0, while weights 0, 0, 5 give the full
                        // amount.
                        for (int i = Math.Min(durationInPeriods, weights.Count) - 1; i >= 0; i--)
                        {
                            if (weights[i] != 0)
                            {
                                return amount;
                            }
                        }

                        return 0;
                    }
                case SpreadMethod.LoadingCurve:
                    {
                        double sum = 0;
                        var key = weightService.GetCurveKey(info.Spread.Info.Curve.Id.Value);
                        // This sums the per-period values the distribution actually produces, so
                        // the total reflects that calculation and can differ from the rounded
                        // amount; the rounded amount and task-shifted duration are passed here.
                        Duration duration = new Duration(
                            value: info.Spread.Info.Duration.Value,
                            offset: info.Spread.Info.Duration.Offset.Value + info.TaskOffset,
                            constraint: (DurationConstraint)info.Spread.Info.Duration.Constraint + info.TaskOffset);
                        foreach (var pair in LoadingCurveDistribution(
                            amount,
                            key,
                            duration,
                            info.Period,
                            info.Timescale,
                            info.Precision.Value))
                        {
                            sum += pair.Value;
                        }

                        return sum;
                    }
                default:
                    {
                        throw new InvalidOperationException("Invalid method");
                    }
            }
        }

        /// <summary>
        /// The curve entity id is resolved to its key first, so both overloads end in the same
        /// weight service lookup.
        /// </summary>
        protected override WeightValues GetWeights(EntityId id) => GetWeights(weightService.GetCurveKey(id.Value));

        protected override WeightValues GetWeights(CurveKey key) => weightService.GetWeights(key);

        public List<SpreadValue> GetSpreadDistribution(SpreadCalculationInfo info)
        {
            if (info is null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (!info.Spread.Info.Method.IsIn(SpreadMethod.Even, SpreadMethod.Repeating, SpreadMethod.RepeatingAvg, SpreadMethod.LoadingCurve))
            {
                throw new ArgumentOutOfRangeException("Spread Method");
            }

            if (info.Spread.Info.Method != SpreadMethod.Repeating != info.Spread.Info.HasCurve)
            {
                throw new ArgumentOutOfRangeException("Curve");
            }

            SpreadMethod method = info.Spread.Info.Method;
            // Both the offset and the constraint are shifted by the task offset, the same duration
            // used for the LoadingCurve total.
            Duration duration = new Duration(
                value: info.Spread.Info.Duration.Value,
                offset: info.Spread.Info.Duration.Offset.Value + info.TaskOffset,
                constraint: (DurationConstraint)info.Spread.Info.Duration.Constraint + info.TaskOffset);

            double amount = PPMath.Round(info.Spread.Info.Amount, (int)info.Precision.Value);

            // A zero amount or a Repeating spread puts the full amount in each period, and
            // GetLength takes the period count from the proposal period when there is one and from
            // the spread duration otherwise. A zero amount thus gives a row of zeros and needs no
            // curve.
            if (amount == 0 || method == SpreadMethod.Repeating)
            {
                return RepeatingValueDistribution(amount, GetLength(info)).ConvertToSpreadValue();
            }

            // From here the method is Even, RepeatingAvg or LoadingCurve, and the earlier check
            // forces each of these to have a curve.
            var key = weightService.GetCurveKey(info.Spread.Info.Curve.Id.Value);
            if (method == SpreadMethod.LoadingCurve)
            {
                return LoadingCurveDistribution(
                    amount,
                    key,
                    duration,
                    info.Period,
                    info.Timescale,
                    info.Precision.Value).ConvertToSpreadValue();
            }
            else if (key == SystemCurveDefinition.CurveEven.Key)
            {
                // This is reached for Even or RepeatingAvg when the curve is the system even
                // curve, so both methods spread evenly in that case.
                return EvenDistribution(
                    amount,
                    duration,
                    info.Period,
                    info.Timescale,
                    info.Precision.Value).ConvertToSpreadValue();
            }
            else if (method == SpreadMethod.Even)
            {
                // An Even spread on any other curve uses the weighted average algorithm.
                return WeightedAverageDistribution(
                    amount,
                    key,
                    duration,
                    info.Period,
                    info.Timescale,
                    info.Precision.Value).ConvertToSpreadValue();
            }
            else
            {
                // Only RepeatingAvg on a curve other than the system even curve reaches the
                // repeating average algorithm.
                return RepeatingAverageDistribution(
                    amount,
                    key,
                    duration,
                    info.Period,
                    info.Timescale,
                    info.Precision.Value).ConvertToSpreadValue();
            }
        }

        public double[] GetFlexDiscreteSpread(double[] values, int newLength) => FlexDiscreteSpread(values, newLength);

        public double[] GetFlexDiscreteSpread(double[] values, Timescale timescale, TimePeriod oldPeriod, TimePeriod newPeriod) => FlexDiscreteSpread(values, timescale, oldPeriod, newPeriod);

        public IEnumerable<KeyValuePair<TimeFrame, double>> GetCompressMonthlySpread(IEnumerable<KeyValuePair<TimeFrame, double>> monthlySpread, TimeUnit timescale) => CompressMonthlySpread(monthlySpread, timescale);
    }
}
