using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
	public partial struct TimePeriod
    {
        /// <summary>
        /// Gets a value indicating whether the period is defined and its start does not lie after its end.
        /// </summary>
        public bool IsValid
        {
            get { return IsDefined && (!HasStart || !HasEnd || start.Offset <= end.Offset); }
        }

        /// <summary>
        /// Gets a value indicating whether the period is valid and has both a start and an end.
        /// </summary>
        public bool HasDuration
        {
            get { return IsValid && HasStart && HasEnd; }
        }

        /// <summary>
        /// Gets the number of units in the period (inclusive), or 0 when it has no duration.
        /// </summary>
        public int Duration
        {
            get { return HasDuration ? end.Offset - start.Offset + 1 : 0; }
        }

        /// <summary>
        /// Returns the part of <see langword="this"/> period that lies within <paramref name="other"/>, in this period's unit;
        /// <see cref="Undefined"/> when either is undefined or they do not overlap.
        /// </summary>
        public TimePeriod Intersect(TimePeriod other)
        {
            if (!IsDefined || !other.IsDefined)
                return Undefined;
            TimePeriod result = Constrain(this, other);
            return result.IsValid ? result : Undefined;
        }

        /// <summary>
        /// Returns the smallest period, in this period's unit, that covers both periods; a missing bound on either side
        /// leaves that side open, and an undefined period adds nothing.
        /// </summary>
        public TimePeriod Combine(TimePeriod other)
        {
            if (!other.IsDefined)
                return this;
            if (!IsDefined)
                return other;
            TimeUnit unit = Unit;
            other = other.ConvertTo(unit);
            TimeFrame s = HasStart && other.HasStart ? (start.Offset <= other.start.Offset ? start : other.start) : TimeFrame.Default(unit);
            TimeFrame e = HasEnd && other.HasEnd ? (end.Offset >= other.end.Offset ? end : other.end) : TimeFrame.Default(unit);
            return new TimePeriod(s, e);
        }

        /// <summary>
        /// Returns the position of the given frame counted in this period's unit from its start, e.g. 03/2024 in a
        /// period starting at 01/2024 gives 2.
        /// </summary>
        public int IndexOf(TimeFrame period)
        {
            return start.OffsetOf(period.StartUnit(Unit));
        }

        /// <summary>
        /// Enumerates the months the period covers with the covered share of each month, e.g. 1 Jan to 15 Feb 2024
        /// gives (01/2024, 1) and (02/2024, 15/29). Periods in months, quarters or years cover whole months; a period
        /// without duration gives nothing.
        /// </summary>
        public IEnumerable<(TimeFrame Period, double Length)> GetMonthPeriodInfo()
        {
            if (!HasDuration)
                yield break;
            if (Unit != TimeUnit.Day)
            {
                TimePeriod months = ConvertTo(TimeUnit.Month);
                for (TimeFrame month = months.start; month.Offset <= months.end.Offset; month++)
                    yield return (month, 1d);
                yield break;
            }
            for (TimeFrame month = start.StartMonth; month.Offset <= end.EndMonth.Offset; month++)
            {
                int first = Math.Max(start.Offset, month.StartDay.Offset);
                int last = Math.Min(end.Offset, month.EndDay.Offset);
                yield return (month, (double)(last - first + 1) / (month.EndDay.Offset - month.StartDay.Offset + 1));
            }
        }

        /// <summary>
        /// Limits the bounds of <paramref name="target"/> to those of <paramref name="constraint"/>, keeping the unit of the target.
        /// </summary>
        private static TimePeriod Constrain(TimePeriod target, TimePeriod constraint)
        {
            if (!target.IsDefined || !constraint.IsDefined)
                return target;
            TimeUnit unit = target.Unit;
            TimeFrame s = target.start;
            TimeFrame e = target.end;
            if (constraint.HasStart)
            {
                TimeFrame limit = constraint.start.StartUnit(unit);
                if (!HasValue(s) || limit.Offset > s.Offset)
                    s = limit;
            }
            if (constraint.HasEnd)
            {
                TimeFrame limit = constraint.end.EndUnit(unit);
                if (!HasValue(e) || limit.Offset < e.Offset)
                    e = limit;
            }
            return new TimePeriod(s, e);
        }

        private static TimeFrame GetStart(TimeFrame? start, TimeUnit unit)
        {
            return start.HasValue ? start.Value.StartUnit(unit) : TimeFrame.Default(unit);
        }

        private static TimeFrame GetEnd(TimeFrame? end, TimeUnit unit)
        {
            return end.HasValue ? end.Value.EndUnit(unit) : TimeFrame.Default(unit);
        }

        /// <summary>
        /// Stores a bound in the period's unit, or a frame of offset 0 in that unit for a missing bound, so the start
        /// frame keeps the unit either way; an undefined period takes the unit of the value.
        /// </summary>
        private void SetValue(ref TimeFrame field, TimeFrame? value)
        {
            TimeUnit unit = IsDefined || !value.HasValue ? Unit : value.Value.Unit;
            field = value.HasValue ? value.Value.ConvertTo(unit) : TimeFrame.Default(unit);
        }
    }
}
