using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Represents a period in time defined by a start and end time frame.
	/// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    [System.Serializable]
	public partial struct TimePeriod : IEquatable<TimePeriod>
    {
        // A TimeFrame.Offset value of 0 for the start/end signifies the absence of a start/end:
        private TimeFrame start;
        private TimeFrame end;

        /// <summary>
        /// Represents the absence of a time period.
        /// </summary>
        public static readonly TimePeriod Undefined;

        /// <summary>
        /// Initializes a new <see cref="TimePeriod"/> instance.
        /// </summary>
        /// <param name="unit">The date/time unit to represent the start and end times in.</param>
        /// <param name="start">The start of the period; or <see langword="null"/> to define a period with no lower limit.</param>
        /// <param name="end">The end of the period; or <see langword="null"/> to define a period with no upper limit.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="unit"/> is invalid.</exception>
        public TimePeriod(TimeUnit unit, TimeFrame? start = null, TimeFrame? end = null)
            : this(GetStart(start, unit), GetEnd(end, unit)) { }

        /// <summary>
        /// Initializes a new <see cref="TimePeriod"/> instance.
        /// </summary>
        /// <param name="start">The start of the period.</param>
        /// <param name="duration">The number of units in the period (inclusive).</param>
        public TimePeriod(TimeFrame start, int duration)
        {
            // Duration counts both ends, so a start at offset 10 with duration 3 ends at offset
            // 12; zero or negative would put the end before the start.
            if (duration <= 0)
                throw new ArgumentOutOfRangeException("duration");
            this.start = start;
            end = start.Shift(duration - 1);
        }

        /// <summary>
        /// Stores the frames as given; a frame with offset 0 here is read as a missing bound.
        /// </summary>
        private TimePeriod(TimeFrame start, TimeFrame end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Gets the date/time unit the start and end dates are represented in.
        /// </summary>
        public TimeUnit Unit
        {
            // The unit is read from the start frame alone, so the start frame must carry the
            // period's unit even when it holds no start.
            get { return start.Unit; }
        }

        /// <summary>
        /// Gets a value indicating whether the period has a start frame.
        /// </summary>
        public bool HasStart
        {
            get { return HasValue(start); }
        }

        /// <summary>
        /// Gets a value indicating whether the period has an end frame.
        /// </summary>
        public bool HasEnd
        {
            get { return HasValue(end); }
        }

        /// <summary>
        /// Gets a value indicating whether the period has a start and/or end frame.
        /// </summary>
        public bool HasLimits
        {
            get { return HasStart || HasEnd; }
        }

        /// <summary>
        /// Gets a value indicating whether <see langword="this"/> is not equal to <see cref="TimePeriod.Undefined"/>.
        /// </summary>
        public bool IsDefined
        {
            // Because the unit comes from the start frame, a period is defined whenever that frame
            // has a unit, with or without bounds.
            get { return Unit != TimeUnit.None; }
        }

        /// <summary>
        /// Gets or sets the start frame of the period.
        /// </summary>
        public TimeFrame? Start
        {
            get { return GetValue(start); }
            set { SetValue(ref start, value); }
        }

        /// <summary>
        /// Gets or sets the end frame of the period.
        /// </summary>
        public TimeFrame? End
        {
            get { return GetValue(end); }
            set { SetValue(ref end, value); }
        }

        /// <summary>
        /// Causes the <see cref="Start"/> and <see cref="End"/> members to be set to <see langword="null"/>.
        /// </summary>
        public void RemoveBounds()
        {
            Start = End = null;
        }

        /// <summary>
        /// Returns a new time period that is equal to the current instance except for the <see cref="Start"/> member, which is set to the specified value.
        /// </summary>
        public TimePeriod WithStart(TimeFrame? start)
        {
            // The struct is copied, so the setter changes only the returned value and leaves this
            // instance untouched.
            var result = this;
            result.Start = start;
            return result;
        }

        /// <summary>
        /// Returns a new time period that is equal to the current instance except for the <see cref="End"/> member, which is set to the specified value.
        /// </summary>
        public TimePeriod WithEnd(TimeFrame? end)
        {
            var result = this;
            result.End = end;
            return result;
        }

        /// <summary>
        /// Returns a copy of <see langword="this"/> instance with the <see cref="Start"/> and <see cref="End"/> dates
        /// represented in a different <see cref="TimeUnit"/>.
        /// </summary>
        /// <param name="unit">The new <see cref="TimeUnit"/> in which to represent the <see cref="Start"/> and <see cref="End"/> times.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="unit"/> is not a valid value.</exception>
        public TimePeriod ConvertTo(TimeUnit unit)
        {
            if (Unit == unit)
                return this;
            if (unit == TimeUnit.None)
                throw new ArgumentOutOfRangeException();
            // Which branch runs depends on the declaration order of the TimeUnit values.
            if (Unit >= unit)
            {
                TimeFrame s = start.ConvertTo(unit);
                TimeFrame e = end.ConvertTo(unit);
                return new TimePeriod(s, e);
            }
            else
            {
                // Converts from the start date of the first frame and the end date of the last, so
                // the new period spans the whole original range; missing bounds get
                // TimeFrame.Default of the target unit.
                TimeFrame s = HasStart ? new TimeFrame(start.Start, unit) : TimeFrame.Default(unit);
                TimeFrame e = HasEnd ? new TimeFrame(end.End, unit) : TimeFrame.Default(unit);
                return new TimePeriod(s, e);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the date range represented by <see langword="this"/> instance entirely includes the given period.
        /// </summary>
        public bool Includes(TimeFrame period)
        {
            // An undefined period includes nothing; a missing bound places no limit on that side.
            if (!IsDefined)
                return false;
            if (Unit == period.Unit)
                return (!HasStart || start.Offset <= period.Offset) && (!HasEnd || end.Offset >= period.Offset);
            // With different units the frame must lie wholly inside, from its first date to its
            // last.
            return (!HasStart || start.Start <= period.Start) && (!HasEnd || end.End >= period.End);
        }

        /// <summary>
        /// Gets a value indicating whether the date range represented by given period intersects this instance.
        /// </summary>
        public bool Intersects(TimeFrame period)
        {
            if (!IsDefined || period.Unit == TimeUnit.None)
                return false;
            // The bounds are first converted to the frame's unit, so a partial overlap counts as
            // an intersection.
            if (HasStart && start.StartUnit(period.Unit).Offset > period.Offset)
                return false;
            if (HasEnd)
                return end.EndUnit(period.Unit).Offset >= period.Offset;
            return true;
        }

        /// <summary>
        /// Constrains the given <paramref name="target"/> period to <see langword="this"/> period.
        /// </summary>
        public TimePeriod Constrain(TimePeriod target)
        {
            // The argument order is target first, then this period as the constraint.
            return Constrain(target, this);
        }

        /// <summary>
        /// Gets a value indicating whether the date range represented by <see langword="this"/> instance entirely includes the given <paramref name="other"/> <see cref="TimePeriod"/> object.
        /// </summary>
        public bool Includes(TimePeriod other)
        {
            if (!IsValid || !other.IsValid)
                return false;
            // A bound on this side needs a matching bound on the other side, since an open-ended
            // period cannot fit inside a bounded one.
            if (Unit == other.Unit)
                return (!HasStart || other.HasStart && start.Offset <= other.start.Offset)
                    && (!HasEnd || other.HasEnd && end.Offset >= other.end.Offset);
            return (!HasStart || other.HasStart && start.Start <= other.start.Start)
                && (!HasEnd || other.HasEnd && end.End >= other.end.End);           
        }

        /// <summary>
        /// Gets a value indicating whether the date range represented by <see langword="this"/> instance occurs after the range represented by the given
        /// <paramref name="other"/> <see cref="TimePeriod"/> instance.
        /// </summary>
        public bool StartsAfter(TimePeriod other)
        {
            if (IsValid && other.IsValid && HasStart && other.HasEnd)
            {
                // The comparison is strict, so a period that starts on the same unit in which the
                // other ends does not start after it. Without both a start here and an end there,
                // the result is false.
                return Unit != other.Unit ? start.Start > other.end.End : start.Offset > other.end.Offset;
            }
            return false;
        }

        /// <summary>
        /// Offsets the dates represented by <see langword="this"/> object by the given number of units.
        /// </summary>
        /// <param name="units">Total number of <see cref="Unit"/>s to shift the <see cref="Start"/> and <see cref="End"/> dates by.</param>
        /// <returns>A new <see cref="TimePeriod"/> object with the <see cref="Start"/> and <see cref="End"/> dates shifted by a given number of units.</returns>
        public TimePeriod Shift(int units)
        {
            // Only bounds that are present are shifted, so open ends stay open.
            TimePeriod result = this;
            if (units != 0)
            {
                if (result.HasStart)
                    result.start += units;
                if (result.HasEnd)
                    result.end += units;
            }
            return result;
        }

        /// <summary>
        /// Offsets the dates represented by <see langword="this"/> object by the given number of months.
        /// </summary>
        /// <param name="months">Total number of months to shift the <see cref="Start"/> and <see cref="End"/> dates by.</param>
        /// <returns>A new <see cref="TimePeriod"/> object with the <see cref="Start"/> and <see cref="End"/> dates shifted by a given number of months.</returns>
        public TimePeriod ShiftMonths(int months)
        {
            // Only Day and Month units are handled. Month periods shift by whole units, and Day
            // periods move each bound by calendar months.
            if (Unit != TimeUnit.Day && Unit != TimeUnit.Month)
                throw new NotSupportedException();
            if (Unit == TimeUnit.Month)
                return Shift(months);
            if (months == 0)
                return this;
            return new TimePeriod(TimeUnit.Day, Start?.ShiftMonths(months), End?.ShiftMonths(months));
        }

        public static TimePeriod operator +(TimePeriod x, int y)
        {
            return x.Shift(y);
        }

        public static TimePeriod operator -(TimePeriod x, int y)
        {
            return x.Shift(-y);
        }

        public bool Equals(TimePeriod other)
        {
            return start.Equals(other.start) && end.Equals(other.end);
        }

        public override bool Equals(object obj)
        {
            return obj is TimePeriod && Equals((TimePeriod)obj);
        }

        public override int GetHashCode()
        {
            // Only the start is hashed. Periods that are equal share a start, and periods that
            // differ only in their end collide.
            return start.GetHashCode();
        }

        public override string ToString()
        {
            if (Unit == TimeUnit.None)
                return "(undefined)";
            // A present bound prints with a square bracket and a missing one with a parenthesis,
            // as in "(,x]" for a period with no start.
            return (HasStart ? "[" + start.ToString() : "(") + "," + (HasEnd ? end.ToString() + "]" : ")");
        }

        /// <summary>
        /// Lets a period be tested directly in a condition, meaning IsDefined.
        /// </summary>
        public static implicit operator bool(TimePeriod x)
        {
            return x.IsDefined;
        }

        public static bool operator ==(TimePeriod x, TimePeriod y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(TimePeriod x, TimePeriod y)
        {
            return !x.Equals(y);
        }
        
        private static bool HasValue(TimeFrame field)
        {
            // Offset 0 is the marker for a missing bound, so a frame at offset 0 cannot be stored
            // as a bound.
            return field.Offset != 0;
        }

        private static TimeFrame? GetValue(TimeFrame field)
        {
            return HasValue(field) ? field : (TimeFrame?)null;
        }
    }
    [DebuggerDisplay("{ToString(),nq}")]
    public partial struct SummaryPeriod
    {
        public static readonly SummaryPeriod Undefined;

        private TimeFrame period;
        private TimeUnit detailUnit;
        private TimeFrame start;
        private int length;
        private TimeFrame? breakDate;

        public bool IsDefined
        {
            // Only a zero length is undefined; a negative length marks a total and prints as
            // "(total)".
            get { return length != 0; }
        }

        /// <summary>
        /// The period being summarized.
        /// </summary>
        public TimeFrame Period
        {
            get { return period; }
        }

        /// <summary>
        /// The unit of the detail periods.
        /// </summary>
        public TimeUnit DetailUnit
        {
            get { return detailUnit; }
        }

        /// <summary>
        /// Enumerates the periods and their lengths within <see langword="this"/> summary period.
        /// </summary>
        /// <value>The detail periods.</value>
        public IEnumerable<KeyValuePair<TimeFrame,int>> DetailPeriods
        {
            // A negative length still goes through GetDetailPeriods; only zero yields an empty
            // sequence.
            get { return length == 0 ? Iterators.Empty<KeyValuePair<TimeFrame,int>>() : GetDetailPeriods(); }
        }

        public override string ToString()
        {
            return length <= 0 ? (length < 0 ? "(total)" : "(undefined)") : string.Format("{0}: {1}", period, new TimePeriod(start, length));
        }
    }
}
