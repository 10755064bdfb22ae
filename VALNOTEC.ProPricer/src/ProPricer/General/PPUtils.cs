/*
 * Small shared helpers: null-tolerant array utilities, and PPInfo, which holds the application's
 * culture setting and derives number and date formats from it. PPInfo.ActualCulture is the culture
 * the shown code uses when no provider is given; short date patterns come from the Windows
 * locale's date order through GetLocaleInfo, and FormatMaterialQuantity prints quantities with
 * between a minimum and six decimals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.General
{
    internal static class ArrayUtils
    {
        public static int GetLength<T>(this T[] target)
        {
            return target != null ? target.Length : 0;
        }

        /// <summary>
        /// A null array counts as length 0, so null and an empty array are equal; two nulls or the
        /// same instance return true at once. Elements are compared with the given comparer or the
        /// default one.
        /// </summary>
        public static bool Equals<T>(T[] x, T[] y, IEqualityComparer<T> comparer = null)
        {
            if (x == y)
                return true;

            var xlen = x.GetLength();

            if (xlen != y.GetLength())
                return false;
            if (xlen == 0)
                return true;

            comparer = comparer ?? EqualityComparer<T>.Default;

            for (int i = 0; i < x.Length; i++)
            {
                if (!comparer.Equals(x[i], y[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A null array and null elements both count as length 0.
        /// </summary>
        public static int GetMaxItemLength(this string[] x)
        {
            int result = 0;

            if (x != null)
            {
                foreach (var e in x)
                    result = Math.Max(result, e != null ? e.Length : 0);
            }

            return result;
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static class PPInfo
    {
        /// <summary>
        /// Setting this overrides the thread culture for everything that goes through
        /// ActualCulture; null falls back to CultureInfo.CurrentCulture on each read.
        /// </summary>
        public static CultureInfo Culture;

        private const int LOCALE_IDATE = 0x21;

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetLocaleInfo(int Locale, int LCType, System.Text.StringBuilder lpLCData, int cchData);

        public static CustomVersion CustomVersion => CustomVersion.Generic;
        public static CultureInfo ActualCulture => Culture ?? CultureInfo.CurrentCulture;
        public static NumberFormatInfo NumberFormat => ActualCulture.NumberFormat;
        public static DateTimeFormatInfo DateTimeFormat => ActualCulture.DateTimeFormat;

        public static string GetShortDateFormat() => GetShortDateFormat(ActualCulture);

        public static string GetShortDateFormat(IFormatProvider provider)
        {
            // A provider that is not a CultureInfo falls back to ActualCulture for the date order.
            // Orders 0, 1 and 2 (month-day-year, day-month-year, year-month-day) map to fixed
            // four-digit-year patterns whose slash becomes the culture's separator when
            // formatting; otherwise the provider's own short date pattern is used.
            var info = provider as CultureInfo ?? ActualCulture;
            var order = GetShortDateFormatOrder(info);

            if (order >= 0)
            {
                switch (order)
                {
                    case 0: return "MM/dd/yyyy";
                    case 1: return "dd/MM/yyyy";
                    case 2: return "yyyy/MM/dd";
                }
            }

            var format = (DateTimeFormatInfo)provider?.GetFormat(typeof(DateTimeFormatInfo));
            if (format == null)
                format = DateTimeFormat;

            return format.ShortDatePattern;
        }

        public static int GetShortDateFormatOrder() => GetShortDateFormatOrder(ActualCulture);

        public static int GetShortDateFormatOrder(CultureInfo cultureInfo)
        {
            // Making buffer
            var result = new System.Text.StringBuilder(2);
            // LOCALE_IDATE yields one digit, so a capacity of 2 leaves room for it and the
            // terminating null. A failed call or a non-numeric answer gives -1.
            if (GetLocaleInfo(cultureInfo.LCID, LOCALE_IDATE, result, result.Capacity) > 0)
            {
                if (Int32.TryParse(result.ToString(), out int value))
                    return value;
            }

            return -1;
        }

        /// <summary>
        /// Formats with group separators and six decimals, then trims trailing zeros down to
        /// minPrecision decimals: 1234.5 with minPrecision 2 gives "1,234.50" in English, and 3
        /// with minPrecision 0 trims all six zeros and drops the decimal separator, giving "3". A
        /// minPrecision of 6 or more keeps all six decimals.
        /// </summary>
        public static string FormatMaterialQuantity(double value, int minPrecision)
        {
            const int maxPrecision = 6;

            var minPrecisionText = "n" + maxPrecision.ToString();

            string result = value.ToString(minPrecisionText, PPInfo.ActualCulture);

            int len = result.Length;
            int precision = maxPrecision;

            while (precision > minPrecision && result[len - 1] == '0')
            {
                len--;
                precision--;
            }

            if (len < result.Length)
            {
                // Removes the one-character decimal separator when no decimals remain.
                if (precision == 0)
                    len--;

                result = result.Substring(0, len);
            }

            return result;
        }
    }
}
