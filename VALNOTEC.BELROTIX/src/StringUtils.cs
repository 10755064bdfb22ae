/*
 * String extension helpers for presence checks, comparisons, joining, URL building, format
 * validation and lenient parsing. HasValue rejects only null or empty strings, while IsPresent
 * also rejects whitespace, and the other helpers choose between these two. The Ensure methods run
 * one of these checks and throw the exception produced by the caller's factory, which is only
 * invoked on failure. The parse helpers return a default value unless asked to throw
 * InvalidCastException.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

namespace VALNOTEC.BELROTIX
{
    public static class StringUtils
    {
        [DebuggerStepThrough]
        public static bool HasValue(this string source)
        {
            // A whitespace-only string counts as having a value here, unlike IsPresent.
            return !string.IsNullOrEmpty(source);
        }

        [DebuggerStepThrough]
        public static bool IsPresent(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        [DebuggerStepThrough]
        public static bool IsExactMatch(this string source, string target)
        {
            return string.Equals(source, target, StringComparison.Ordinal);
        }

        [DebuggerStepThrough]
        public static bool IsMatch(this string source, string target)
        {
            // Ordinal comparison ignores the current culture; the Culture variants below use the
            // current culture's rules.
            return string.Equals(source, target, StringComparison.OrdinalIgnoreCase);
        }

        [DebuggerStepThrough]
        public static bool IsExactCultureMatch(this string source, string target)
        {
            return string.Equals(source, target, StringComparison.CurrentCulture);
        }

        [DebuggerStepThrough]
        public static bool IsCultureMatch(this string source, string target)
        {
            return string.Equals(source, target, StringComparison.CurrentCultureIgnoreCase);
        }

        [DebuggerStepThrough]
        public static string AddIfIsPresent(this string source, string target, string separator = ", ")
        {
            // When the source is empty, any non-empty target is returned as it is, even
            // whitespace. Example: (null, " ") gives " ", ("a", " ") gives "a", and ("a", "b")
            // gives "a, b".
            if (!source.HasValue())
            {
                return target.HasValue() ? target : string.Empty;
            }

            return target.IsPresent() ? source + separator + target : source;
        }

        [DebuggerStepThrough]
        public static string IfNoValueUse(this string source, string value)
        {
            return source.HasValue() ? source : value;
        }

        [DebuggerStepThrough]
        public static string RemoveFirstChar(this string text)
        {
            // Throws ArgumentOutOfRangeException for an empty string, as does RemoveLastChar
            // below.
            return text.Remove(0, 1);
        }

        [DebuggerStepThrough]
        public static string RemoveLastChar(this string text)
        {
            return text.Remove(text.Length - 1, 1);
        }

        [DebuggerStepThrough]
        public static string EnsureTrailingSlash(this string url)
        {
            // Only one slash is added when missing, so a string already ending in "/" is returned
            // unchanged.
            return url + (!url.EndsWith("/") ? "/" : string.Empty);
        }

        [DebuggerStepThrough]
        public static string BuildUrlFromScheme(this string scheme, string domain, string path = null)
        {
            if (!scheme.IsPresent() || !domain.IsPresent()) return string.Empty;
            // The path is joined with one "/" and not trimmed, so a path that starts with "/"
            // yields a double slash.
            return scheme + "://" + domain + (path.IsPresent() ? "/" + path : string.Empty);
        }

        [DebuggerStepThrough]
        public static bool IsValidAbsoluteUrl(this string value)
        {
            return Uri.IsWellFormedUriString(value, UriKind.Absolute);
        }

        [DebuggerStepThrough]
        public static bool IsContainedWithinParenthesis(this string value)
        {
            // Requires more than two characters, so "()" is false and "(a)" is true.
            return value.Length > 2 && value[0] == '(' && value[value.Length - 1] == ')';
        }

        [DebuggerStepThrough]
        public static bool IsLengthEqualOrGreaterThan(this string source, int length)
        {
            // A null string counts as length 0, so IsLengthEqualOrGreaterThan(null, 0) is true.
            return (source?.Length ?? 0) >= length;
        }

        [DebuggerStepThrough]
        public static bool IsLengthGreaterThan(this string source, int length)
        {
            return (source?.Length ?? 0) > length;
        }

        [DebuggerStepThrough]
        public static bool IsValidEmail(this string value)
        {
            if (!value.IsPresent())
                return false;

            try
            {
                // Everything after the first @ goes through DomainMapper so an internationalised
                // domain is converted to its ASCII form before matching. Each regex has a timeout,
                // and timeouts and mapping errors are caught below as invalid.
                value = Regex.Replace(value, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
                // Case-insensitive check that the local part is either quoted or dot-separated
                // characters, followed by @ and a domain that is either a bracketed IPv4 literal
                // or dotted labels.
                return Regex.IsMatch(value, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            var idn = new System.Globalization.IdnMapping();

            // Group 1 is the @ and group 2 the domain text, which IdnMapping.GetAscii converts; it
            // throws ArgumentException for labels that are not valid.
            var domainName = match.Groups[2].Value;
            domainName = idn.GetAscii(domainName);
            return match.Groups[1].Value + domainName;
        }

        public static bool IsValidFileName(this string value)
        {
            if(!value.IsPresent())
                return false;

            try
            {
                // Only the last path segment is checked, so "dir/name.txt" is judged by
                // "name.txt"; GetFullPath errors on malformed paths are caught as invalid.
                var filename = Path.GetFileName(Path.GetFullPath(value));
                if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DebuggerStepThrough]
        public static bool ToBoolean(this string source, bool defaultValue = default(bool), bool throwException = false)
        {
            bool result = defaultValue;

            // TryParse accepts "true" or "false" in any case with surrounding whitespace, but not
            // "1" or "yes".
            if (bool.TryParse(source, out result))
            {
                return result;
            }

            if (!throwException)
            {
                return defaultValue;
            }

            throw new InvalidCastException();
        }

        [DebuggerStepThrough]
        public static Guid ToGuid(this string source, bool throwException = false)
        {
            // On failure without throwing, Guid.Empty is returned, so callers cannot tell a failed
            // parse from an empty Guid.
            Guid result = Guid.Empty;

            if (!Guid.TryParse(source, out result) && throwException)
            {
                throw new InvalidCastException();
            }

            return result;
        }

        [DebuggerStepThrough]
        public static int ToInt(this string source, int defaultValue = default(int), bool throwException = false)
        {
            int result = defaultValue;

            // Uses the current culture; overflow such as "2147483648" fails and falls back to the
            // default value.
            if (int.TryParse(source, out result))
            {
                return result;
            }

            if (!throwException)
            {
                return defaultValue;
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Both null and empty strings trigger the exception, but whitespace passes.
        /// </summary>
        public static void EnsureHasValue(this string source, Func<Exception> exceptionFactory)
        {
            if (!source.HasValue())
            {
                throw exceptionFactory();
            }
        }

        public static void EnsureMaxLength(this string source, int length, Func<Exception> exceptionFactory)
        {
            // A null string counts as length 0 and always passes.
            if (source.IsLengthGreaterThan(length))
            {
                throw exceptionFactory();
            }
        }

        public static void EnsureIsNotContainedWithinParenthesis(this string source, Func<Exception> exceptionFactory)
        {
            if (source.IsContainedWithinParenthesis())
            {
                throw exceptionFactory();
            }
        }

        public static void EnsureValidFileName(this string source, Func<Exception> exceptionFactory)
        {
            if (!source.IsValidFileName())
            {
                throw exceptionFactory();
            }
        }

        public static void EnsureValidUrl(this string source, Func<Exception> exceptionFactory)
        {
            // Passes only strings that Uri.IsWellFormedUriString accepts as absolute, so relative
            // paths trigger the exception.
            if (!source.IsValidAbsoluteUrl())
            {
                throw exceptionFactory();
            }
        }
    }
}
