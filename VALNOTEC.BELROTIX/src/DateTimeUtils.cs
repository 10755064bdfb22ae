/*
 * Formats dates as ISO 8601 text using invariant culture, so digits and separators stay the same
 * whatever the thread culture is.
 */
using System;
using System.Globalization;

namespace VALNOTEC.BELROTIX
{
    public static class DateTimeUtils
    {
        public const string ISO8601Format    = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// The zzz specifier appends the offset as hours and minutes with a sign, such as +02:00,
        /// so a zero offset gives +00:00 rather than Z.
        /// </summary>
        public const string ISO8601UtcFormat = "yyyy-MM-ddTHH:mm:sszzz";

        public static string ToISO8601Format(this DateTimeOffset date)
        {
            return date.ToString(ISO8601UtcFormat, CultureInfo.InvariantCulture);
        }

        public static string ToISO8601Format(this DateTime date)
        {
            return date.ToString(ISO8601Format, CultureInfo.InvariantCulture);
        }
    }
}
