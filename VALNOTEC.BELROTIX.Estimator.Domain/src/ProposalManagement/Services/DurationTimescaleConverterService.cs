/*
 * Converts between periods and durations relative to a constraint period, and adds a fiscal-year
 * path for the annual timescale. The period-to-duration direction takes its lengths from the
 * TimePeriod views of both periods. The duration-to-period direction either delegates to
 * IDurationConverterService, or, for the Year timescale with isNoneMethod set, lays the offset out
 * on fiscal-year frames, shifts the result by the fiscal offset and clips it to the constraint.
 * GetFiscalFrame supplies the year mapping for each fiscal offset from -11 to 11.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.ProPricer.Data;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DurationTimescaleConverterService
    {
        /// <summary>
        /// Used only for the non-annual branch of ConvertFrom(Duration, ...).
        /// </summary>
        private IDurationConverterService durationService;

        public DurationTimescaleConverterService(IDurationConverterService durationService)
        {
            this.durationService = durationService ?? throw new ArgumentNullException(nameof(durationService));
        }

        /// <summary>
        /// Unlike DurationConverterService, the value and the constraint length come from
        /// TimePeriod.Duration rather than GetDuration. The offset is measured by building a period
        /// that runs from the constraint start to the period start.
        /// </summary>
        public Duration ConvertFrom(Period period, Period constraintPeriod)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }
            else if (constraintPeriod == null)
            {
                throw new ArgumentNullException(nameof(constraintPeriod));
            }
            else if (constraintPeriod.Contains(period) == false)
            {
                throw new ArgumentOutOfRangeException("Period must be within constraint range.");
            }

            var timePeriod = period.TimePeriod;
            var shiftedPeriod = new Period(constraintPeriod.StartDate, period.StartDate, period.DateType);
            var constraintTimePeriod = constraintPeriod.TimePeriod;
            // Subtracting one gives offset 0 to a period that begins on the constraint start,
            // provided GetDuration counts both end units.
            return new Duration(timePeriod.Duration, (int)shiftedPeriod.GetDuration() - 1, constraintTimePeriod.Duration);            
        }

        /// <summary>
        /// fiscalOffset is read only on the annual path. There it must lie in -11..11, or
        /// GetFiscalFrame throws InvalidOperationException.
        /// </summary>
        public Period ConvertFrom(Duration duration, Period constraintPeriod, int fiscalOffset, bool isNoneMethod, Timescale timescale = Timescale.Month)
        {
            if (duration == null)
            {
                throw new ArgumentNullException(nameof(duration));
            }
            else if (constraintPeriod == null)
            {
                throw new ArgumentNullException(nameof(constraintPeriod));
            }

            // The annual fiscal path is used only for the Year timescale when isNoneMethod is
            // true; otherwise this is plain offset arithmetic.
            return timescale == Timescale.Month || isNoneMethod == false ? durationService.ConvertFrom(duration, constraintPeriod) : GetAnnualPeriod(duration, constraintPeriod, fiscalOffset);
        }

        /// <summary>
        /// Lays the offset out from the fiscal-year frame of the constraint start. It then wraps
        /// the span in Years frames, converts it to the constraint's unit, moves it by
        /// -fiscalOffset and intersects it with the constraint.
        /// </summary>
        private Period GetAnnualPeriod(Duration duration, Period constraintPeriod, int fiscalOffset)
        {
            var constraintPeriodTimePeriod = constraintPeriod.TimePeriod;
            // Maps the constraint's first and last dates to fiscal-year frames.
            var fiscalYearsConstraint = GetFiscalYearsConstraint(constraintPeriodTimePeriod, fiscalOffset);
            // In the months case, a constraint starting in month 4 with offset 2 adds 4 + 2 - 1 =
            // 5 months to the frame's date. In the days case, the months before the constraint
            // start month are added first, then the start day plus the offset minus one as days.
            var startDate = constraintPeriod.DateType == TimeUnit.Months ? fiscalYearsConstraint.Start.Value.Value.AddMonths(constraintPeriod.StartDate.Month + (int)duration.Offset - 1) : fiscalYearsConstraint.Start.Value.Value.AddMonths(constraintPeriod.StartDate.Month - 1).AddDays(constraintPeriod.StartDate.Day + (int)duration.Offset - 1);
            // Same inclusive end rule as DurationConverterService: Value units, ending Value - 1
            // units after the start.
            var endDate = constraintPeriod.DateType == TimeUnit.Months ? startDate.AddMonths((int)duration.Value - 1) : startDate.AddDays((int)duration.Value - 1);
            var timePeriod = new TimePeriod(TimeUnit.Years, new TimeFrame(startDate, TimeUnit.Years), new TimeFrame(endDate, TimeUnit.Years));
            var shiftedTimePeriod = timePeriod.ConvertTo(constraintPeriod.DateType).Shift(-fiscalOffset);
            // Clips the range to the constraint's own TimePeriod before it becomes a Period again.
            // The Contains check below rejects anything still outside.
            var filteredTimePeriod = shiftedTimePeriod.Intersect(constraintPeriodTimePeriod);
            var result = ConvertFrom(filteredTimePeriod.ConvertTo(constraintPeriod.DateType));

            if (constraintPeriod.Contains(result) == false)
            {
                throw new ArgumentOutOfRangeException("Period must be within constraint range.");
            }

            return result;
        }

        /// <summary>
        /// Unwraps the nested Start and End values into a Period that uses the time period's unit.
        /// </summary>
        private Period ConvertFrom(TimePeriod source)
        {
            return new Period(source.Start.Value.Value, source.End.Value.Value, source.Unit);
        }

        /// <summary>
        /// Maps both ends of the period to fiscal-year frames using the same offset. An offset out
        /// of range throws from GetFiscalFrame.
        /// </summary>
        private TimePeriod GetFiscalYearsConstraint(TimePeriod period, int fiscalOffset)
        {
            var start = GetFiscalFrame((DateTime)period.Start.Value, fiscalOffset);
            var end = GetFiscalFrame((DateTime)period.End.Value, fiscalOffset);
            return new TimePeriod(TimeUnit.Years, start, end);
        }

        /// <summary>
        /// Picks which calendar year's Years frame the date belongs to. Offsets n and n - 12 share
        /// a month threshold but differ by one year. For -k, months from k + 1 onward keep the
        /// date's year and earlier months take the previous year. For 12 - k, months from k + 1
        /// onward take the next year and earlier months keep it. Offset 0 keeps the year.
        /// </summary>
        private TimeFrame GetFiscalFrame(DateTime date, int fiscalOffset)
        {
            if (fiscalOffset < -11 || fiscalOffset > 11)
            {
                throw new InvalidOperationException();
            }

            switch (fiscalOffset)
            {
                case 0:
                    return new TimeFrame(date, TimeUnit.Years);
                case -1:
                    return date.Month >= 2 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);                    
                case 11:
                    return date.Month >= 2 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);                    
                case -2:
                    return date.Month >= 3 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 10:
                    return date.Month >= 3 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                // For example, offset -3 with a month-2 date gives the previous year, while offset
                // 9 with a month-5 date gives the next year.
                case -3:
                    return date.Month >= 4 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 9:
                    return date.Month >= 4 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -4:
                    return date.Month >= 5 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 8:
                    return date.Month >= 5 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -5:
                    return date.Month >= 6 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 7:
                    return date.Month >= 6 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -6:
                    return date.Month >= 7 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 6:
                    return date.Month >= 7 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -7:
                    return date.Month >= 8 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 5:
                    return date.Month >= 8 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -8:
                    return date.Month >= 9 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 4:
                    return date.Month >= 9 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -9:
                    return date.Month >= 10 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 3:
                    return date.Month >= 10 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -10:
                    return date.Month >= 11 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 2:
                    return date.Month >= 11 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
                case -11:
                    return date.Month >= 12 ? new TimeFrame(date, TimeUnit.Years) : new TimeFrame(date.AddYears(-1), TimeUnit.Years);
                case 1:
                    return date.Month >= 12 ? new TimeFrame(date.AddYears(1), TimeUnit.Years) : new TimeFrame(date, TimeUnit.Years);
            }

            throw new InvalidOperationException();
        }
    }
}
