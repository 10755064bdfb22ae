/*
 * Date helpers for whole-unit differences and for formatting and parsing dates at year, quarter,
 * month or day granularity under a given or current culture. Format and GetFormat produce fixed
 * patterns per TimeUnit, with the day pattern taken from PPInfo. Parse splits the text on common
 * separators plus the culture's date separator, then picks a strategy by word count: quarter
 * notation, weekday-tolerant full dates, month with year, or a single run of digits whose layout
 * depends on its length and the unit. All paths end in DateSerial, which expands two-digit years
 * and builds the date on the culture's calendar, and TryParse wraps Parse, turning any failure
 * into false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.General
{
    public static class PPDate
    {
        /// <summary>
        /// Counts completed years from date2 to date1, negative when date1 is earlier. The
        /// calendar-year difference is reduced by one toward zero when the anniversary has not been
        /// reached: 2021-03-01 minus 2020-06-01 starts at 1, but 2021-03-01 is before 2021-06-01,
        /// so the result is 0.
        /// </summary>
        public static int DiffYears(DateTime date1, DateTime date2)
        {
            int result = date1.Year - date2.Year;

            if (result != 0)
            {
                bool hasMatch = (result > 0) ?
                    (date1 < date2.AddYears(result)) :
                    (date2 < date1.AddYears(-result));

                if (hasMatch)
                    result -= Math.Sign(result);
            }

            return result;
        }

        /// <summary>
        /// Same rule as DiffYears in months: 2021-03-15 minus 2021-01-20 starts at 2, but
        /// 2021-03-15 precedes 2021-03-20, so 1 is returned. AddMonths clamps to the month end, so
        /// from 2021-01-31 to 2021-02-28 counts as 1.
        /// </summary>
        public static int DiffMonths(DateTime date1, DateTime date2)
        {
            int result = ((date1.Year - date2.Year) * 12) + date1.Month - date2.Month;

            if (result != 0)
            {
                bool hasMatch = (result > 0) ?
                    (date1 < date2.AddMonths(result)) :
                    (date2 < date1.AddMonths(-result));

                if (hasMatch)
                    result -= Math.Sign(result);
            }

            return result;
        }

        /// <summary>
        /// TimeSpan.Days truncates toward zero, so partial days from the time part are dropped: 36
        /// hours gives 1 and minus 36 hours gives -1.
        /// </summary>
        public static int DiffDays(DateTime date1, DateTime date2)
        {
            return date1.Subtract(date2).Days;
        }

        public static DateTime Convert(DateTime date, TimeUnit unit)
        {
            return date.ToTimeFrame(unit).Value;
        }

        public static string GetFormat(TimeUnit unit)
        {
            return GetFormat(unit, (IFormatProvider)null);
        }

        /// <summary>
        /// Quarter has no pattern of its own and throws here; Format builds the quarter pattern
        /// itself. In .NET custom patterns the slash stands for the culture's date separator, so
        /// "MM/yyyy" prints "07.2021" under a culture that separates with dots.
        /// </summary>
        public static string GetFormat(TimeUnit unit, IFormatProvider formatProvider)
        {
            switch (unit)
            {
                case TimeUnit.Year:
                    return "yyyy";

                case TimeUnit.Month:
                    return "MM/yyyy";

                case TimeUnit.Day:
                    return PPInfo.GetShortDateFormat(formatProvider);

                default:
                    throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }

        public static string Format(DateTime date, TimeUnit unit)
        {
            return Format(date, unit, (IFormatProvider)null);
        }

        public static string Format(DateTime date, TimeUnit unit, IFormatProvider formatProvider)
        {
            string dateFormat;

            if (unit == TimeUnit.Quarter)
            {
                // The quarter number is placed inside the format string, so "Q3/yyyy" for
                // August 2021 prints "Q3/2021"; the literal Q is not a format specifier.
                dateFormat = $"Q{GetQuarterFromMonth(date.Month).ToString(formatProvider)}/{GetFormat(TimeUnit.Year, formatProvider)}";
            }
            else
            {
                dateFormat = GetFormat(unit, formatProvider);
            }

            return date.ToString(dateFormat, formatProvider);
        }

        public static bool TryParse(string text, TimeUnit unit, out DateTime date)
        {
            return TryParse(text, unit, out date, (IFormatProvider)null);
        }

        /// <summary>
        /// Null, empty or whitespace text returns false without parsing; any exception from Parse,
        /// of whatever type, is caught and turned into false with date set to default.
        /// </summary>
        public static bool TryParse(string text, TimeUnit unit, out DateTime date, IFormatProvider formatProvider)
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                try
                {
                    date = PPDate.Parse(text, unit, formatProvider);
                    return true;
                }
                catch
                {
                }
            }

            date = default;
            return false;
        }

        public static DateTime Parse(string text, TimeUnit unit)
        {
            return PPDate.Parse(text, unit, (IFormatProvider)null);
        }

        public static DateTime Parse(string text, TimeUnit unit, IFormatProvider formatProvider)
        {
            // Empty text is reported as ArgumentNullException, the same as null.
            if (String.IsNullOrEmpty(text))
                throw new ArgumentNullException(nameof(text));

            if (unit != TimeUnit.Year && unit != TimeUnit.Month && unit != TimeUnit.Day && unit != TimeUnit.Quarter)
                throw new ArgumentOutOfRangeException(nameof(unit));

            // A null provider means the PPInfo culture, which also supplies the calendar, date
            // separator, month names and day names used below.
            if (formatProvider == null)
                formatProvider = PPInfo.ActualCulture;

            var formatInfo = DateTimeFormatInfo.GetInstance(formatProvider);
            // Union removes duplicates, so a culture whose separator is "/" adds nothing; empty
            // words are dropped, so "7 / 2021" yields two words.
            var separators = PPDate.DefaultSeparators.Union(new[] { formatInfo.DateSeparator });

            var words = new DequeBuffer<string>(text.Split(System.Linq.Enumerable.ToArray(separators), StringSplitOptions.RemoveEmptyEntries), true);

            int year = 0, month = 0, day = 0;
            var date = default(DateTime);

            // Quarter text must be exactly two words, a Q or q followed by 1 to 4, then a year:
            // "Q3/2021" gives quarter 3, month 7 and the date 2021-07-01. This returns early and
            // skips the checks below.
            if (unit == TimeUnit.Quarter)
            {
                if (words.Count != 2)
                    throw PPDate.InvalidDateException;

                if (!words[0][0].ToString().Equals("Q", StringComparison.OrdinalIgnoreCase))
                    throw PPDate.InvalidDateException;

                int quarter = Int32.Parse(words[0].Substring(1), formatProvider);
                if (quarter < 1 || quarter > 4)
                    throw PPDate.InvalidDateException;

                month = PPDate.GetMonthFromQuarter(quarter);
                year = Int32.Parse(words[1], formatProvider);

                return PPDate.DateSerial(year, month, 1, formatInfo.Calendar);
            }

            // Four words are taken as a full date with a weekday: the last word matching a day
            // name or abbreviation is removed and the rest parsed by the culture, so "Monday, 5
            // July 2021" becomes "5 July 2021". If no weekday is found, all four words go to
            // DateTime.Parse.
            if (words.Count == 4)
            {
                for (int wordIndex = words.Count - 1; wordIndex >= 0; wordIndex--)
                {
                    if (PPDate.IsWeekdayName(words[wordIndex], formatInfo))
                    {
                        words.RemoveAt(wordIndex);
                        break;
                    }
                }

                date = DateTime.Parse(String.Join(" ", words.ToArray()), formatProvider);
            }
            else if (words.Count == 3)
            {
                // Three words are left to DateTime.Parse in the culture's order; the result is
                // split back into parts on the calendar below.
                date = DateTime.Parse(String.Join(" ", words.ToArray()), formatProvider);
            }
            else if (words.Count == 2)
            {
                // Two words are a month and a year: a month name may stand on either side ("July
                // 2021", "2021 Jul"); otherwise both are numbers and are swapped when the first is
                // not a valid month, so "2021/07" gives month 7 of 2021.
                if (PPDate.IsMonthName(words[0], out month, formatInfo))
                    year = Int32.Parse(words[1], formatProvider);
                else if (PPDate.IsMonthName(words[1], out month, formatInfo))
                    year = Int32.Parse(words[0], formatProvider);
                else
                {
                    month = Int32.Parse(words[0], formatProvider);
                    year = Int32.Parse(words[1], formatProvider);

                    if (month < 1 || month > 12)
                    {
                        int tmp = year;

                        year = month;
                        month = tmp;

                        if (month < 1 || month > 12)
                            throw new InvalidCastException();
                    }
                }
            }
            else if (words.Count == 1)
            {
                // A single word is a digit run with no separators, read by position according to
                // its length and the unit; parts the unit does not need stay 0 and are filled in
                // later.
                text = words[0];

                // Eight digits are MMddyyyy: "07152021" is July 15, 2021.
                if (text.Length == 8)
                {
                    year = Int32.Parse(text.Substring(4, 4), formatProvider);

                    if (unit != TimeUnit.Year)
                    {
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);

                        if (unit != TimeUnit.Month)
                            day = Int32.Parse(text.Substring(2, 2), formatProvider);
                    }
                }
                else if (text.Length == 7)
                {
                    // Seven digits end in a four-digit year; the first two digits are the month
                    // when they are at most 12 ("1252021" is December 5), otherwise the month is
                    // one digit and the day two ("7152021" is July 15).
                    year = Int32.Parse(text.Substring(3, 4), formatProvider);

                    if (unit != TimeUnit.Year)
                    {
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);

                        if (month <= 12)
                        {
                            if (unit != TimeUnit.Month)
                                day = Int32.Parse(text.Substring(2, 1), formatProvider);
                        }
                        else
                        {
                            month = Int32.Parse(text.Substring(0, 1), formatProvider);

                            if (unit != TimeUnit.Month)
                                day = Int32.Parse(text.Substring(1, 2), formatProvider);
                        }
                    }
                }
                else if (text.Length == 6)
                {
                    // Six digits for a month are MMyyyy ("072021"), or yyyyMM ("202107") when the
                    // first two digits are not a month; for a year only the last two digits count,
                    // and for a day the layout is MMddyy.
                    if (unit == TimeUnit.Month)
                    {
                        year = Int32.Parse(text.Substring(2, 4), formatProvider);
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);

                        if (month < 1 || month > 12)
                        {
                            year = Int32.Parse(text.Substring(0, 4), formatProvider);
                            month = Int32.Parse(text.Substring(4, 2), formatProvider);
                        }
                    }
                    else if (unit == TimeUnit.Year)
                        year = Int32.Parse(text.Substring(4, 2), formatProvider);
                    else
                    {
                        year = Int32.Parse(text.Substring(4, 2), formatProvider);
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);
                        day = Int32.Parse(text.Substring(2, 2), formatProvider);
                    }
                }
                else if (text.Length == 5)
                {
                    // Five digits are Myyyy for a month and end in a two-digit year otherwise; for
                    // a day they split like the seven-digit case, so "12521" is December 5 and
                    // "71521" is July 15, both in the expanded year 21.
                    if (unit == TimeUnit.Month)
                    {
                        year = Int32.Parse(text.Substring(1, 4), formatProvider);
                        month = Int32.Parse(text.Substring(0, 1), formatProvider);
                    }
                    else if (unit == TimeUnit.Year)
                        year = Int32.Parse(text.Substring(3, 2), formatProvider);
                    else
                    {
                        year = Int32.Parse(text.Substring(3, 2), formatProvider);
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);

                        if (month <= 12)
                        {
                            day = Int32.Parse(text.Substring(2, 1), formatProvider);
                        }
                        else
                        {
                            month = Int32.Parse(text.Substring(0, 1), formatProvider);
                            day = Int32.Parse(text.Substring(1, 2), formatProvider);
                        }
                    }
                }
                else if (text.Length == 4)
                {
                    // Four digits are MMyy for a month, yyyy for a year and Mdyy for a day, so
                    // "0721" is July for a month and "7521" is July 5 for a day.
                    if (unit == TimeUnit.Month)
                    {
                        year = Int32.Parse(text.Substring(2, 2), formatProvider);
                        month = Int32.Parse(text.Substring(0, 2), formatProvider);
                    }
                    else if (unit == TimeUnit.Year)
                        year = Int32.Parse(text, formatProvider);
                    else
                    {
                        year = Int32.Parse(text.Substring(2, 2), formatProvider);
                        month = Int32.Parse(text.Substring(0, 1), formatProvider);
                        day = Int32.Parse(text.Substring(1, 1), formatProvider);
                    }
                }
                else if (text.Length == 3)
                {
                    // Three digits are Myy for a month, the last two digits for a year and Mdy for
                    // a day, where the single year digit is expanded like any year under 100.
                    if (unit == TimeUnit.Month)
                    {
                        year = Int32.Parse(text.Substring(1, 2), formatProvider);
                        month = Int32.Parse(text.Substring(0, 1), formatProvider);
                    }
                    else if (unit == TimeUnit.Year)
                        year = Int32.Parse(text.Substring(1, 2), formatProvider);
                    else
                    {
                        year = Int32.Parse(text.Substring(2, 1), formatProvider);
                        month = Int32.Parse(text.Substring(0, 1), formatProvider);
                        day = Int32.Parse(text.Substring(1, 1), formatProvider);
                    }
                }
                else if (text.Length == 2)
                {
                    // Two digits are My for a month and yy for a year; a day cannot be read from
                    // two digits.
                    if (unit == TimeUnit.Month)
                    {
                        year = Int32.Parse(text.Substring(1, 1), formatProvider);
                        month = Int32.Parse(text.Substring(0, 1), formatProvider);
                    }
                    else if (unit == TimeUnit.Year)
                        year = Int32.Parse(text, formatProvider);
                    else
                        throw PPDate.InvalidDateException;
                }
                else
                    throw PPDate.InvalidDateException;
            }
            else
                throw PPDate.InvalidDateException;

            // Analyze result
            if (date != default)
            {
                // A date parsed by DateTime.Parse is split back into parts on the culture's
                // calendar, so the unit truncation below applies to it as well.
                year = formatInfo.Calendar.GetYear(date);
                month = formatInfo.Calendar.GetMonth(date);
                day = formatInfo.Calendar.GetDayOfMonth(date);
            }
            else
            {
                // Digit-run parts are checked here because DateSerial would otherwise roll an
                // invalid month or day over into the next one.
                if (year < 0)
                    throw PPDate.InvalidDateException;

                if (unit != TimeUnit.Year)
                {
                    if (month < 1 || month > 12)
                        throw PPDate.InvalidDateException;

                    if (unit != TimeUnit.Month)
                    {
                        // Day 0 of the following month is the last day of this month: for February
                        // 2024, DateSerial starts at January 1, adds two months to reach March 1
                        // and steps one day back, giving 29. Month 12 works the same way and ends
                        // at December 31.
                        var lastMonthDay = PPDate.DateSerial(year, month + 1, 0, formatInfo.Calendar).Day;
                        if (day < 1 || day > lastMonthDay)
                            throw PPDate.InvalidDateException;
                    }
                }
            }

            // Coarser units are truncated to their first day: January 1 for a year and the 1st for
            // a month.
            if (unit == TimeUnit.Year)
            {
                month = 1;
                day = 1;
            }
            else if (unit == TimeUnit.Month)
                day = 1;

            return date = PPDate.DateSerial(year, month, day, formatInfo.Calendar);
        }

        /// <summary>
        /// Negative years are taken relative to the current year on the calendar, and years under
        /// 100 are expanded by the calendar's two-digit-year rule, so 21 becomes 2021 under the
        /// usual cut-off. Gregorian dates with a day up to 28 are built directly; anything else is
        /// built by adding months and days to January 1, which is what lets month 13 or day 0 roll
        /// over.
        /// </summary>
        private static DateTime DateSerial(int year, int month, int day, Calendar calendar)
        {
            if (year < 0)
                year = calendar.GetYear(DateTime.Today) + year;
            else if (year < 100)
                year = calendar.ToFourDigitYear(year);

            if (calendar is GregorianCalendar && (month >= 1 && month <= 12) && (day >= 1 && day <= 28))
                return new DateTime(year, month, day);

            var result = calendar.ToDateTime(year, 1, 1, 0, 0, 0, 0);

            result = calendar.AddMonths(result, month - 1);
            result = calendar.AddDays(result, day - 1);

            return result;
        }

        /// <summary>
        /// Matching ignores case ordinally, against both the culture's full and abbreviated day
        /// names.
        /// </summary>
        private static bool IsWeekdayName(string text, DateTimeFormatInfo formatInfo)
        {
            if (formatInfo.DayNames.Contains(text, StringComparer.OrdinalIgnoreCase))
                return true;

            if (formatInfo.AbbreviatedDayNames.Contains(text, StringComparer.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Gives the 1-based month for a full or abbreviated month name in the culture, ignoring
        /// case. When nothing matches, month is left at 13, and the shown callers use it only after
        /// a true result.
        /// </summary>
        private static bool IsMonthName(string text, out int month, DateTimeFormatInfo formatInfo)
        {
            month = 0;

            for (month = 1; month <= 12; month++)
            {
                if (formatInfo.GetMonthName(month).Equals(text, StringComparison.OrdinalIgnoreCase))
                    return true;

                if (formatInfo.GetAbbreviatedMonthName(month).Equals(text, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Months 1 to 3 map to 1, 4 to 6 map to 2, and so on; August (8) gives 1 + 7/3 = 3.
        /// </summary>
        private static int GetQuarterFromMonth(int month)
        {
            return (1 + (month - 1) / 3);
        }

        /// <summary>
        /// The inverse gives the first month of a quarter: quarter 3 gives 1 + 2*3 = 7.
        /// </summary>
        private static int GetMonthFromQuarter(int quarter)
        {
            return (1 + (quarter - 1) * 3);
        }

        /// <summary>
        /// Fixed separators used for every culture; Parse joins them with the culture's own date
        /// separator.
        /// </summary>
        private static IEnumerable<string> DefaultSeparators
        {
            get
            {
                yield return "/";
                yield return "-";
                yield return " ";
                yield return ",";
            }
        }

        /// <summary>
        /// Each access creates a new InvalidCastException. Parse reports malformed input with this
        /// type, while failures inside Int32.Parse surface as FormatException or OverflowException
        /// and pass through unchanged.
        /// </summary>
        private static Exception InvalidDateException => new InvalidCastException();
    }
}
