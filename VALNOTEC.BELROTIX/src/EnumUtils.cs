/*
 * Extension helpers that reach an enum member's declared field through reflection to read its
 * attributes, and that parse strings into enum values. GetName resolves the member name, GetField
 * looks the field up by that name, and the attribute helpers read attributes from that field.
 * ToEnum wraps Enum.Parse and throws on bad input, while AsEnum catches every failure and returns
 * null instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace VALNOTEC.BELROTIX
{
    public static class EnumUtils
    {
        [DebuggerStepThrough]
        public static string GetName(this Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Enum.GetName returns null when the value matches no single declared member, such as
            // a combination of flags or an out-of-range number cast to the enum, and that case is
            // turned into ArgumentOutOfRangeException.
            string name = Enum.GetName(value.GetType(), value);

            if (name == null)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            return name;
        }

        [DebuggerStepThrough]
        public static FieldInfo GetField(this Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Because the name comes from GetName, an undefined value throws before any field
            // lookup is made, so the returned field always belongs to a declared member.
            return value.GetType()
                        .GetRuntimeField(value.GetName());
        }

        [DebuggerStepThrough]
        public static IEnumerable<Attribute> GetAttributes(this Enum value)
        {
            // A null value reaches GetField and throws ArgumentNullException there.
            var field      = value.GetField();
            var attributes = field.GetCustomAttributes();

            return attributes;
        }

        [DebuggerStepThrough]
        public static IEnumerable<Attribute> GetAttributes<TAttribute>(this Enum value)
            where TAttribute : Attribute
        {
            var field      = value.GetField();
            // The TAttribute results are returned as IEnumerable<Attribute> through covariance, so
            // callers must cast each item to use TAttribute members.
            var attributes = field.GetCustomAttributes<TAttribute>();

            return attributes;
        }

        [DebuggerStepThrough]
        public static TAttribute GetAttribute<TAttribute>(this Enum value)
            where TAttribute : Attribute
        {
            var field     = value.GetField();
            // Returns null when the field has no TAttribute, and throws AmbiguousMatchException
            // when it has more than one.
            var attribute = field.GetCustomAttribute<TAttribute>();

            return attribute;
        }

        [DebuggerStepThrough]
        public static T ToEnum<T>(this string source)
            where T : struct, IConvertible, IFormattable
        {
            return source.ToEnum<T>(false);
        }

        [DebuggerStepThrough]
        public static T ToEnum<T>(this string source, bool ignoreCase)
            where T : struct, IConvertible, IFormattable
        {
            // Enum.Parse also accepts numeric strings and comma-separated names, so "42" parses
            // even if no member has that value; null input throws ArgumentNullException.
            return (T) Enum.Parse(typeof(T), source, ignoreCase);
        }

        [DebuggerStepThrough]
        public static T? AsEnum<T>(this string source)
            where T : struct, IConvertible, IFormattable
        {
            return source.AsEnum<T>(false);
        }

        [DebuggerStepThrough]
        public static T? AsEnum<T>(this string source, bool ignoreCase)
            where T : struct, IConvertible, IFormattable
        {
            // Any failure from the parse, including null or unknown names, is swallowed and
            // becomes a null result.
            try
            {
                return source.ToEnum<T>(ignoreCase);
            }
            catch
            {
                return null;
            }
        }
    }
}
