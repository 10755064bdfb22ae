/*
 * A date range with a time unit, built on a wrapped TimePeriod that is the only stored state;
 * StartDate, EndDate and DateType are read from it on each access. The public constructor checks
 * that start is not after end and builds the period from two TimeFrames. The private constructor
 * adopts an existing TimePeriod without checks and serves ConvertTo, Intersect and ShiftMonths.
 * Other methods map dates to positions in a monthly or yearly grid, measure deltas between
 * periods, and derive new periods by combining, clamping, shifting or intersecting; none of them
 * changes the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class Period : ValueObject<Period>
    {
        ProPricer.Data.TimePeriod timePeriod;
        
        public Period(DateTime startDate, DateTime endDate, ProPricer.Data.TimeUnit dateType)
        {
            Validate(startDate, endDate);

            timePeriod = new ProPricer.Data.TimePeriod(
                dateType,
                new ProPricer.Data.TimeFrame(startDate, dateType),
                new ProPricer.Data.TimeFrame(endDate, dateType)
            );
        }

        /// <summary>
        /// Adopts the given TimePeriod as is, with no start/end check.
        /// </summary>
        Period(ProPricer.Data.TimePeriod timePeriod) => this.timePeriod = timePeriod;

        #region Base Properties

        /// <summary>
        /// Read from the frames inside the wrapped period, not stored separately.
        /// </summary>
        public DateTime StartDate => timePeriod.Start.Value.Start;

        public DateTime EndDate => timePeriod.End.Value.End;

        public ProPricer.Data.TimeUnit DateType => timePeriod.Unit;

        public ProPricer.Data.TimePeriod TimePeriod => timePeriod;

        #endregion
        
        #region Validation

        /// <summary>
        /// Both checks state the same start-not-after-end rule from either side. Equal dates pass,
        /// so a zero-length period is valid.
        /// </summary>
        private void Validate(DateTime startDate, DateTime endDate)
        {
            // Invariant Rules
            if (CommonPropertySpecifications.GetPeriodStartDateIsEarlierThanOrEqualToEndDate(endDate).Not().IsSatisfiedBy(startDate))
                throw new ArgumentOutOfRangeException("Start Date cannot be later than End Date.");

            if (CommonPropertySpecifications.GetPeriodEndDateIsLaterThanOrEqualToStartDate(startDate).Not().IsSatisfiedBy(endDate))
                throw new ArgumentOutOfRangeException("End Date cannot be earlier than Start Date.");
        }

        #endregion

        #region Base Methods

        public bool Contains(Period other)
        {
            return StartDate <= other.StartDate &&
                   EndDate >= other.EndDate;
        }
        #endregion

        public bool HasDuration()
        {
            return GetDuration() > 0;
        }

        public DurationValue GetDuration() => timePeriod.Duration;

        /// <summary>
        /// Only a Year timescale uses the offset; every other unit uses the monthly grid, which
        /// ignores it. A position outside the grid gives null.
        /// </summary>
        public DateTime? GetDate(int position, ProPricer.Data.TimeUnit timescale, int offset) =>
            timescale == ProPricer.Data.TimeUnit.Year ?
                GetAnnualDate(position, offset) : GetMonthlyDate(position);
        
        DateTime? GetAnnualDate(int position, int offset)
        {
            var dateRange = GetAnnualDateRange(offset);

            return position >= 0 && position < dateRange.Length ? (DateTime?)dateRange[position] : null;
        }

        DateTime? GetMonthlyDate(int position)
        {
            var dateRange = GetMonthlyDateRange();

            return position >= 0 && position < dateRange.Length ? (DateTime?)dateRange[position] : null;
        }

        /// <summary>
        /// Shifts the wrapped period by the offset, then lists 1 January of each calendar year from
        /// the shifted start year through the shifted end year. A span from year Y to Y+2 yields
        /// three entries.
        /// </summary>
        DateTime[] GetAnnualDateRange(int offset)
        {
            var realPeriod = timePeriod.Shift(offset);

            return 
                Enumerable.Range(0, realPeriod.End.Value.Year - realPeriod.Start.Value.Year + 1)
                    .Select(years => new DateTime(realPeriod.Start.Value.Year, 1, 1).AddYears(years))
                    .ToArray();
        }

        /// <summary>
        /// Lists the first day of every month from StartDate's month through EndDate's month
        /// inclusive. A start in November and an end in the following February give 12 + (2 - 11 +
        /// 1) = 4 entries: November, December, January and February.
        /// </summary>
        DateTime[] GetMonthlyDateRange()
        {
            DateTime GetMonthStart(int months) => new DateTime(StartDate.Year, StartDate.Month, 1).AddMonths(months);

            return Enumerable.Range(0, (EndDate.Year - StartDate.Year) * 12 + (EndDate.Month - StartDate.Month + 1))
                .Select(GetMonthStart)
                .ToArray();
        }

        /// <summary>
        /// Inverse of GetDate: returns the index of the month or year holding the date in the same
        /// grid, or -1 if the date lies outside it. Each call rebuilds the grid and scans it
        /// linearly.
        /// </summary>
        public int GetPosition(DateTime date, ProPricer.Data.TimeUnit timescale, int offset) =>
            timescale == ProPricer.Data.TimeUnit.Year
                ? GetAnnualPosition(date, offset)
                : GetMonthlyPosition(date);

        int GetMonthlyPosition(DateTime date)
        {
            var dates = GetMonthlyDateRange();

            for (var i = 0; i < dates.Length; i++)
                if (dates[i].Year == date.Year && dates[i].Month == date.Month)
                    return i;

            return -1;
        }

        int GetAnnualPosition(DateTime date, int offset)
        {
            var dates = GetAnnualDateRange(offset);

            for (var i = 0; i < dates.Length; i++)
                if (dates[i].Year == date.Year)
                    return i;

            return -1;
        }

        /// <summary>
        /// Chooses by the other period's unit. Monthly gives the difference in calendar months
        /// between the two starts, ignoring days, so starts in January and March of the same year
        /// give 2. Any other unit gives whole days between the starts, truncated toward zero by the
        /// int cast.
        /// </summary>
        public DeltaAdjustment GetDelta(Period other) => 
            other.DateType == ProPricer.Data.TimeUnit.Monthly ? 
            (other.StartDate.Year - StartDate.Year) * 12 + other.StartDate.Month - StartDate.Month :
            (int)(other.StartDate - StartDate).TotalDays;
        /// <summary>
        /// Non-monthly timescales give the difference in calendar years only, so December of one
        /// year to January of the next counts as 1.
        /// </summary>
        public DeltaAdjustment GetDelta(Period other, ProPricer.Data.TimeUnit timescale) =>
            timescale == ProPricer.Data.TimeUnit.Monthly ?
                (other.StartDate.Year - StartDate.Year) * 12 + other.StartDate.Month - StartDate.Month :
                (other.StartDate.Year - StartDate.Year);

        /// <summary>
        /// Only the dates are listed as components, but the Equals override below also compares
        /// DateType.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[]
            {
                StartDate,
                EndDate
            };
        }

        #region Custom Methods

		/// <summary>
		/// A null other yields a copy of this period. If one period starts after the other ends,
		/// the result is null; periods meeting on a single date count as overlapping. Otherwise the
		/// result runs from the earlier start to the later end and keeps this period's DateType.
		/// </summary>
		public Period Combine(Period other)
		{
			if(other == null)
				return new Period(StartDate, EndDate, DateType);

            if (StartsAfter(other) || other.StartsAfter(this))
				return null;

			return new Period(
				other.StartDate < StartDate ? other.StartDate : StartDate,
				other.EndDate < EndDate ? EndDate : other.EndDate,
                DateType
			);

		}

		public bool Includes(DateTime date)
		{
			return StartDate <= date && EndDate >= date;
		}

		public bool Includes(Period period)
		{
			return StartDate <= period.StartDate && EndDate >= period.EndDate;
		}

		/// <summary>
		/// Clamps the date into the period and returns a zero-length period on it. A date after
		/// EndDate gives [EndDate, EndDate]; one before StartDate gives [StartDate, StartDate].
		/// </summary>
		public Period Constrain(DateTime constrainDate)
		{
			if(EndDate < constrainDate)
				return new Period(EndDate, EndDate, DateType);

			if(constrainDate < StartDate)
				return new Period(StartDate, StartDate, DateType);

			return new Period(constrainDate, constrainDate, DateType);
		}

		public bool StartsAfter(Period other)
		{
			return StartDate > other.EndDate;
		}

		/// <summary>
		/// Moves both ends by calendar months with DateTime.AddMonths, which clamps the day to the
		/// target month's length, so 31 January plus one month lands on the last day of February.
		/// Zero units still builds a new Period through the public constructor.
		/// </summary>
		public Period Shift(int units)
		{
            var startDate = StartDate;
            var endDate = EndDate;

			if(units != 0)
			{
				startDate = startDate.AddMonths(units);
				endDate = endDate.AddMonths(units);
			}

			return new Period(startDate, endDate, DateType);
		}

		/// <summary>
		/// Zero returns this same instance. Otherwise only the start moves by months and the end
		/// stays, so a shift that pushes the start past the end throws from the constructor.
		/// </summary>
		public Period ShiftStart(int units)
		{
			return units == 0 ? this : ShiftStartCore(units);
		}

		Period ShiftStartCore(int units)
		{
			var startDate = StartDate;
			var endDate = EndDate;

			if(units != 0)
			{
				startDate = startDate.AddMonths(units);
			}

            return new Period(startDate, endDate, DateType);
		}

        /// <summary>
        /// Wraps the converted TimePeriod without re-running the start/end check.
        /// </summary>
        public Period ConvertTo(ProPricer.Data.TimeUnit unit)
        {
			return new Period(timePeriod.ConvertTo(unit));
        }

		/// <summary>
		/// A result whose unit is Undefined is returned as null instead of a Period.
		/// </summary>
		public Period Intersect(Period period)
		{
			var result = new Period(timePeriod.Intersect(period.TimePeriod));
			return result.DateType == ProPricer.Data.TimeUnit.Undefined ? null : result;
		}

        /// <summary>
        /// Returns the shifted period; this instance keeps its own time period.
        /// </summary>
        public Period ShiftMonths(int months)
        {
            // Only the two monthly units are supported; any other unit throws before any work is
            // done.
            if (timePeriod.Unit != ProPricer.Data.TimeUnit.Monthly 
                && timePeriod.Unit != ProPricer.Data.TimeUnit.MonthlyEndDate)
                throw new NotSupportedException();

            var shifted = timePeriod;
            // Monthly periods delegate to TimePeriod.Shift. Month-end periods with a non-zero
            // shift rebuild each frame through the helper below, and a month-end period with zero
            // shift is wrapped unchanged.
            if(timePeriod.Unit == ProPricer.Data.TimeUnit.Monthly)
                shifted = timePeriod.Shift(months);
            else if(months != 0)
                shifted = new ProPricer.Data.TimePeriod(
                    ProPricer.Data.TimeUnit.MonthlyEndDate,
                    ShiftMonths(timePeriod.Start, months),
                    ShiftMonths(timePeriod.End, months)
                );

            return new Period(shifted);
        }

        /// <summary>
        /// A missing frame stays missing.
        /// </summary>
        ProPricer.Data.TimeFrame? ShiftMonths(ProPricer.Data.TimeFrame? timeFrame, int months)
        {
            if (timeFrame == null)
                return null;

            if (timeFrame.Value.Unit != ProPricer.Data.TimeUnit.MonthlyEndDate && timeFrame.Value.Unit != ProPricer.Data.TimeUnit.Monthly)
                throw new NotSupportedException();

            if(timeFrame.Value.Unit == ProPricer.Data.TimeUnit.Monthly)
                return timeFrame.Value.Shift(months);

            // For a month-end frame, the day within the month is rescaled to the target month. The
            // frame is converted to Monthly and shifted, the zero-based day is multiplied by the
            // ratio of the two months' End days, and the result is rounded (Math.Round sends
            // halves to even). Day 15 in a month with End day 30, moved to one with End day 28,
            // gives round(14 * 28 / 30) = round(13.07) = 13. The new frame starts at the shifted
            // month's start and is shifted by that amount.
            var mthFirst = timeFrame.Value.ConvertTo(ProPricer.Data.TimeUnit.Monthly);
            var shifted = mthFirst.Shift(months);
            var day = (int)Math.Round((timeFrame.Value.Day - 1) * (double)shifted.End.Day / mthFirst.End.Day);
            var result = new ProPricer.Data.TimeFrame(shifted.Start, ProPricer.Data.TimeUnit.MonthlyEndDate);

            return result.Shift(day);
        }

        #endregion

        public override string ToString()
        {
            return StartDate.ToString() + '-' + EndDate.ToString();
        }

		static DateTime ConvertToMonthly(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		/// <summary>
		/// Unlike the component list, this also compares DateType, so equal dates with different
		/// units are not equal here.
		/// </summary>
		public override bool Equals(Period other)
		{
			if(other == null)
				return false;

			return StartDate == other.StartDate && EndDate == other.EndDate && DateType == other.DateType;
		}

		/// <summary>
		/// Both operators shift by calendar months through Shift, so p - 2 equals p + (-2).
		/// </summary>
		public static Period operator +(Period x, int y) => x.Shift(y);
		public static Period operator -(Period x, int y) => x.Shift(-y);
    }
}
