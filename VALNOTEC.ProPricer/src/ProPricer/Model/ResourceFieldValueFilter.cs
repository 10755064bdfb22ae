/*
 * Describes a filter over resource field standard values as one of five kinds: any, empty, a
 * specific value, plain text, or a text pattern. The payload is stored in one object field.
 * Factory methods normalize input, so null or blank input becomes Empty, and FromText can return
 * Any. CreateMatchFunc turns a filter into a predicate over standard values. Equality and hashing
 * compare the text kinds case-insensitively in the current culture and every other kind by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model
{
    public struct ResourceFieldValueFilter : IEquatable<ResourceFieldValueFilter>
    {
        readonly ResourceFieldValueFilterType type;
        readonly Object value;
        
        public static ResourceFieldValueFilter FromValue(IResourceFieldStandardValue value)
        {
            return value != null ?
                new ResourceFieldValueFilter(ResourceFieldValueFilterType.Value, value) :
                Empty;
        }

        /// <summary>
        /// Unlike FromText, the input is neither trimmed nor analysed for wildcards; anything
        /// non-empty becomes a TextPattern.
        /// </summary>
        internal static ResourceFieldValueFilter FromPattern(String value)
        {
            return String.IsNullOrEmpty(value) ?
                Empty :
                new ResourceFieldValueFilter(ResourceFieldValueFilterType.TextPattern, value);
        }

        /// <summary>
        /// Input is trimmed first, so "  abc " yields PlainText "abc" and whitespace-only input
        /// yields Empty. Text made only of wildcards becomes Any when it has no single wildcards or
        /// has group wildcards; otherwise it stays a TextPattern.
        /// </summary>
        public static ResourceFieldValueFilter FromText(String value)
        {
            value = value?.Trim();
            if (TextUtils.IsNullOrEmpty(value))
                return Empty;
            var patternInfo = PPTextMatch.GetPatternInfo(value);
            if (!patternInfo.ContainsWildcards)
                return new ResourceFieldValueFilter(ResourceFieldValueFilterType.PlainText, value);
            else if (!patternInfo.ContainsNonWildcards && (!patternInfo.ContainsSingleWildcards || patternInfo.ContainsGroupWildcards))
                return Any;
            else
                return new ResourceFieldValueFilter(ResourceFieldValueFilterType.TextPattern, value);
        }

        ResourceFieldValueFilter(ResourceFieldValueFilterType type, Object value = null)
        {
            this.type = type;
            this.value = value;
        }

        public ResourceFieldValueFilterType Type => type;
        public Boolean IsAny => type == ResourceFieldValueFilterType.Any;
        public Boolean IsEmpty => type == ResourceFieldValueFilterType.Empty;
        public Boolean IsValue => type == ResourceFieldValueFilterType.Value;
        public Boolean IsText => IsTextPattern || IsPlainText;
        public Boolean IsPlainText => type == ResourceFieldValueFilterType.PlainText;
        public Boolean IsTextPattern => type == ResourceFieldValueFilterType.TextPattern;

        /// <summary>
        /// Value and Text cast the shared payload, so each returns null when the filter is of the
        /// other kind.
        /// </summary>
        public IResourceFieldStandardValue Value => value as IResourceFieldStandardValue;
        public String Text => value as String;

        /// <summary>
        /// Differs from ToString only for Empty, where this returns String.Empty and ToString
        /// returns null; Value filters use the value's GetText instead of its ToString.
        /// </summary>
        public String GetText()
        {
            if (IsAny)
                return BOPropertyUtils.ToSystemName(MiscTexts.Any.Value);
            else if (IsValue)
                return Value.GetText();
            else if (IsText)
                return Text;
            else
                return String.Empty;
        }

        public override String ToString()
        {
            if (IsAny)
                return BOPropertyUtils.ToSystemName(MiscTexts.Any.Value);
            else if (IsValue)
                return Value.ToString();
            else if (IsText)
                return Text;
            else
                return null;
        }

        public static IEqualityComparer<String> TextComparer => StringComparer.CurrentCultureIgnoreCase;

        /// <summary>
        /// Text kinds hash through TextComparer, so "ABC" and "abc" filters hash alike, matching
        /// Equals.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashHelper.Combine((Byte)type, IsText ? TextComparer.GetHashCode(Text) : value?.GetHashCode() ?? 0);
        }

        public override Boolean Equals(Object obj)
        {
            return (obj is ResourceFieldValueFilter) && Equals((ResourceFieldValueFilter)obj);
        }

        public Boolean Equals(ResourceFieldValueFilter other)
        {
            // For non-text kinds the payloads are compared with == on object, which is reference
            // equality, so two Value filters are equal only when they hold the same value
            // instance.
            return type == other.type && (IsText ? TextComparer.Equals(Text, other.Text) : value == other.value);
        }

        static readonly Func<IResourceFieldStandardValue, Boolean> MatchAny = Filters<IResourceFieldStandardValue>.Any;

        /// <summary>
        /// Empty matches only a null standard value.
        /// </summary>
        static readonly Func<IResourceFieldStandardValue, Boolean> MatchEmpty = source =>
            source == null;

        /// <summary>
        /// The kinds are checked in order, and the final branch handles PlainText and any type not
        /// tested above. A pattern filter builds its regex once here, so reuse the returned
        /// function rather than calling this per item.
        /// </summary>
        public Func<IResourceFieldStandardValue, Boolean> CreateMatchFunc()
        {
            if (IsAny)
                return MatchAny;
            else if (IsValue)
                return MatchValue(Value);
            else if (IsEmpty)
                return MatchEmpty;
            else if (IsTextPattern)
                return MatchPattern(Text);
            else
                return MatchText(Text);
        }

        static Func<IResourceFieldStandardValue, Boolean> MatchValue(IResourceFieldStandardValue target)
        {
            return source => source == target;
        }

        static Func<IResourceFieldStandardValue, Boolean> MatchText(String target)
        {
            // Matches a non-null source whose TextValue equals the target, ignoring case in the
            // current culture; a null source never matches.
            return source => source != null && target.Equals(source.TextValue, StringComparison.CurrentCultureIgnoreCase);
        }

        static Func<IResourceFieldStandardValue, Boolean> MatchPattern(String target)
        {
            var match = PPTextMatch.CreateRegex(target);
            return source => source != null && match.IsMatch(source.TextValue);
        }

        public static readonly ResourceFieldValueFilter Any = new ResourceFieldValueFilter(ResourceFieldValueFilterType.Any, null);
        public static readonly ResourceFieldValueFilter Empty = new ResourceFieldValueFilter(ResourceFieldValueFilterType.Empty, null);

        public static Boolean operator ==(ResourceFieldValueFilter x, ResourceFieldValueFilter y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(ResourceFieldValueFilter x, ResourceFieldValueFilter y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Lets the Any and Null marker values be used directly where a filter is expected, mapping
        /// to the Any and Empty filters.
        /// </summary>
        public static implicit operator ResourceFieldValueFilter(Any x)
        {
            return ResourceFieldValueFilter.Any;
        }

        public static implicit operator ResourceFieldValueFilter(Null x)
        {
            return ResourceFieldValueFilter.Empty;
        }
    }
}
