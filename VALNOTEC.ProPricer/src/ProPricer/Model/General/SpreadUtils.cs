/*
 * Spreads a rounded amount across the months or days of a period, and reshapes existing spreads.
 * GenerateSpread checks its arguments and picks a distribution. The curve-based distributions
 * first build one percent per month by repeating or stretching the curve. AdjustEnds then trims
 * the partial first and last months of day periods and rescales so the percents keep their total.
 * CompressPercents folds months into coarser buckets, and CoreDistribution or a similar loop turns
 * the percents into rounded amounts. FlexDiscreteSpread and BuildDistribution re-sample existing
 * values through running totals, while CompressMonthlySpread and ToPeriods regroup or re-key
 * finished spreads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// 提供有關分佈的實用工具.
    /// </summary>
    public static class SpreadUtils
    {
        #region CompressPercents Method

        /// <summary>
        /// Sums monthly percents into Quarter, Semester or Annual buckets by walking a month frame
        /// and a bucket frame side by side. A Month timescale or an empty array returns the same
        /// array instance, not a copy.
        /// </summary>
        private static Double[] CompressPercents(Double[] percents, TimePeriod months, TimeUnit timescale)
        {
            // Require:
            // - months.Unit == TimeUnit.Month
            // - months.Duration == percents.Length
            // - timescale in {Quarter, Semester, Annual}
            if (timescale == TimeUnit.Month || percents.Length == 0)
            {
                return percents;
            }

            // The bucket count is the month period converted to the target unit, so a partial
            // first or last bucket still gets a slot. If seven months from February convert to
            // three quarters, the buckets receive two, three and two monthly percents.
            TimePeriod targetPeriod = months.ConvertTo(timescale);
            var compressedPercents = new Double[targetPeriod.Duration];

            TimeFrame targetTimeframe = targetPeriod.Start.Value;
            TimeFrame monthTimeframe = months.Start.Value;

            // Original timescale == Month.
            Int32 p = 0;
            // The loop has no condition. Each pass either moves one month into the current bucket
            // or advances to the next bucket, and the loop ends only once every bucket has been
            // visited.
            for (Int32 t = 0, monthsCount = months.Duration; ; )
            {
                // The p check stops reading past the percents once all months are used; later
                // passes then only advance t until the break.
                if (targetTimeframe.Includes(monthTimeframe) && p < monthsCount)
                {
                    compressedPercents[t] += percents[p++];
                    monthTimeframe++;
                }
                else
                {
                    // t is advanced before the test, so the loop breaks as soon as the last bucket
                    // is left and never indexes past the array.
                    if (++t == compressedPercents.Length)
                    {
                        break;
                    }

                    targetTimeframe++;
                }
            }

            return compressedPercents;
        } 
        #endregion CompressPercents Method

        #region GenerateSpread Method

        /// <summary>
        /// Validates, rounds the amount to precision, then dispatches. A zero amount or a Load
        /// method repeats the amount in every target bucket. A loading curve is tested before the
        /// even-curve id, the even curve gets an equal split, and other curves use weighted or
        /// repeating averages. Result indices count from zero at the period's start.
        /// </summary>
        public static IEnumerable<KeyValuePair<Int32, Double>> GenerateSpread(
            Double amount,
            TimePeriod period,
            TimeUnit targetTimescale,
            Int32 precision,
            SpreadMethod method,
            Curve curve)
        {
            // - periods.Unit in {Month, Day}
            // - period.HasDefinedDuration() == true
            // - method in {Load, LoadingCurve, Curve, WeightedAverage, RepeatingAverage}
            // - if curve != null, then method is curve-based
            // - if curve == null, then method is not curve-based

            if ((period.Unit != TimeUnit.Month && period.Unit != TimeUnit.Day) || !period.HasDuration)
            {
                // Only Month or Day periods with a duration can be spread.
                throw new ArgumentOutOfRangeException("period");
            }

            // Load methods need no curve; every other accepted method must be curve-based.
            if (!method.IsCurve() && !method.IsLoad())
            {
                throw new ArgumentOutOfRangeException("method");
            }

            // A curve must be given exactly when the method is curve-based, so the later branches
            // can use curve without null checks.
            if (method.IsCurve() != (curve != null))
            {
                throw new ArgumentOutOfRangeException("curve");
            }

            // Rounding first means every distribution splits the rounded total, and the remainder
            // slot makes the parts add up to it.
            amount = PPMath.Round(amount, precision);
            if (amount == 0.0 || method.IsLoad())
            {
                // The amount is repeated, not divided: a Load of 50 over four target buckets
                // yields four entries of 50.
                return RepeatingValueDistribution(amount, period.ConvertTo(targetTimescale).Duration);
            }
            else if (method.IsLoadingCurve())
            {
                // This test comes before the even-curve id, so a loading method never reaches
                // EvenDistribution, even with the even curve.
                return LoadingCurveDistribution(amount, period, targetTimescale, precision, curve);
            }
            else if (curve.Id == SystemCurveDefinition.CurveEven.Id)
            {
                return EvenDistribution(amount, period, targetTimescale, precision);
            }
            else if (method.IsWeightedAvg())
            {
                return WeightedAverageDistribution(amount, period, targetTimescale, precision, curve);
            }
            else
            {
                return RepeatingAverageDistribution(amount, period, targetTimescale, precision, curve);
            }
        } 
        #endregion GenerateSpread Method

        #region FlexDiscreteSpread Method

        /// <summary>
        /// Re-spreads values given per valuesTimescale over oldPeriod onto the months of newPeriod.
        /// It first expands them into running totals for each month of oldPeriod. A multi-month
        /// value is split evenly across its months, and the very first month is weighted by how
        /// much of it oldPeriod covers. BuildDistribution then re-samples those totals to
        /// newPeriod's month count, using the partial-month factors at both ends of both periods.
        /// </summary>
        internal static Double[] FlexDiscreteSpread(Double[] values, TimeUnit valuesTimescale, TimePeriod oldPeriod, TimePeriod newPeriod)
        {
            // One value is read for each frame of this period.
            TimePeriod currentMonths = oldPeriod.ConvertTo(valuesTimescale); // Para percorrer os valores
            TimePeriod oldMonths = oldPeriod.ConvertTo(TimeUnit.Month);      // Calculo do spread mensal original

            // Percorrendo os valores originais para calcular o spread

            TimeFrame start = currentMonths.Start.Value;
            TimeFrame end = currentMonths.End.Value;

            // Write index into the monthly running totals; it advances once per month of
            // oldPeriod.
            Int32 oldMonthsCount = 0;
            var twoWayConvertedCumulativeValues = new Double[oldMonths.Duration];
            Double totalAmount = 0.0;

            // Share of the first month that oldPeriod covers, counted from its start day; 1.0 when
            // oldPeriod is in months.
            Double beginFactor = GetMonthPercent(
                oldMonths.Start.Value
                    .ToPeriod()
                    .Constrain(oldPeriod), true, false);

            for (TimeFrame i = start; (DateTime)i <= end.End; i++)
            {
                // Months this value spans inside oldPeriod; fractional when oldPeriod is in days
                // and cuts a month.
                Double qtyOfMonths = GetMonthsDuration(
                    i.ToPeriod(TimeUnit.Month)
                    .Constrain(oldPeriod));

                Double originalAmount = values[i - start];

                Double previousAmount = totalAmount;

                totalAmount += originalAmount;

                // A quarter value of 300 over three whole months gives 100 per month.
                Double monthlyAmount = originalAmount / qtyOfMonths;

                // A multi-month value writes a running total for each of its months except the
                // last. For a first quarter of 300 the totals are 100 and 200, and the line after
                // this block writes 300.
                if (qtyOfMonths > 1)
                {
                    // First month
                    if (oldMonthsCount == 0)
                    {
                        // Only the first month of the whole series is scaled by beginFactor.
                        twoWayConvertedCumulativeValues[oldMonthsCount++] = previousAmount += monthlyAmount * beginFactor;
                    }
                    else
                    {
                        twoWayConvertedCumulativeValues[oldMonthsCount++] = previousAmount += monthlyAmount;
                    }

                    for (Int32 j = 1; j < qtyOfMonths - 1; j++)
                    {
                        twoWayConvertedCumulativeValues[oldMonthsCount++] = previousAmount += monthlyAmount;
                    }
                }

                // The last month of each value is set to the exact running total, so splitting
                // never lets the totals drift from the sum of the inputs.
                twoWayConvertedCumulativeValues[oldMonthsCount++] = totalAmount;
            }

            // The target length is newPeriod counted in months, whatever valuesTimescale was.
            TimePeriod newMonths = newPeriod.ConvertTo(TimeUnit.Month);

            // Convert two-way `oldValues` into flexible-length `newValues`:

            return BuildDistribution(twoWayConvertedCumulativeValues,
                newMonths.Duration,
                beginFactor,
                GetMonthPercent(
                    oldMonths.End.Value
                        .ToPeriod()
                        .Constrain(oldPeriod), false, true),
                GetMonthPercent(
                    newMonths.Start.Value
                        .ToPeriod()
                        .Constrain(newPeriod), true, false),
                GetMonthPercent(
                    newMonths.End.Value
                        .ToPeriod()
                        .Constrain(newPeriod), false, true));
        }

        /// <summary>
        /// Counts the months a period spans. Month periods, and day periods that cover whole
        /// months, return the whole count. Otherwise the partial first and last months of a day
        /// period count as fractions from GetMonthPercent.
        /// </summary>
        private static Double GetMonthsDuration(TimePeriod period)
        {
            TimePeriod convertedPeriod = period.ConvertTo(TimeUnit.Month);
            Double totalMonths = convertedPeriod.Duration;

            if (period.Unit != TimeUnit.Day)
            {
                return totalMonths;
            }

            // period.Unit == Day

            TimePeriod convertedCompletePeriod = convertedPeriod.ConvertTo(TimeUnit.Day);

            // A day period equal to its months expanded back to days covers every day of them.
            if (period == convertedCompletePeriod)
            {
                return totalMonths;
            }

            // A single cut month is trimmed at both ends at once.
            if (totalMonths == 1)
            {
                return GetMonthPercent(period);
            }

            // Inner months count as one each; each end counts only its covered fraction, from the
            // start day or up to the end day.
            return
                totalMonths - 2 +
                GetMonthPercent(
                    convertedPeriod.Start.Value
                        .ToPeriod()
                        .Constrain(period), true, false) +
                GetMonthPercent(
                    convertedPeriod.End.Value
                        .ToPeriod()
                        .Constrain(period), false, true);
        }

        /// <summary>
        /// Returns the fraction of a month's days that a day period covers, optionally measuring
        /// only from the start day or only up to the end day. Units at or below Month in the enum
        /// order count as a whole month.
        /// </summary>
        private static Double GetMonthPercent(TimePeriod period, Boolean includeStart = true, Boolean includeEnd = true)
        {
            if (period.Unit <= TimeUnit.Month)
            {
                return 1.0;
            }

            // period.Unit == Day

            TimePeriod convertedPeriod = period.ConvertTo(TimeUnit.Month);
            TimePeriod convertedCompletePeriod = convertedPeriod.ConvertTo(TimeUnit.Day);

            // The denominator is the number of days in the month the period lies in.
            Int32 daysInMonth = convertedCompletePeriod.Duration;
            Int32 duration = daysInMonth;

            if (includeStart)
            {
                // Days before the start day are removed: starting on the 16th of a 30-day month
                // removes 15 days, leaving 15 of 30.
                duration -= period.Start.Value.Day - 1;
            }

            if (includeEnd)
            {
                // Days after the end day are removed: ending on the 20th of a 31-day month removes
                // 11 days.
                duration -= daysInMonth - period.End.Value.Day;
            }

            // From the 10th to the 20th of a 30-day month with both flags set: 30 - 9 - 10 = 11,
            // giving 11/30.
            return (Double)duration / daysInMonth;
        }

        /// <summary>
        /// Re-samples plain values to newLength by turning them into running totals and
        /// interpolating linearly, so the output keeps the input total. [10, 20] at length 4
        /// becomes [5, 5, 10, 10].
        /// </summary>
        internal static Double[] FlexDiscreteSpread(Double[] values, Int32 newLength)
        {
            var cumulativeValues = new Double[values.Length];
            Double totalAmount = 0.0;
            for (Int32 i = 0; i < values.Length; i++)
            {
                cumulativeValues[i] = totalAmount += values[i];
            }

            return BuildDistribution(cumulativeValues, newLength);
        }
        #endregion FlexDiscreteSpread Method

        #region CompressMonthlySpread Method

        /// <summary>
        /// Merges consecutive monthly entries whose frames fall inside one frame of the target
        /// timescale into a single summed entry, streaming results lazily. The input must be
        /// sorted, because only neighbouring entries merge and a frame that reappears later starts
        /// a new group. Empty input yields nothing.
        /// </summary>
        internal static IEnumerable<KeyValuePair<TimeFrame, Double>> CompressMonthlySpread(
            IEnumerable<KeyValuePair<TimeFrame, Double>> monthlySpread,
            TimeUnit timescale)
        {
            // monthlySpread is presumed to be sorted by TimeFrame

            using (IEnumerator<KeyValuePair<TimeFrame, Double>> monthlySpreadEnumerator = monthlySpread.GetEnumerator())
            {
                if (!monthlySpreadEnumerator.MoveNext())
                {
                    yield break;
                }

                Boolean hasNext;
                do
                {
                    // Each group is keyed by its first entry's frame converted to the target unit.
                    TimeFrame otherTimeFrame = monthlySpreadEnumerator.Current.Key.ConvertTo(timescale);
                    Double totalAmount = monthlySpreadEnumerator.Current.Value;

                    // The entry that ends the inner loop stays as Current and opens the next
                    // group, which is why the outer loop does not call MoveNext again. hasNext
                    // records whether such an entry exists.
                    while ((hasNext = monthlySpreadEnumerator.MoveNext()) && otherTimeFrame.Includes(monthlySpreadEnumerator.Current.Key))
                    {
                        totalAmount += monthlySpreadEnumerator.Current.Value;
                    }

                    yield return new KeyValuePair<TimeFrame, Double>(otherTimeFrame, totalAmount);
                } while (hasNext);
            }
        }
        #endregion CompressMonthlySpread Method

        #region RepeatingValueDistribution Method

        /// <summary>
        /// Yields the same amount at indices 0 to length - 1; a length of zero yields nothing.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> RepeatingValueDistribution(Double amount, Int32 length)
        {
            for (Int32 i = 0; i < length; i++)
            {
                yield return new KeyValuePair<Int32, Double>(i, amount);
            }
        } 
        #endregion RepeatingValueDistribution Method

        #region EvenDistribution Method

        #region CoreEvenDistribution
        /// <summary>
        /// Splits the amount equally per month, then compresses to the timescale. Each slot but the
        /// last is rounded, and the last gets whatever remains, so the parts sum exactly to the
        /// total.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> EvenDistribution(Double totalAmount, TimePeriod period, TimeUnit timescale, Int32 precision)
        {
            TimePeriod months = period.ConvertTo(TimeUnit.Month);
            Int32 length = months.Duration;
            Double? baseAmount = null;

            Double[] percents = null;

            // Whole months shown at month scale need no end trimming or compression, so one
            // per-month amount is used. A day period qualifies only when it covers its months
            // completely.
            if (timescale == TimeUnit.Month && (period.Unit == TimeUnit.Month || months.ConvertTo(TimeUnit.Day) == period))
            {
                // 100 over three months gives 33.33... for each slot before rounding.
                baseAmount = totalAmount / length;
            }
            else
            {
                var weight = 1.0 / length;
                var difference = 1.0;

                percents = new Double[length];

                // The last percent takes 1 minus the others, so the percents sum to 1 despite
                // floating error in 1/length.
                for (Int32 i = 0; i < length - 1; i++)
                {
                    difference -= percents[i] = weight;
                }

                percents[length - 1] = difference;

                // Partial first and last months are trimmed, and the rest scaled up, before the
                // months fold into buckets.
                AdjustEnds(period, months, percents);
                percents = CompressPercents(percents, months, timescale);
                length = percents.Length;
            }

            var totalRounder = new PPMath.TotalRounder(precision, PPMath.RoundMode.Compensating);
            Double remainingAmount = totalAmount;

            // With a single slot this loop is skipped, and the whole total is returned at index 0.
            for (int i = 0; i < length - 1; i++)
            {
                // Uses baseAmount when set, otherwise this slot's share of the total, rounded
                // through the compensating TotalRounder.
                Double monthlyAmount = totalRounder.Round(baseAmount ?? percents[i] * totalAmount);

                remainingAmount -= monthlyAmount;
                yield return new KeyValuePair<int, double>(i, monthlyAmount);
            }

            yield return new KeyValuePair<Int32, Double>(length - 1, remainingAmount);
        }
        #endregion

        #region LoadingCurveDistribution
        /// <summary>
        /// Spreads a loading curve by repeating its weights month after month and giving each
        /// bucket the amount times its weight. The weights are not normalized and there is no
        /// remainder slot, so the output need not sum to the amount. Partial end months are not
        /// trimmed.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> LoadingCurveDistribution(Double amount, TimePeriod period, TimeUnit timescale, Int32 precision, Curve curve)
        {
            Double[] weights = curve.GetWeights();

            TimePeriod months = period.ConvertTo(TimeUnit.Month);
            Int32 length = months.Duration;
            var percents = new Double[length];
            for (Int32 i = 0; i < length; i++)
            {
                // The curve repeats: weights [1, 0] over four months give 1, 0, 1, 0.
                percents[i] = weights[i % weights.Length];
            }

            // Compression adds up the weights of the months in one bucket before the amount is
            // applied.
            percents = CompressPercents(percents, months, timescale);
            length = percents.Length;

            var totalRounder = new PPMath.TotalRounder(precision, PPMath.RoundMode.Compensating);

            for (int i = 0; i < length; i++)
            {
                Double weight = percents[i];
                // Zero weights give 0.0 without passing through the rounder.
                Double monthlyAmount = weight != 0.0 ? totalRounder.Round(amount * weight) : 0.0;

                yield return new KeyValuePair<Int32, Double>(i, monthlyAmount);
            }
        } 
        #endregion

        #endregion EvenDistribution Method

        #region RepeatingAverageDistribution Method

        #region CoreRepeatingAverageDistribution
        /// <summary>
        /// Percents come from the repeated curve, and CoreDistribution rounds them against the
        /// total.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> RepeatingAverageDistribution(
            Double totalAmount,
            TimePeriod period,
            TimeUnit timescale,
            Int32 precision,
            Curve curve)
        {
            return CoreDistribution(
                totalAmount,
                precision,
                RepeatingAveragePercents(curve, period, timescale));
        } 
        #endregion

        #region RepeatingAveragePercents

        /// <summary>
        /// Builds monthly percents, trims the partial end months of day periods, then folds the
        /// months into the timescale.
        /// </summary>
        private static Double[] RepeatingAveragePercents(Curve curve, TimePeriod period, TimeUnit timescale)
        {
            TimePeriod months = period.ConvertTo(TimeUnit.Month);
            Double[] percents = RepeatingAveragePercents(curve, months.Duration);

            AdjustEnds(period, months, percents);

            return CompressPercents(percents, months, timescale);
        }

        /// <summary>
        /// Repeats the curve's weights across length months and normalizes by the weights actually
        /// used, so the percents sum to 1. Weights [1, 2, 3] over four months use the first weight
        /// twice: the accumulated weight is 1*2 + 2 + 3 = 7, giving percents 1/7, 2/7, 3/7, 1/7.
        /// </summary>
        private static Double[] RepeatingAveragePercents(Curve curve, Int32 length)
        {
            Double[] weights = curve.GetWeights();
            Int32 weightsLength = weights.Length;
            Int32 block = length / weightsLength;
            Int32 rest = length % weightsLength;

            // When the period is shorter than the curve, only its first rest weights are used: [1,
            // 2, 3] over two months gives 1/3 and 2/3.
            if (block == 0)
            {
                weightsLength = rest;
            }

            Double weightAccum = 0.0;
            for (Int32 i = 0; i < weightsLength; i++)
            {
                Int32 localCount = i < rest ? block + 1 : block;

                weightAccum += localCount * weights[i];
            }

            // A curve whose used weights sum to zero gives all-zero percents instead of dividing
            // by zero.
            if (weightAccum == 0.0)
            {
                return ArrayHelper.Create(length, 0.0);
            }

            var percents = new Double[length];

            for (Int32 i = 0; i < weightsLength; i++)
            {
                percents[i] = weights[i] / weightAccum;
            }

            // Each later month copies the percent from one curve length earlier.
            for (Int32 i = weightsLength; i < length; i++)
            {
                percents[i] = percents[i - weightsLength];
            }

            return percents;
        }
        #endregion RepeatingAveragePercents

        #endregion RepeatingAverageDistribution Method

        #region WeightedAverageDistribution Method

        #region CoreWeightedAverageDistribution
        /// <summary>
        /// Percents come from the stretched curve, and CoreDistribution rounds them against the
        /// total.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> WeightedAverageDistribution(
            Double totalAmount,
            TimePeriod period,
            TimeUnit timescale,
            Int32 precision,
            Curve curve)
        {
            return CoreDistribution(
                totalAmount,
                precision,
                WeightedAveragePercents(curve, period, timescale));
        }
        #endregion

        #region WeightedAveragePercents
        /// <summary>
        /// Same shaping steps as the repeating average, but the curve is stretched instead of
        /// repeated.
        /// </summary>
        private static Double[] WeightedAveragePercents(Curve curve, TimePeriod period, TimeUnit timescale)
        {
            TimePeriod months = period.ConvertTo(TimeUnit.Month);
            Double[] percents = WeightedAveragePercents(curve, months.Duration);

            AdjustEnds(period, months, percents);

            return CompressPercents(percents, months, timescale);
        }

        /// <summary>
        /// Stretches the whole curve over length months instead of repeating it, by re-sampling its
        /// running percents with BuildDistribution. Weights [1, 3] give running percents 0.25 and
        /// 1.0, and four months then receive 0.125, 0.125, 0.375 and 0.375.
        /// </summary>
        private static Double[] WeightedAveragePercents(Curve curve, Int32 length)
        {
            // The curve's own running percents are used when it supplies them; otherwise they are
            // built from normalized weights.
            Double[] cumulativePercents = curve.GetCumulativePercents();
            if (cumulativePercents == null)
            {
                Double[] weights = curve.GetWeights();
                Double weightAccum = 0.0;
                for (Int32 i = 0; i < weights.Length; i++)
                {
                    weightAccum += weights[i];
                }

                // All-zero weights give all-zero percents instead of dividing by zero.
                if (weightAccum == 0.0)
                {
                    return ArrayHelper.Create(length, 0.0);
                }

                cumulativePercents = new Double[weights.Length];

                Double currentAccum = 0.0;

                for (Int32 i = 0; i < cumulativePercents.Length; i++)
                {
                    cumulativePercents[i] = currentAccum += weights[i] / weightAccum;
                }
            }

            // Build a `length` interpolated value from `cumulativePercents`:
            return BuildDistribution(cumulativePercents, length);
        } 
        #endregion

        #endregion WeightedAverageDistribution Method

        #region Utils

        /// <summary>
        /// Treats the running totals as a line through the base slots, reads it at the end of each
        /// of length equal target slots, and returns the differences. Positions are kept as
        /// baseIndex / length in integers, so sampling does not drift, and the last sample lands
        /// exactly on the final running total. Running totals [10, 30] at length 4 give 5, 5, 10,
        /// 10.
        /// </summary>
        private static Double[] BuildDistribution(Double[] baseCumulativeValues, Int32 length)
        {
            Int32 baseLength = baseCumulativeValues.Length;

            var targetDistribution = new Double[length];
            Double accumulativeValue = 0.0;

            for (Int32 i = 0, baseIndex = 0; i < length; i++)
            {
                Double previousValue = accumulativeValue;
                baseIndex += baseLength;
                Int32 quotient = baseIndex / length;
                // Before the end of the first base slot, the running total starts from zero.
                accumulativeValue = quotient != 0 ? baseCumulativeValues[quotient - 1] : 0.0;
                Int32 remainder = baseIndex % length;

                if (remainder != 0)
                {
                    // Interpolates within base slot quotient by remainder / length of its width.
                    accumulativeValue += (baseCumulativeValues[quotient] - accumulativeValue) * remainder / length;
                }

                targetDistribution[i] = accumulativeValue - previousValue;
            }

            return targetDistribution;
        }

        /// <summary>
        /// Works like the plain re-sampling, but the first and last slots of both base and target
        /// may be partial months with the given coverage factors. The first target slot ends where
        /// its share of covered months falls in the base, and inner slots advance by equal steps.
        /// The last slot always ends at the base's end, so the final total carries over.
        /// </summary>
        private static Double[] BuildDistribution(
            Double[] baseCumulativeValues,
            Int32 length,
            Double baseFirstPeriodFactor,
            Double baseLastPeriodFactor,
            Double targetFirstPeriodFactor,
            Double targetLastPeriodFactor)
        {
            Int32 baseLength = baseCumulativeValues.Length;

            var targetDistribution = new Double[length];

            // A single target slot receives the whole base total.
            if (length == 1)
            {
                targetDistribution[0] = baseCumulativeValues[baseLength - 1];

                return targetDistribution;
            }

            // Calculate effective cumulative factors:

            Double baseEffectiveFactor = baseLength - 2 + baseFirstPeriodFactor + baseLastPeriodFactor;
            // Effective months count the ends by their coverage: three base months with first
            // factor 0.5 and last 1.0 make 2.5.
            Double targetEffectiveFactor = length - 2 + targetFirstPeriodFactor + targetLastPeriodFactor;

            // Maps the first target slot's share of covered base months to a base position. Inside
            // a partial first base slot, the share is divided by that slot's factor: with factor
            // 0.5, a share of 0.25 lands halfway through slot 0. Past that slot, the uncovered
            // part is added, so 1.2 becomes 1.7.
            Double targetEffectiveFirst = targetFirstPeriodFactor * baseEffectiveFactor / targetEffectiveFactor;

            if (targetEffectiveFirst < baseFirstPeriodFactor)
            {
                targetEffectiveFirst /= baseFirstPeriodFactor;
            }
            else
            {
                targetEffectiveFirst += 1.0 - baseFirstPeriodFactor;
            }

            // The last end is mapped the same way, but it only shapes the inner step, because the
            // last position is pinned below.
            Double targetEffectiveLast = targetLastPeriodFactor * baseEffectiveFactor / targetEffectiveFactor;

            if (targetEffectiveLast < baseLastPeriodFactor)
            {
                targetEffectiveLast /= baseLastPeriodFactor;
            }
            else
            {
                targetEffectiveLast += 1.0 - baseLastPeriodFactor;
            }

            Double accumulativeValue = 0.0;
            // Inner target slots split the base positions between the two ends equally; with two
            // slots there are no inner slots.
            Double inner = length > 2
                ? (baseLength - targetEffectiveFirst - targetEffectiveLast) / (length - 2)
                : 0.0;

            Double position = 0.0;
            for (Int32 i = 0; i < length; i++)
            {
                Double previousValue = accumulativeValue;

                if (i == 0)
                {
                    position += targetEffectiveFirst;
                }
                else if (i == length - 1)
                {
                    // Pinning the position to baseLength makes the final cumulative value equal
                    // the base total.
                    position = baseLength;
                }
                else
                {
                    position += inner;
                }

                // The whole part picks the base slot, and the fraction interpolates inside it.
                var positionTrunc = (Int32)Math.Truncate(position);
                Double remainder = position - positionTrunc;

                accumulativeValue = positionTrunc != 0 ? baseCumulativeValues[positionTrunc - 1] : 0.0;

                if (remainder != 0.0)
                {
                    accumulativeValue += (baseCumulativeValues[positionTrunc] - accumulativeValue) * remainder;
                }

                targetDistribution[i] = accumulativeValue - previousValue;
            }

            return targetDistribution;
        }

        /// <summary>
        /// Turns percents into rounded amounts. Slots before the last nonzero percent are rounded,
        /// that slot gets the total minus them, and trailing zero percents give 0.0. With percents
        /// [1/3, 1/3, 1/3, 0] and a total of 100, indices 0 and 1 are rounded, index 2 takes the
        /// rest, and index 3 is 0.
        /// </summary>
        private static IEnumerable<KeyValuePair<Int32, Double>> CoreDistribution(Double totalAmount, Int32 precision, Double[] percents)
        {
            // Discard trailing 0.0 values
            Int32 length = percents.Length;

            Int32 endPoint = length;

            // Scans backward; endPoint stops at the last nonzero percent, or at -1.
            while (--endPoint >= 0 && percents[endPoint] == 0.0)
            {
            }

            if (endPoint < 0)
            {
                // When all percents are zero, every index yields 0.0, and an empty array yields
                // nothing.
                for (Int32 i = endPoint + 1; i < length; i++)
                {
                    yield return new KeyValuePair<Int32, Double>(i, 0.0);
                }

                yield break;
            }

            Double remainingAmount = totalAmount;
            var totalRounder = new PPMath.TotalRounder(precision, PPMath.RoundMode.Compensating);

            for (Int32 i = 0; i < endPoint; i++)
            {
                Double weight = 0.0;

                Double tmp;
                // Zero percents yield 0.0 without touching the rounder or the remainder.
                if ((tmp = percents[i]) != 0.0)
                {
                    weight = totalRounder.Round(totalAmount * tmp);
                    remainingAmount -= weight;
                }

                yield return new KeyValuePair<Int32, Double>(i, weight);
            }

            yield return new KeyValuePair<Int32, Double>(endPoint, remainingAmount);

            for (Int32 i = endPoint + 1; i < length; i++)
            {
                yield return new KeyValuePair<Int32, Double>(i, 0.0);
            }
        }
        #endregion Utils

        #region Public

        /// <summary>
        /// Returns the monthly percents, compressed to the timescale, without applying an amount.
        /// Only weighted and repeating averages are accepted, and unlike GenerateSpread there is no
        /// even-curve shortcut.
        /// </summary>
        public static Double[] GetPercents(SpreadMethod method, Curve curve, TimePeriod period, TimeUnit timescale)
        {
            if (curve == null)
            {
                throw new ArgumentNullException("curve");
            }

            if ((period.Unit != TimeUnit.Month && period.Unit != TimeUnit.Day) || !period.HasDuration)
            {
                throw new ArgumentOutOfRangeException("period");
            }

            // Runs after the argument checks and before the curve's weights are read.
            curve.EnsureIsAccessible();

            Double[] percents;
            if (method.IsWeightedAvg())
            {
                percents = WeightedAveragePercents(curve, period, timescale);
            }
            else if (method.IsRepeatingAvg())
            {
                percents = RepeatingAveragePercents(curve, period, timescale);
            }
            else
            {
                throw new ArgumentOutOfRangeException("method");
            }

            return percents;
        }
        #endregion Public

        #region AdjustEnds Method

        /// <summary>
        /// Trims the first and last months of a day period spanning several months to their covered
        /// days, then scales every value so the sum returns to totalAmount. The scaling ratio is T
        /// / (T - d), where d is the amount cut. For four percents of 0.25 with a half-covered
        /// first month, that month becomes 0.125 and d = 0.125. Scaling by 1/0.875 then gives
        /// 0.1429, 0.2857, 0.2857, 0.2857. With cumulativeValues, the array holds running totals
        /// and per-month values are rebuilt before scaling.
        /// </summary>
        private static void AdjustEnds(TimePeriod period, TimePeriod months, Double[] values, Double totalAmount = 1.0, Boolean cutMode = true, Boolean cumulativeValues = false)
        {
            // (End Bleeding) adjusted data also re-adjusts inner data:
            if (period.Unit == TimeUnit.Day && months.Duration > 1)
            {
                // A zero total is left untouched. The enclosing check already limits trimming to
                // day periods spanning several months, so the first and last month are never the
                // same slot.
                if (totalAmount != 0.0)
                {
                    Double differenceSum = 0.0;

                    if (!cumulativeValues)
                    {
                        CutValue(ref values[values.Length - 1], ref differenceSum, period, months.End.Value, cutMode);
                    }
                    else
                    {
                        // The last month's own value is the total minus the running total before
                        // it; it is cut and then added back onto that running total.
                        Double lastMonthValue = totalAmount - values[values.Length - 2];
                        CutValue(ref lastMonthValue, ref differenceSum, period, months.End.Value, cutMode);
                        values[values.Length - 1] = lastMonthValue + values[values.Length - 2];
                    }

                    // Ajusta para o primeiro valor:
                    Double firstMonthValue = values[0];
                    // The original first value was saved before this cut, because later running
                    // totals still include the uncut first month.
                    CutValue(ref values[0], ref differenceSum, period, months.Start.Value, cutMode);

                    if (differenceSum != 0.0)
                    {
                        // Multiplying by T / (T - d) restores the total that the cuts removed.
                        Double ratio = 1.0 + (differenceSum / (totalAmount - differenceSum));

                        if (!cumulativeValues)
                        {
                            for (Int32 i = 0; i < values.Length; i++)
                            {
                                values[i] *= ratio;
                            }
                        }
                        else
                        {
                            Double previousAccum = 0.0;
                            Double accumulator = 0.0;
                            for (Int32 i = 0; i < values.Length; i++)
                            {
                                Double singleValue = values[i] - previousAccum;
                                // Subtracting the original first month keeps the per-month values
                                // of later slots correct, while slot 0 itself uses its cut value.
                                previousAccum += i == 0 ? firstMonthValue : singleValue;
                                singleValue *= ratio;
                                values[i] = accumulator += singleValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales a month's value by covered days over month days when the day period does not
        /// cover the whole month, or by the inverse when cutMode is false, and adds the change to
        /// differenceSum. In a 30-day month covered for 10 days, 0.3 becomes 0.1 and differenceSum
        /// grows by 0.2; expanding turns 0.1 into 0.3 and adds -0.2.
        /// </summary>
        internal static void CutValue(ref Double value, ref Double differenceSum, TimePeriod days, TimeFrame month, Boolean cutMode)
        {
            TimePeriod monthPeriod = month.ToPeriod(TimeUnit.Day);
            TimePeriod intersection = days.Intersect(monthPeriod);

            // Corta quando a parte comum não for o mês inteiro:
            if (intersection != monthPeriod)
            {
                Double cuttedValue = cutMode
                    ? value * intersection.Duration / monthPeriod.Duration
                    : value * monthPeriod.Duration / intersection.Duration;

                differenceSum += (value - cuttedValue);
                value = cuttedValue;
            }
        }

        #endregion CutValue Method

        #region ToPeriods Method

        /// <summary>
        /// Keys each value by start plus its index.
        /// </summary>
        internal static IEnumerable<KeyValuePair<TimeFrame, Double>> ToPeriods(this Double[] values, TimeFrame start)
        {
            for (Int32 i = 0; i < values.Length; i++)
            {
                yield return KeyValuePair.Create(start + i, values[i]);
            }
        }

        /// <summary>
        /// Shifts each zero-based index key onto start.
        /// </summary>
        internal static IEnumerable<KeyValuePair<TimeFrame, Double>> ToPeriods(this IEnumerable<KeyValuePair<Int32, Double>> source, TimeFrame start)
        {
            foreach (var pair in source)
            {
                yield return KeyValuePair.Create(start + pair.Key, pair.Value);
            }
        } 
        #endregion ToPeriods Method
    }
}
