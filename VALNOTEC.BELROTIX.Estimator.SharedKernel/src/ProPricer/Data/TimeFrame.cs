using System;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// One unit of time (a year, quarter, month or day), held as its unit and its offset in units
	/// from 1 Jan 0001.
	/// </summary>
	public struct TimeFrame : IEquatable<TimeFrame>, IComparable<TimeFrame>, IComparable
	{
		#region INTERNAL DECLARATIONS

		private uint data;

		/// <summary>
		/// Layout: the low byte is the TimeUnit and the upper 24 bits are the offset. Offsets count
		/// units from 1 Jan 0001 and must stay non-negative and below 2^24 to round-trip.
		/// </summary>
		private static TimeUnit GetUnit(uint data) { return (TimeUnit)(byte)data; }
		private static int GetOffset(uint data) { return (int)(data >> 8); }
		private static uint ToData(int offset, TimeUnit unit) { return (uint)((offset << 8) | (byte)unit); }
		private static uint YearData(DateTime time) { return TimeFrame.ToData(YearOffset(time), TimeUnit.Year); }
		private static uint QuarterData(DateTime time) { return TimeFrame.ToData(QuarterOffset(time), TimeUnit.Quarter); }
		private static uint MonthData(DateTime time) { return TimeFrame.ToData(MonthOffset(time), TimeUnit.Month); }
		private static uint DayData(DateTime time) { return TimeFrame.ToData(DayOffset(time), TimeUnit.Day); }
		/// <summary>
		/// Undefined or unknown units throw ArgumentOutOfRangeException.
		/// </summary>
		private static uint ToData(DateTime time, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Year:
					return YearData(time);
				case TimeUnit.Quarter:
					return QuarterData(time);
				case TimeUnit.Month:
					return MonthData(time);
				case TimeUnit.Day:
					return DayData(time);
				default:
					throw new ArgumentOutOfRangeException(nameof(unit));
			}
		}

		#endregion

		#region CONSTANTS

		public const int MonthsPerYear = 12;
		public const int MonthsPerQuarter = 3;
		public const int QuartersPerYear = 4;
		/// <summary>
		/// MaxYear must stay declared above MaxUnits: static initializers run in text order, and
		/// GetMaxUnits reads it.
		/// </summary>
		public static readonly int MaxYear = DateTime.MaxValue.Year;
		private static readonly int[] MaxUnits = GetMaxUnits();
		/// <summary>
		/// Upper offset bounds per unit, indexed by (byte)unit - 1, in the TimeUnit order Year,
		/// Quarter, Month, Day.
		/// </summary>
		private static int[] GetMaxUnits()
		{
			return new int[]
			{
				1 + MaxYear,
				4 * (1 + MaxYear),
				MonthsPerYear * (1 + MaxYear),
				1 + (int)(DateTime.MaxValue.Ticks / TimeSpan.TicksPerDay)
			};
		}

		#endregion

		#region CONSTRUCTORS

		private TimeFrame(uint data) { this.data = data; }
		public TimeFrame(DateTime time) : this(time, TimeUnit.Day) { }
		public TimeFrame(DateTime time, TimeUnit unit) : this(ToData(time, unit)) { }

		#endregion

		#region STATIC FACTORY METHODS

		/// <summary>
		/// Undefined is the default value with unit 0. Default(unit) instead gives offset 0 of that
		/// unit, which a period reads as a missing bound.
		/// </summary>
		public static readonly TimeFrame Undefined = new TimeFrame();
		public static TimeFrame Default(TimeUnit unit)
		{
			if (unit == TimeUnit.Undefined)
				return TimeFrame.Undefined;
			EnsureValidUnit(unit);
			return new TimeFrame(ToData(0, unit));
		}

		#endregion

		#region PROPERTIES

		public TimeUnit Unit { get { return GetUnit(data); } }
		public int Offset { get { return GetOffset(data); } }
		public DateTime Start { get { return StartDate(Offset, Unit); } }
		public DateTime End { get { return EndDate(Offset, Unit); } }
		public TimeFrame StartUnit(TimeUnit unit) { return Unit == unit ? this : new TimeFrame(Start, unit); }
		public TimeFrame EndUnit(TimeUnit unit) { return Unit == unit ? this : new TimeFrame(End, unit); }
		public DateTime Value { get { return Start; } }
		/// <summary>
		/// Year works for every unit, Month for month and day frames, Day only for day frames. Any
		/// other combination throws NotSupportedException.
		/// </summary>
		public int Year { get { return YearValue(YearOffset(Offset, Unit)); } }
		public int Month { get { return Unit != TimeUnit.Month ? DateValue(Offset, Unit).Month : TimeFrame.MonthValue(Offset); } }
		public int Day { get { return DateValue(Offset, Unit).Day; } }

		#endregion

		#region PUBLIC METHODS

		public TimeFrame Shift(int units)
		{
			return units == 0 ? this : ShiftCore(units);
		}
		private TimeFrame ShiftCore(int units)
		{
			var offset = Offset;
			// Written as comparisons so offset + units is never computed before the bounds test
			// and cannot wrap. Throws OverflowException if the result would be negative or reach
			// MaxUnits for this unit.
			if (units <= 0 ? -offset > units : offset >= MaxUnits[(byte)Unit - 1] - units)
				throw new OverflowException();
			return new TimeFrame(ToData(offset + units, Unit));
		}
		/// <summary>
		/// Units must match. The result is value's offset minus this one, so from 01/2024 to
		/// 03/2024 gives 2.
		/// </summary>
		public int OffsetOf(TimeFrame value)
		{
			if (Unit != value.Unit)
				throw new NotSupportedException();
			return value.Offset - Offset;
		}
		/// <summary>
		/// True when this frame is coarser or equal and contains other.
		/// </summary>
		public bool Includes(TimeFrame other) { return (byte)Unit <= (byte)other.Unit && Offset == other.ComponentOffset(Unit); }

		#endregion

		#region OVERRIDES and INTERFACES

		public bool Equals(TimeFrame other) { return data == other.data; }
		public override bool Equals(object obj) { return obj is TimeFrame && Equals((TimeFrame)obj); }
		public override int GetHashCode() { return Offset; }
		/// <summary>
		/// Same-unit frames compare by packed data, which orders by offset. Mixed units compare by
		/// first day.
		/// </summary>
		public int CompareTo(TimeFrame other) { return Unit == other.Unit ? data.CompareTo(other.data) : FirstDayOffset(Offset, Unit).CompareTo(FirstDayOffset(other.Offset, other.Unit)); }
		int IComparable.CompareTo(object obj) { if (obj == null) return 1; return CompareTo((TimeFrame)obj); }
		public override string ToString()
		{
			switch (Unit)
			{
				case TimeUnit.Undefined: return null;
				case TimeUnit.Year: return Year.ToString("d4");
				case TimeUnit.Quarter: return "Q" + (1 + Offset % QuartersPerYear).ToString() + Start.ToString("/yyyy");
				case TimeUnit.Month: return Start.ToString("MM/yyyy");
				case TimeUnit.Day: return Start.ToShortDateString();
				default: throw new NotSupportedException();
			}
		}

		#endregion

		#region CONVERSION METHODS

		/// <summary>
		/// A frame converts to its own unit or to a coarser one (the frame that contains it).
		/// </summary>
		public bool CanConvertTo(TimeUnit unit) { return unit == Unit || unit != TimeUnit.Undefined && unit < Unit; }
		public TimeFrame ConvertTo(TimeUnit unit)
		{
			if (Unit == unit)
				return this;
			if (!CanConvertTo(unit))
				throw new InvalidCastException();
			return new TimeFrame(ToData(this.ComponentOffset(unit), unit));
		}
		public TimePeriod ToPeriod()
		{
			// Undefined maps to TimePeriod.Undefined; any other frame becomes a period of one
			// unit.
			if (Unit == TimeUnit.Undefined)
				return TimePeriod.Undefined;
			return new TimePeriod(this, 1);
		}
		public TimePeriod ToPeriod(TimeUnit unit)
		{
			return new TimePeriod(unit, new TimeFrame?(this), new TimeFrame?(this));
		}

		#endregion

		#region OPERATORS

		public static bool operator ==(TimeFrame? x, TimeFrame? y) { return Nullable.Equals(x, y); }
		public static bool operator !=(TimeFrame? x, TimeFrame? y) { return !Nullable.Equals(x, y); }
		public static bool operator >(TimeFrame? x, TimeFrame? y) { return Nullable.Compare(x, y) > 0; }
		public static bool operator >=(TimeFrame? x, TimeFrame? y) { return Nullable.Compare(x, y) >= 0; }
		public static bool operator <(TimeFrame? x, TimeFrame? y) { return Nullable.Compare(x, y) < 0; }
		public static bool operator <=(TimeFrame? x, TimeFrame? y) { return Nullable.Compare(x, y) <= 0; }

		public static implicit operator DateTime(TimeFrame value) { return value.Value; }
		/// <summary>
		/// The time of day is dropped: a DateTime becomes its day frame.
		/// </summary>
		public static implicit operator TimeFrame(DateTime value) { return new TimeFrame(value, TimeUnit.Day); }

		public static TimeFrame operator +(TimeFrame x, int y) { return x.Shift(y); }
		public static TimeFrame operator ++(TimeFrame x) { return x.Shift(1); }
		public static TimeFrame operator -(TimeFrame x, int y) { return x.Shift(-y); }
		public static TimeFrame operator --(TimeFrame x) { return x.Shift(-1); }
		public static int operator -(TimeFrame x, TimeFrame y) { return y.OffsetOf(x); }

		#endregion

		#region PRIVATE

		/// <summary>
		/// Valid units are Year through Day; Undefined is rejected.
		/// </summary>
		internal static void EnsureValidUnit(TimeUnit unit) { if (unit < TimeUnit.Year || unit > TimeUnit.Day) throw new ArgumentOutOfRangeException(nameof(unit)); }

		private static DateTime DateValue(int offset, TimeUnit unit)
		{
			if (unit == TimeUnit.Day)
				return DateValue(offset);
			throw new NotSupportedException();
		}
		private static DateTime StartDate(int offset, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Year:
					return new DateTime(YearValue(offset), 1, 1);
				case TimeUnit.Quarter:
					// Q2/2024 has offset 8093: year 8093 / 4 + 1 = 2024, quarter 1 + 8093 % 4 = 2.
					return new DateTime(YearValue(offset / TimeFrame.QuartersPerYear), 1 + 3 * (offset % TimeFrame.QuartersPerYear), 1);
				case TimeUnit.Month:
					return new DateTime(YearValue(offset / TimeFrame.MonthsPerYear), MonthValue(offset), 1);
				case TimeUnit.Day:
					return DateValue(offset);
				default: throw new NotSupportedException();
			}
		}
		private static DateTime EndDate(int offset, TimeUnit unit)
		{
			if (unit == TimeUnit.Day)
				return DateValue(offset);
			// The start of the next unit minus one day, so Q2/2024 ends on 30 Jun 2024.
			return StartDate(offset + 1, unit).AddTicks(-TimeSpan.TicksPerDay);
		}
		/// <summary>
		/// Day index of the frame's first day, used to order frames of different units.
		/// </summary>
		private static int FirstDayOffset(int offset, TimeUnit unit)
		{
			return unit == TimeUnit.Day ? offset : DayOffset(StartDate(offset, unit));
		}
		private static int YearOffset(int offset, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Year:
					return offset;
				case TimeUnit.Quarter:
					return offset / TimeFrame.QuartersPerYear;
				case TimeUnit.Month:
					return offset / TimeFrame.MonthsPerYear;
				case TimeUnit.Day:
					return YearOffset(DateValue(offset));
				default: throw new NotSupportedException();
			}
		}
		private static int QuarterOffset(int offset, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Quarter:
					return offset;
				case TimeUnit.Month:
					return offset / TimeFrame.MonthsPerQuarter;
				case TimeUnit.Day:
					return QuarterOffset(DateValue(offset));
				default: throw new NotSupportedException();
			}
		}
		private static int MonthOffset(int offset, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Month:
					return offset;
				case TimeUnit.Day:
					return MonthOffset(DateValue(offset));
				default: throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Only equal or coarser components are supported; a finer one throws
		/// NotSupportedException.
		/// </summary>
		private int ComponentOffset(TimeUnit component)
		{
			switch (component)
			{
				case TimeUnit.Year: return YearOffset(Offset, Unit);
				case TimeUnit.Quarter: return QuarterOffset(Offset, Unit);
				case TimeUnit.Month: return MonthOffset(Offset, Unit);
				case TimeUnit.Day: if (Unit == TimeUnit.Day) return Offset; throw new NotSupportedException();
				default: throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Day offsets count whole days since 1 Jan 0001, the zero of DateTime ticks.
		/// </summary>
		private static DateTime DateValue(int dayOffset) { return new DateTime(dayOffset * TimeSpan.TicksPerDay); }
		private static int DayOffset(DateTime time) { return (int)(time.Ticks / TimeSpan.TicksPerDay); }
		private static int MonthOffset(DateTime time) { return TimeFrame.MonthsPerYear * (time.Year - 1) + time.Month - 1; }
		private static int MonthValue(int offset) { return 1 + offset % TimeFrame.MonthsPerYear; }
		private static int QuarterOffset(DateTime time) { return TimeFrame.QuartersPerYear * (time.Year - 1) + (time.Month - 1) / TimeFrame.MonthsPerQuarter; }
		private static int YearOffset(DateTime time) { return time.Year - 1; }
		private static int YearValue(int offset) { return offset + 1; }

		#endregion
	}
}
