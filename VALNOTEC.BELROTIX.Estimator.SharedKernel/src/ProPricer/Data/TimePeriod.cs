using System;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Represents a period in time defined by a start and end time frame of one unit.
	/// </summary>
	public struct TimePeriod : IEquatable<TimePeriod>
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
			// The unit is read from the start frame alone, so the start frame carries the
			// period's unit even when it holds no start.
			get { return start.Unit; }
		}

		public bool HasStart
		{
			get { return HasValue(start); }
		}

		public bool HasEnd
		{
			get { return HasValue(end); }
		}

		/// <summary>
		/// Gets a value indicating whether <see langword="this"/> is not equal to <see cref="TimePeriod.Undefined"/>.
		/// </summary>
		public bool IsDefined
		{
			get { return Unit != TimeUnit.None; }
		}

		/// <summary>
		/// A defined period whose start, when both bounds are present, is not after its end.
		/// </summary>
		public bool IsValid
		{
			get { return IsDefined && (!HasStart || !HasEnd || start.Offset <= end.Offset); }
		}

		/// <summary>
		/// Gets a value indicating whether the period is valid and bounded on both sides.
		/// </summary>
		public bool HasDuration
		{
			get { return IsValid && HasStart && HasEnd; }
		}

		/// <summary>
		/// The number of units from start to end, both included; 0 for a period without a duration.
		/// </summary>
		public int Duration
		{
			get { return HasDuration ? end.Offset - start.Offset + 1 : 0; }
		}

		public TimeFrame? Start
		{
			get { return GetValue(start); }
		}

		public TimeFrame? End
		{
			get { return GetValue(end); }
		}

		/// <summary>
		/// Returns a copy of <see langword="this"/> instance with the <see cref="Start"/> and <see cref="End"/> dates
		/// represented in a different <see cref="TimeUnit"/>.
		/// </summary>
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
				// the new period spans the whole original range.
				TimeFrame s = HasStart ? new TimeFrame(start.Start, unit) : TimeFrame.Default(unit);
				TimeFrame e = HasEnd ? new TimeFrame(end.End, unit) : TimeFrame.Default(unit);
				return new TimePeriod(s, e);
			}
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
		/// The part of <see langword="this"/> period that lies within <paramref name="other"/>, in the unit of
		/// <see langword="this"/> period; <see cref="Undefined"/> when they do not overlap.
		/// </summary>
		public TimePeriod Intersect(TimePeriod other)
		{
			if (!IsDefined || !other.IsDefined)
				return Undefined;
			TimePeriod result = Constrain(this, other);
			return result.IsValid ? result : Undefined;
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
		/// Offsets the dates represented by <see langword="this"/> object by the given number of units.
		/// </summary>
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
			// Only the start is hashed; periods that differ only in their end collide.
			return start.GetHashCode();
		}

		public override string ToString()
		{
			if (Unit == TimeUnit.None)
				return "(undefined)";
			return (HasStart ? "[" + start.ToString() : "(") + "," + (HasEnd ? end.ToString() + "]" : ")");
		}

		public static bool operator ==(TimePeriod x, TimePeriod y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(TimePeriod x, TimePeriod y)
		{
			return !x.Equals(y);
		}

		/// <summary>
		/// The bounds of <paramref name="target"/> cut to those of <paramref name="constraint"/>, in the unit of
		/// <paramref name="target"/>. A missing bound on either side places no limit on that side.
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

		/// <summary>
		/// The start frame in the given unit: the unit's frame holding the first date of
		/// <paramref name="start"/>, or a missing bound of that unit.
		/// </summary>
		private static TimeFrame GetStart(TimeFrame? start, TimeUnit unit)
		{
			return start.HasValue ? start.Value.StartUnit(unit) : TimeFrame.Default(unit);
		}

		/// <summary>
		/// The end frame in the given unit: the unit's frame holding the last date of
		/// <paramref name="end"/>, or a missing bound of that unit.
		/// </summary>
		private static TimeFrame GetEnd(TimeFrame? end, TimeUnit unit)
		{
			return end.HasValue ? end.Value.EndUnit(unit) : TimeFrame.Default(unit);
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
}
