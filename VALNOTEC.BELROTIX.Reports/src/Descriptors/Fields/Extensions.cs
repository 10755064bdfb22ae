/*
 * Maps the DataValueType enum to CLR types and default values for data fields.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields
{
    using System;

    public static class Extensions
    {
        /// <summary>
        /// Date maps to the nullable DateTime? so a missing date can be held; any enum value not
        /// listed here gives null.
        /// </summary>
        public static Type ToType(this DataValueType source)
        {
            if (source == DataValueType.Bool)
            {
                return typeof(bool);
            }
            else if (source == DataValueType.Double)
            {
                return typeof(double);
            }
            else if (source == DataValueType.Int)
            {
                return typeof(int);
            }
            else if (source == DataValueType.Text)
            {
                return typeof(string);
            }
            else if (source == DataValueType.Date)
            {
                return typeof(DateTime?);
            }

            return null;
        }

        /// <summary>
        /// Date and any unlisted value give null. Int and Double give boxed zeros of their own CLR
        /// type, so the default matches what ToType reports.
        /// </summary>
        public static object DefaultValue(this DataValueType source)
        {
            if (source == DataValueType.Int)
            {
                return 0;
            }
            else if (source == DataValueType.Double)
            {
                return 0d;
            }
            else if (source == DataValueType.Text)
            {
                return string.Empty;
            }
            else if (source == DataValueType.Bool)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Only Text counts as nullable here, even though ToType maps Date to a nullable type.
        /// </summary>
        public static bool IsNullable(this DataValueType source)
        {
            return source == DataValueType.Text;
        }
    }
}
