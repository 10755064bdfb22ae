/*
 * Supplies the time arithmetic used by pricing data. TimeFrame packs a calendar unit (year,
 * quarter, month or day) and a zero-based count of such units from the start of year 1 into one
 * uint. Dates, components, shifts, conversions and ordering are all derived from that pair.
 * TimescaleInfo pairs a period unit with a fiscal year setting and maps TimePeriod values into and
 * out of that timescale by passing through months and shifting by the fiscal offset. The provider
 * classes hand out one cached IMapper per type that reads Name, Description, Code or Timescale,
 * and IdAttribute lets enum members carry a fixed GUID.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.ProPricer.Data
{
    #region INFRASTRUCTURE EXTENSIONS

    /// <summary>
    /// Holds a GUID parsed from the string argument when the attribute is instantiated, which is
    /// where a malformed string raises FormatException from the Guid constructor;
    /// SystemResourceSummary reads it to give each enum key a fixed id.
    /// </summary>
    internal sealed class IdAttribute : Attribute
    {
        public IdAttribute(string value)
        {
            Value = new Guid(value);
        }
        public Guid Value { get; private set; }
    }

    #endregion

    #region GENERAL EXTENSIONS

    public static class NameProvider
    {
        /// <summary>
        /// Returns the single NameExtractor&lt;T&gt; for this T; because the nested class is
        /// generic, each closed type gets its own static Instance, so no mapper is allocated per
        /// call.
        /// </summary>
        public static IMapper<T, string> GetExtractor<T>() where T : INameProvider
        {
            return NameExtractor<T>.Instance;
        }
        /// <summary>
        /// The private constructor leaves Instance as the only object of this type, so callers can
        /// compare extractors by reference.
        /// </summary>
        private sealed class NameExtractor<T> : IMapper<T, string> where T : INameProvider
        {
            private NameExtractor() { }
            public string Map(T source) { return source.Name; }
            public static readonly NameExtractor<T> Instance = new NameExtractor<T>();
        }
    }

    public static class DescriptionProvider
    {
        /// <summary>
        /// Same cached-singleton pattern as NameProvider, reading Description instead of Name.
        /// </summary>
        public static IMapper<T, string> GetExtractor<T>() where T : IDescriptionProvider
        {
            return DescriptionExtractor<T>.Instance;
        }
        private sealed class DescriptionExtractor<T> : IMapper<T, string> where T : IDescriptionProvider
        {
            private DescriptionExtractor() { }
            public string Map(T source) { return source.Description; }
            public static readonly DescriptionExtractor<T> Instance = new DescriptionExtractor<T>();
        }
    }

    public static class CodeProvider
    {
        /// <summary>
        /// Same cached-singleton pattern as NameProvider, reading Code.
        /// </summary>
        public static IMapper<T, string> GetExtractor<T>() where T : ICodeProvider
        {
            return CodeExtractor<T>.Instance;
        }
        private sealed class CodeExtractor<T> : IMapper<T, string> where T : ICodeProvider
        {
            private CodeExtractor() { }
            public string Map(T source) { return source.Code; }
            public static readonly CodeExtractor<T> Instance = new CodeExtractor<T>();
        }
    }

    public static class TimescaleProvider
    {
        /// <summary>
        /// Same cached-singleton pattern, but the mapper yields the TimeUnit from Timescale instead
        /// of a string.
        /// </summary>
        public static IMapper<T, TimeUnit> GetExtractor<T>() where T : ITimescaleProvider
        {
            return TimescaleExtractor<T>.Instance;
        }
        private sealed class TimescaleExtractor<T> : IMapper<T, TimeUnit> where T : ITimescaleProvider
        {
            private TimescaleExtractor() { }
            public TimeUnit Map(T source) { return source.Timescale; }
            public static readonly TimescaleExtractor<T> Instance = new TimescaleExtractor<T>();
        }
    }

    #endregion

    #region TIMESCALE TYPES

    /// <summary>
    /// Immutable pair of fiscal start month and definition; Offset derives the month shift from
    /// both through DataExtensions.GetMonthOffset, and TimescaleInfo applies it only for fiscal
    /// period units.
    /// </summary>
    public struct FiscalYearInfo
    {
        /// <summary>
        /// StartMonth is stored as given, with no range check here; the definition defaults to
        /// FirstMonth.
        /// </summary>
        internal FiscalYearInfo(byte startMonth, FiscalYearDefinition definition = FiscalYearDefinition.FirstMonth)
        {
            StartMonth = startMonth;
            Definition = definition;
        }
        public byte StartMonth { get; }
        public FiscalYearDefinition Definition { get; }
        public int Offset
        {
            get
            {
                return DataExtensions.GetMonthOffset(Definition, StartMonth);
            }
        }
    }

    /// <summary>
    /// Immutable; the With... methods return modified copies instead of changing this value, and
    /// Convert and ConvertBack are meant to be inverses around the same fiscal offset.
    /// </summary>
    public struct TimescaleInfo
    {
        private PeriodUnit periodUnit;
        private FiscalYearInfo fiscalYear;
        internal TimescaleInfo(PeriodUnit periodUnit, byte fiscalYearStartMonth, FiscalYearDefinition fiscalYearDefinition)
        {
            this.periodUnit = periodUnit;
            this.fiscalYear = new FiscalYearInfo(fiscalYearStartMonth, fiscalYearDefinition);
        }
        public PeriodUnit PeriodUnit { get { return periodUnit; } }
        public TimeUnit Unit { get { return periodUnit.Unit(); } }
        public bool IsFiscal { get { return periodUnit.IsFiscal(); } }
        /// <summary>
        /// Zero for non-fiscal units, so Convert and ConvertBack then reduce to plain unit
        /// conversion through months.
        /// </summary>
        public int FiscalOffset
        {
            get
            {
                if (!IsFiscal)
                    return 0;
                return fiscalYear.Offset;
            }
        }
        public FiscalYearInfo FiscalYear { get { return fiscalYear; } }
        internal TimescaleInfo WithPeriodUnit(PeriodUnit value) { return new TimescaleInfo(value, fiscalYear.StartMonth, fiscalYear.Definition); }
        internal TimescaleInfo WithFiscalYearStartMonth(byte value) { return new TimescaleInfo(periodUnit, value, fiscalYear.Definition); }
        internal TimescaleInfo WithFiscalYearDefinition(FiscalYearDefinition value) { return new TimescaleInfo(periodUnit, fiscalYear.StartMonth, value); }
        /// <summary>
        /// Maps a date straight to the frame of Unit that contains it; no fiscal offset is applied
        /// here, unlike Convert(TimePeriod).
        /// </summary>
        public TimeFrame Convert(DateTime period) { return period.ToTimeFrame(Unit); }
        /// <summary>
        /// The period must be convertible to months, otherwise InvalidOperationException. It is
        /// expressed in months, shifted forward by FiscalOffset, then converted to this timescale's
        /// Unit.
        /// </summary>
        public TimePeriod Convert(TimePeriod period)
        {
            Ensure(period.Unit.CanConvertTo(TimeUnit.Month));
            var result = period.ConvertTo(TimeUnit.Month);
            result = result.Shift(FiscalOffset);
            return result.ConvertTo(Unit);
        }
        /// <summary>
        /// Inverse of Convert: the input must already be in Unit. It goes back to months, is
        /// shifted by -FiscalOffset and converted to the constraining period's unit, and is then
        /// passed through Intersect with the constraining period when that period is valid.
        /// </summary>
        public TimePeriod ConvertBack(TimePeriod timescaledPeriod, TimePeriod constrainingPeriod)
        {
            Ensure(timescaledPeriod.Unit == Unit);
            Ensure(constrainingPeriod.Unit.CanConvertTo(TimeUnit.Month));
            TimePeriod result;
            var monthPeriod = timescaledPeriod.ConvertTo(TimeUnit.Month);
            monthPeriod = monthPeriod.Shift(-FiscalOffset);
            result = monthPeriod.ConvertTo(constrainingPeriod.Unit);
            if (constrainingPeriod.IsValid)
                result = constrainingPeriod.Intersect(result);
            return result;
        }
        /// <summary>
        /// Unmet preconditions of Convert and ConvertBack surface as InvalidOperationException with
        /// no message.
        /// </summary>
        private static void Ensure(bool condition) { if (!condition) throw new InvalidOperationException(); }
    }

    /// <summary>
    /// Equality compares the packed value, so a year frame and the day frame of its first day are
    /// unequal, even though CompareTo ranks them equal. default(TimeFrame) is Undefined.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    [Serializable]
    public struct TimeFrame : IEquatable<TimeFrame>, IComparable<TimeFrame>, IComparable
    {
        #region INTERNAL DECLARATIONS

        /// <summary>
        /// The low byte holds the TimeUnit and the upper 24 bits hold the offset in that unit; the
        /// largest bound, about 3.65 million days, fits in 24 bits. A zero value means Undefined.
        /// </summary>
        private uint data;

        private static TimeUnit GetUnit(uint data) { return (TimeUnit)(byte)data; }
        /// <summary>
        /// Shifting the unsigned value keeps every decoded offset non-negative.
        /// </summary>
        private static int GetOffset(uint data) { return (int)(data >> 8); }
        /// <summary>
        /// Example: 03/2024 has month offset 12*2023+2 = 24278, stored as 24278 shifted left 8 bits
        /// OR'ed with the month unit byte.
        /// </summary>
        private static uint ToData(int offset, TimeUnit unit) { return (uint)(((int)offset << 8) | (byte)unit); }
        private static uint YearData(int year) { return TimeFrame.ToData(YearOffset(year), TimeUnit.Year); }
        private static uint YearData(DateTime time) { return TimeFrame.YearData(time.Year); }
        private static uint QuarterData(int year, int quarter) { return TimeFrame.ToData(QuarterOffset(year, quarter), TimeUnit.Quarter); }
        private static uint QuarterData(DateTime time) { return TimeFrame.QuarterData(time.Year, MonthQuarter(time.Month)); }
        private static uint MonthData(int year, int month) { return TimeFrame.ToData(MonthOffset(year, month), TimeUnit.Month); }
        private static uint MonthData(DateTime time) { return TimeFrame.MonthData(time.Year, time.Month); }
        private static uint DayData(int year, int month, int day) { return TimeFrame.DayData(new DateTime(year, month, day)); }
        private static uint DayData(DateTime time) { return TimeFrame.ToData(DayOffset(time), TimeUnit.Day); }
        /// <summary>
        /// Dispatches to the per-unit encoder; any unit other than Year, Quarter, Month or Day
        /// throws ArgumentOutOfRangeException.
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

        public const TimeUnit MostDetailedUnit = TimeUnit.Day;
        public const int MonthsPerYear = 12;
        public const int MonthsPerQuarter = 3;
        public const int QuartersPerYear = 4;
        public static readonly int MaxYear = DateTime.MaxValue.Year;
        /// <summary>
        /// Upper bounds checked by ShiftCore, indexed by the unit's byte value minus one, so the
        /// entries run Year, Quarter, Month, Day: 10000, 40000, 120000, and 1 +
        /// DateTime.MaxValue.Ticks / TicksPerDay = 3652059.
        /// </summary>
        private static readonly int[] MaxUnits = GetMaxUnits();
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

        #region PUBLIC CONSTRUCTORS

        private TimeFrame(uint data) { this.data = data; }
        /// <summary>
        /// Defaults to day precision; the time of day is dropped because DayOffset divides ticks by
        /// whole days.
        /// </summary>
        public TimeFrame(DateTime time) : this(time, TimeUnit.Day) { }
        public TimeFrame(DateTime time, TimeUnit unit) : this(ToData(time, unit)) { }

        #endregion

        #region STATIC FACTORY METHODS

        /// <summary>
        /// Zero data, identical to default(TimeFrame), with a unit byte of 0.
        /// </summary>
        public static readonly TimeFrame Undefined = new TimeFrame();
        public static TimeFrame FromYear(int year)
        {
            EnsureValidYear(year);
            return new TimeFrame(YearData(year));
        }
        public static TimeFrame FromQuarter(int year, int quarter)
        {
            EnsureValidYear(year);
            EnsureValidQuarter(quarter);
            return new TimeFrame(QuarterData(year, quarter));
        }
        public static TimeFrame FromMonth(int year, int month)
        {
            EnsureValidYear(year);
            EnsureValidMonth(month);
            return new TimeFrame(MonthData(year, month));
        }
        /// <summary>
        /// Has no checks of its own: the DateTime constructor rejects impossible dates such as
        /// 2023-02-29 with ArgumentOutOfRangeException.
        /// </summary>
        public static TimeFrame FromDay(int year, int month, int day)
        {
            return new TimeFrame(DayData(year, month, day));
        }
        /// <summary>
        /// Offset 0 is the first year, quarter, month or day of year 1. A zero unit byte returns
        /// Undefined instead of throwing.
        /// </summary>
        public static TimeFrame Default(TimeUnit unit)
        {
            if ((byte)unit == 0)
                return TimeFrame.Undefined;
            EnsureValidUnit(unit);
            return new TimeFrame(ToData(0, unit));
        }

        #endregion

        #region PROPERTIES

        public TimeUnit Unit { get { return GetUnit(data); } }
        public int Offset { get { return GetOffset(data); } }
        /// <summary>
        /// Start and End are midnight dates; End is the last day inside the frame, not the start of
        /// the next frame.
        /// </summary>
        public DateTime Start { get { return StartDate(Offset, Unit); } }
        public DateTime End { get { return EndDate(Offset, Unit); } }
        public TimeFrame StartYear { get { return StartUnit(TimeUnit.Year); } }
        public TimeFrame EndYear { get { return EndUnit(TimeUnit.Year); } }
        public TimeFrame StartQuarter { get { return StartUnit(TimeUnit.Quarter); } }
        public TimeFrame EndQuarter { get { return EndUnit(TimeUnit.Quarter); } }
        public TimeFrame StartMonth { get { return StartUnit(TimeUnit.Month); } }
        public TimeFrame EndMonth { get { return EndUnit(TimeUnit.Month); } }
        public TimeFrame StartDay { get { return StartUnit(TimeUnit.Day); } }
        public TimeFrame EndDay { get { return EndUnit(TimeUnit.Day); } }
        /// <summary>
        /// Returns the frame of the given unit that contains Start or End. Example: for Q2/2024,
        /// StartMonth is 04/2024 and EndMonth is 06/2024.
        /// </summary>
        public TimeFrame StartUnit(TimeUnit unit) { return Unit == unit ? this : new TimeFrame(Start, unit); }
        public TimeFrame EndUnit(TimeUnit unit) { return Unit == unit ? this : new TimeFrame(End, unit); }
        public DateTime Value { get { return Start; } }
        /// <summary>
        /// Year works for every defined unit. Quarter and Month throw NotSupportedException on
        /// coarser frames, and Day and Date work only on day frames, because each falls back to
        /// DateValue, which handles days alone.
        /// </summary>
        public int Year { get { return YearValue(Offset, Unit); } }
        public int Quarter { get { return QuarterValue(Offset, Unit); } }
        public int Month { get { return MonthValue(Offset, Unit); } }
        public int Day { get { return DayValue(Offset, Unit); } }
        public DateTime Date { get { return DateValue(Offset, Unit); } }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// A zero shift returns this without the range check; any other count goes through
        /// ShiftCore.
        /// </summary>
        public TimeFrame Shift(int units)
        {
            return units == 0 ? this : ShiftCore(units);
        }
        /// <summary>
        /// Only day and month frames are supported, and month frames shift directly. A day frame
        /// always lands inside the shifted month: since (Day - 1) / (days in month) &lt; 1, the rounded offset
        /// stays below that month's length.
        /// </summary>
        public TimeFrame ShiftMonths(int months)
        {
            if (Unit != TimeUnit.Day && Unit != TimeUnit.Month)
                throw new NotSupportedException();
            if (Unit == TimeUnit.Month)
                return this.Shift(months);
            // get a month unit frame
            var outerFrame = this.ConvertTo(TimeUnit.Month);
            // perform the shift
            var shiftedFrame = outerFrame.Shift(months);
            // offset the original day by the relative change in days
            var offset = (int)Math.Round((double)(Day - 1) * shiftedFrame.End.Day / (outerFrame.End.Day));
            // Scales the zero-based day position by the ratio of month lengths, rounding midpoints
            // to even. Example: Jan 31 shifted one month into a 28-day February gives
            // round(30*28/31) = round(27.10) = 27, so Feb 28. Jan 15 gives round(12.65) = 13, so
            // Feb 14.
            return new TimeFrame(shiftedFrame.Start, TimeUnit.Day).Shift(offset);
        }
        private TimeFrame ShiftCore(int units)
        {
            var offset = Offset;
            // Throws when offset + units would drop below 0 or reach the unit's MaxUnits entry;
            // both tests are rearranged so the sum itself is not formed. Example: day offset 5
            // shifted by -6 gives -5 > -6, so it throws.
            if (units <= 0 ? -offset > units : offset >= MaxUnits[(byte)Unit - 1] - units)
                throw new OverflowException();
            return new TimeFrame(ToData(offset + units, Unit));
        }
        /// <summary>
        /// Counts the units from this frame to value, positive when value is later. Frames of
        /// different units throw NotSupportedException; the frame subtraction operator relies on
        /// this.
        /// </summary>
        public int OffsetOf(TimeFrame value)
        {
            if (Unit != value.Unit)
                throw new NotSupportedException();
            return value.Offset - Offset;
        }
        /// <summary>
        /// True when this frame is of the same or a coarser unit and other's offset, re-expressed
        /// in this unit, equals this offset. Example: year 2024 (offset 2023) includes 03/2024,
        /// because 24278 / 12 = 2023.
        /// </summary>
        public bool Includes(TimeFrame other) { return (byte)Unit <= (byte)other.Unit && Offset == other.ComponentOffset(Unit); }

        #endregion

        #region OVERRIDES and INTERFACES

        public bool Equals(TimeFrame other) { return data == other.data; }
        public override bool Equals(object obj) { return obj is TimeFrame && Equals((TimeFrame)obj); }
        /// <summary>
        /// Uses only the offset, so frames of different units with equal offsets share a hash; this
        /// stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() { return Offset; }
        /// <summary>
        /// Same units compare the packed value, which orders by offset because the unit byte is
        /// identical. Mixed units compare the day offsets of their first days, so 2024 and 01/2024
        /// rank equal. A mixed comparison involving Undefined throws NotSupportedException from
        /// FirstDayOffset.
        /// </summary>
        public int CompareTo(TimeFrame other) { return Unit == other.Unit ? data.CompareTo(other.data) : FirstDayOffset(Offset, Unit).CompareTo(FirstDayOffset(other.Offset, other.Unit)); }
        /// <summary>
        /// A non-null object that is not a TimeFrame throws InvalidCastException from the unboxing.
        /// </summary>
        int IComparable.CompareTo(object obj) { if (obj == null) return 1; return CompareTo((TimeFrame)obj); }
        /// <summary>
        /// Undefined yields null. The '/' in the custom formats is the culture's date separator,
        /// and ToShortDateString also follows the current culture, so the text varies by culture.
        /// </summary>
        public override string ToString()
        {
            switch (Unit)
            {
                case TimeUnit.Undefined: return null;
                case TimeUnit.Year: return Year.ToString("d4");
                case TimeUnit.Quarter: return "Q" + Quarter.ToString() + Start.ToString("/yyyy");
                case TimeUnit.Month: return Start.ToString("MM/yyyy");
                case TimeUnit.Day: return Start.ToShortDateString();
                default: throw new NotSupportedException();
            }
        }

        #endregion

        #region CONVERSION METHODS

        public bool CanConvertTo(TimeUnit unit) { return Unit.CanConvertTo(unit); }
        /// <summary>
        /// Non-throwing form of ConvertTo; on failure value is default, which is Undefined.
        /// </summary>
        public bool TryConvertTo(TimeUnit unit, out TimeFrame value)
        {
            if (Unit == unit)
            {
                value = this;
                return true;
            }
            if (!CanConvertTo(unit))
            {
                value = default;
                return false;
            }
            value = ConvertToCore(unit);
            return true;
        }
        /// <summary>
        /// The same unit returns this. Otherwise CanConvertTo gates the call and ComponentOffset
        /// re-derives the offset. Example: day 2024-05-17 converted to quarter gives
        /// QuarterOffset(2024, 2) = 4*2023+1 = 8093.
        /// </summary>
        public TimeFrame ConvertTo(TimeUnit unit)
        {
            if (Unit == unit)
                return this;
            if (!CanConvertTo(unit))
                throw new InvalidCastException();
            return ConvertToCore(unit);
        }
        private TimeFrame ConvertToCore(TimeUnit unit) { return new TimeFrame(ToData(this.ComponentOffset(unit), unit)); }
        /// <summary>
        /// An Undefined frame maps to TimePeriod.Undefined; any other frame builds a TimePeriod
        /// from itself and the count 1.
        /// </summary>
        public TimePeriod ToPeriod()
        {
            if ((byte)Unit == 0)
                return TimePeriod.Undefined;
            return new TimePeriod(this, 1);
        }
        public TimePeriod ToPeriod(TimeUnit unit)
        {
            return new TimePeriod(unit, new TimeFrame?(this), new TimeFrame?(this));
        }

        #endregion

        #region CAST METHODS

        /// <summary>
        /// Null throws InvalidCastException and a boxed TimeFrame is returned as is. Anything else
        /// must unbox as DateTime, otherwise InvalidCastException, and becomes a day frame.
        /// </summary>
        public static TimeFrame FromObject(object value)
        {
            if (value == null) throw new InvalidCastException();
            if (value is TimeFrame) return (TimeFrame)value;
            return new TimeFrame((DateTime)value);
        }
        /// <summary>
        /// Validates the unit before looking at value, then converts a boxed TimeFrame to that unit
        /// or builds a frame of that unit from a DateTime.
        /// </summary>
        public static TimeFrame FromObject(object value, TimeUnit unit)
        {
            EnsureValidUnit(unit);
            if (value == null) throw new InvalidCastException();
            if (value is TimeFrame) return ((TimeFrame)value).ConvertTo(unit);
            return new TimeFrame((DateTime)value, unit);
        }

        #endregion

        #region COMPARISON OPERATORS

        /// <summary>
        /// Operands are lifted to TimeFrame? and all equality and ordering is delegated to
        /// NullableComparer.
        /// </summary>
        public static bool operator ==(TimeFrame? x, TimeFrame? y) { return NullableComparer.Equals(x, y); }
        public static bool operator !=(TimeFrame? x, TimeFrame? y) { return !NullableComparer.Equals(x, y); }
        public static bool operator >(TimeFrame? x, TimeFrame? y) { return NullableComparer.Compare(x, y) > 0; }
        public static bool operator >=(TimeFrame? x, TimeFrame? y) { return NullableComparer.Compare(x, y) >= 0; }
        public static bool operator <(TimeFrame? x, TimeFrame? y) { return NullableComparer.Compare(x, y) < 0; }
        public static bool operator <=(TimeFrame? x, TimeFrame? y) { return NullableComparer.Compare(x, y) <= 0; }

        #endregion

        #region DATETIME CONVERSION OPERATORS

        /// <summary>
        /// Converting to DateTime yields Start, so a month frame becomes the first of its month;
        /// converting from DateTime always produces a day frame.
        /// </summary>
        public static implicit operator DateTime(TimeFrame value) { return value.Value; }
        public static implicit operator TimeFrame(DateTime value) { return new TimeFrame(value, TimeUnit.Day); }

        #endregion

        #region ARITHMETIC OPERATORS

        public static TimeFrame operator +(TimeFrame x, int y) { return x.Shift(y); }
        public static TimeFrame operator ++(TimeFrame x) { return x.Shift(1); }
        public static TimeFrame operator -(TimeFrame x, int y) { return x.Shift(-y); }
        public static TimeFrame operator --(TimeFrame x) { return x.Shift(-1); }
        /// <summary>
        /// Yields x.Offset - y.Offset in their shared unit; differing units throw
        /// NotSupportedException.
        /// </summary>
        public static int operator -(TimeFrame x, TimeFrame y) { return y.OffsetOf(x); }

        #endregion

        #region PROXY PROPERTIES

        /// <summary>
        /// Accepts only units ordered from Year through Day inclusive.
        /// </summary>
        internal static void EnsureValidUnit(TimeUnit unit) { if (unit < TimeUnit.Year || unit > TimeUnit.Day) throw new ArgumentOutOfRangeException(nameof(unit)); }
        internal void EnsureUnitIs(TimeUnit unit) { EnsureValidUnit(unit); if (Unit != unit) throw new InvalidOperationException("Timescale must be '" + unit + "'."); }

        #endregion

        #region PRIVATE

        #region GUARDS

        /// <summary>
        /// The year must lie in 1..MaxYear, which is 9999 from DateTime.MaxValue.
        /// </summary>
        private static void EnsureValidYear(int year) { if (year < 1 || year > MaxYear) throw new ArgumentOutOfRangeException(nameof(year)); }
        private static void EnsureValidQuarter(int quarter) { if (quarter < 1 || quarter > 4) throw new ArgumentOutOfRangeException(nameof(quarter)); }
        private static void EnsureValidMonth(int month) { if (month < 1 || month > TimeFrame.MonthsPerYear) throw new ArgumentOutOfRangeException(nameof(month)); }

        #endregion

        #region INFORMATION

        private static int YearValue(int offset, TimeUnit unit) { return YearValue(YearOffset(offset, unit)); }
        private static int QuarterValue(int offset, TimeUnit unit) { return unit != TimeUnit.Quarter ? MonthQuarter(MonthValue(offset, unit)) : TimeFrame.QuarterValue(offset); }
        private static int MonthValue(int offset, TimeUnit unit) { return unit != TimeUnit.Month ? DateValue(offset, unit).Month : TimeFrame.MonthValue(offset); }
        private static int DayValue(int offset, TimeUnit unit) { return DateValue(offset, unit).Day; }
        /// <summary>
        /// Only day frames map to a single date; every other unit throws NotSupportedException.
        /// </summary>
        private static DateTime DateValue(int offset, TimeUnit unit)
        {
            if (unit == TimeUnit.Day)
                return DateValue(offset);
            throw new NotSupportedException();
        }
        /// <summary>
        /// Example: quarter offset 8095 gives year 8095/4 + 1 = 2024 and quarter 8095 % 4 + 1 = 4,
        /// so the start is 2024-10-01.
        /// </summary>
        private static DateTime StartDate(int offset, TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Year:
                    return new DateTime(YearValue(offset), 1, 1);
                case TimeUnit.Quarter:
                    return new DateTime(YearValue(offset / TimeFrame.QuartersPerYear), FirstMonthOfQuarter(TimeFrame.QuarterValue(offset)), 1);
                case TimeUnit.Month:
                    return new DateTime(YearValue(offset / TimeFrame.MonthsPerYear), MonthValue(offset), 1);
                case TimeUnit.Day:
                    return DateValue(offset);
                default: throw new NotSupportedException();
            }
        }
        /// <summary>
        /// For coarser units, this is the start of the next frame minus one day; for example,
        /// 02/2024 ends on 2024-02-29.
        /// </summary>
        private static DateTime EndDate(int offset, TimeUnit unit)
        {
            if (unit == TimeUnit.Day)
                return DateValue(offset);
            return StartDate(offset + 1, unit).AddTicks(-TimeSpan.TicksPerDay);
        }
        /// <summary>
        /// Gives the day offset of the frame's first day, the common scale CompareTo uses across
        /// units.
        /// </summary>
        private static int FirstDayOffset(int offset, TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Year:
                    return DayOffset(YearValue(offset), 1, 1);
                case TimeUnit.Quarter:
                    return TimeFrame.DayOffset(YearValue(offset / TimeFrame.QuartersPerYear), FirstMonthOfQuarter(TimeFrame.QuarterValue(offset)), 1);
                case TimeUnit.Month:
                    return DayOffset(YearValue(offset / TimeFrame.MonthsPerYear), MonthValue(offset), 1);
                case TimeUnit.Day:
                    return offset;
                default: throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Coarser units divide because zero-based offsets nest evenly (12 months or 4 quarters per
        /// year); day offsets go through the calendar date because month and year lengths vary.
        /// </summary>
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
        private static int DayOffset(int offset, TimeUnit unit)
        {
            if (unit == TimeUnit.Day)
                return offset;
            throw new NotSupportedException();
        }
        /// <summary>
        /// Re-expresses an offset in a target component, supporting only the same or a coarser
        /// unit. Example: month offset 24278 to year is 24278 / 12 = 2023, while asking a year for
        /// its month throws NotSupportedException.
        /// </summary>
        private static int ComponentOffset(int offset, TimeUnit unit, TimeUnit component)
        {
            switch (component)
            {
                case TimeUnit.Year: return YearOffset(offset, unit);
                case TimeUnit.Quarter: return QuarterOffset(offset, unit);
                case TimeUnit.Month: return MonthOffset(offset, unit);
                case TimeUnit.Day: return DayOffset(offset, unit);
                default: throw new NotSupportedException();
            }
        }
        private int ComponentOffset(TimeUnit unit) { return ComponentOffset(Offset, Unit, unit); }

        #endregion

        #region CONVERSIONS

        /// <summary>
        /// Day offset n is n whole days after midnight of 0001-01-01.
        /// </summary>
        private static DateTime DateValue(int dayOffset) { return new DateTime(dayOffset * TimeSpan.TicksPerDay); }
        private static int DayOffset(int year, int month, int day) { return DayOffset(new DateTime(year, month, day)); }
        private static int DayOffset(DateTime time) { return (int)(time.Ticks / TimeSpan.TicksPerDay); }
        private static int MonthOffset(DateTime time) { return TimeFrame.MonthOffset(time.Year, time.Month); }
        /// <summary>
        /// Zero-based: January of year 1 is 0 and 03/2024 is 24278; MonthValue inverts this as 1 +
        /// offset % 12.
        /// </summary>
        private static int MonthOffset(int year, int month) { return TimeFrame.MonthsPerYear * (year - 1) + month - 1; }
        private static int MonthValue(int offset) { return 1 + offset % TimeFrame.MonthsPerYear; }
        private static int QuarterOffset(DateTime time) { return TimeFrame.QuarterOffset(time.Year, MonthQuarter(time.Month)); }
        /// <summary>
        /// Zero-based like months: Q1 of year 1 is 0 and Q4/2024 is 4*2023+3 = 8095.
        /// </summary>
        private static int QuarterOffset(int year, int quarter) { return TimeFrame.QuartersPerYear * (year - 1) + quarter - 1; }
        private static int QuarterValue(int offset) { return 1 + offset % QuartersPerYear; }
        /// <summary>
        /// Months 1-3 give quarter 1 and months 4-6 give quarter 2, and so on.
        /// </summary>
        private static int MonthQuarter(int month) { return 1 + (month - 1) / TimeFrame.MonthsPerQuarter; }
        /// <summary>
        /// Quarter 3 starts in month 1 + 3*2 = 7.
        /// </summary>
        private static int FirstMonthOfQuarter(int quarter) { return 1 + 3 * (quarter - 1); }
        private static int YearOffset(DateTime time) { return YearOffset(time.Year); }
        private static int YearOffset(int year) { return year - 1; }
        private static int YearValue(int offset) { return offset + 1; }

        #endregion

        #endregion
    }

    public static class TimeFrameExtensions
    {
        public static TimeFrame ToTimeFrame(this DateTime value, TimeUnit unit)
        {
            return new TimeFrame(value, unit);
        }
        /// <summary>
        /// A null date yields a null frame instead of throwing.
        /// </summary>
        public static TimeFrame? ToTimeFrame(this DateTime? value, TimeUnit unit)
        {
            return value == null ? default(TimeFrame?) : new TimeFrame(value.GetValueOrDefault(), unit);
        }
    }

    #endregion
}
