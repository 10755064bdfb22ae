/*
 * Wraps one summary-field value for import as a struct that holds at most one of a title, a
 * standard value, or a raw string, double or DateTime. Every constructor goes through
 * CoreInitialize, which sets all three slots together, so whatever was not chosen stays null. The
 * getters read the filled slot in a fixed priority: title first, then standard value, then the raw
 * value. CETitle and CESummaryFieldStandardValue are read-only carriers built from the ProPricer
 * model types. The implicit operators let callers pass any supported kind wherever a
 * CESummaryFieldValue is expected.
 */
using System;
using System.Web;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import
{
    public class CETitle
    {
        public CETitle(string name, string description, CETitle parentTitle)
        {
            Name = name;
            Description = description;
            ParentTitle = parentTitle;
        }

        /// <summary>
        /// Converts a model Title by recursing into ParentTitle, so the whole ancestor chain is
        /// copied; a title with no parent ends the recursion with a null ParentTitle.
        /// </summary>
        public CETitle(Title title)
            : this(title.Name, title.Description, title.ParentTitle != null ? new CETitle(title.ParentTitle) : null)
        {
        }

        public string Name { get; }

        public string Description { get; }

        public CETitle ParentTitle { get; }
    }

    public class CESummaryFieldStandardValue
    {
        public CESummaryFieldStandardValue(string name, string description)
        {
            Name = name;
            Description = description;
        }

        /// <summary>
        /// The model's Value becomes Name, which is what ToString of a wrapping CESummaryFieldValue
        /// returns.
        /// </summary>
        public CESummaryFieldStandardValue(SummaryFieldStandardValue standardValue)
            : this(standardValue.Value, standardValue.Description)
        {
        }

        public string Name { get; }

        public string Description { get; }
    }

    public struct CESummaryFieldValue
    {
        private CETitle title;
        private CESummaryFieldStandardValue standardValue;
        private object value;

        /// <summary>
        /// The default struct, with all three slots null: HasValue is false, Type is Empty and
        /// ToString returns an empty string.
        /// </summary>
        public static readonly CESummaryFieldValue Empty = new CESummaryFieldValue();

        /// <summary>
        /// Each constructor chains to this() so that every field of the struct is definitely
        /// assigned before the instance method Initialize is called.
        /// </summary>
        public CESummaryFieldValue(CETitle title)
            : this()
        {
            Initialize(title);
        }

        public CESummaryFieldValue(CESummaryFieldStandardValue standardValue)
            : this()
        {
            Initialize(standardValue);
        }

        public CESummaryFieldValue(string value)
            : this()
        {
            Initialize(value);
        }

        public CESummaryFieldValue(double value)
            : this()
        {
            Initialize(value);
        }

        public CESummaryFieldValue(DateTime value)
            : this()
        {
            Initialize(value);
        }

        /// <summary>
        /// Dispatches a boxed value to the matching Initialize overload. Null leaves the struct
        /// equal to Empty. Any other type throws InvalidCastException, including a boxed int or
        /// float, because only an exact double matches.
        /// </summary>
        public CESummaryFieldValue(object value)
            : this()
        {
            if (value != null)
            {
                if (value is CETitle)
                {
                    Initialize((CETitle)value);
                    return;
                }
                if (value is CESummaryFieldStandardValue)
                {
                    Initialize((CESummaryFieldStandardValue)value);
                    return;
                }
                if (value is string)
                {
                    Initialize((string)value);
                    return;
                }
                if (value is double)
                {
                    Initialize((double)value);
                    return;
                }
                if (value is DateTime)
                {
                    Initialize((DateTime)value);
                    return;
                }
                throw new InvalidCastException();
            }
        }

        private void Initialize(CETitle title)
        {
            CoreInitialize(title, null, null);
        }

        private void Initialize(CESummaryFieldStandardValue standardValue)
        {
            CoreInitialize(null, standardValue, null);
        }

        private void Initialize(string value)
        {
            // An empty string is stored as null, so new CESummaryFieldValue("") has HasValue false
            // and Type Empty, and AddPBS rejects it.
            CoreInitialize(null, null, value != string.Empty ? value : null);
        }

        private void Initialize(double value)
        {
            CoreInitialize(null, null, value);
        }

        private void Initialize(DateTime value)
        {
            CoreInitialize(null, null, value);
        }

        /// <summary>
        /// Assigns all three slots at once, so the slots that were not chosen are null.
        /// </summary>
        private void CoreInitialize(CETitle title, CESummaryFieldStandardValue standardValue, object value)
        {
            this.title = title;
            this.standardValue = standardValue;
            this.value = value;
        }

        public CETitle Title
        {
            get { return title; }
        }

        public CESummaryFieldStandardValue StandardValue
        {
            get { return standardValue; }
        }

        public string Text
        {
            // A type-test cast, so it yields null rather than throwing when a number or date is
            // stored; Number and Date below work the same way for their own types.
            get { return value as string; }
        }

        public double? Number
        {
            get { return value as double?; }
        }

        public DateTime? Date
        {
            get { return value as DateTime?; }
        }

        public bool HasValue
        {
            get { return value != null || title != null || standardValue != null; }
        }

        public object Value
        {
            // Returns the first filled slot in the same priority order as Type: a CETitle, a
            // CESummaryFieldStandardValue, or the boxed string, double or DateTime.
            get { return title != null ? (object)title : standardValue != null ? (object)standardValue : value; }
        }

        public string Description
        {
            // Only titles and standard values carry a description; text, numbers and dates give
            // null.
            get
            {
                if (title != null)
                {
                    return title.Description;
                }
                if (standardValue != null)
                {
                    return standardValue.Description;
                }
                
                return null;
            }
        }

        public CESummaryFieldValueType Type
        {
            get
            {
                if (title != null)
                {
                    return CESummaryFieldValueType.Title;
                }
                if (standardValue != null)
                {
                    return CESummaryFieldValueType.StandardValue;
                }
                if (value == null)
                {
                    return CESummaryFieldValueType.Empty;
                }
                if (value is string)
                {
                    return CESummaryFieldValueType.Text;
                }
                if (value is double)
                {
                    return CESummaryFieldValueType.Number;
                }
                // No constructor stores anything in value other than a string, double or DateTime,
                // so only a DateTime reaches this fallthrough.
                return CESummaryFieldValueType.Date;
            }
        }

        /// <summary>
        /// Returns the name for titles and standard values. Numbers use double.ToString and dates
        /// use ToShortDateString, and both follow the current culture.
        /// </summary>
        public override string ToString()
        {
            if (title != null)
            {
                return title.Name;
            }
            if (standardValue != null)
            {
                return standardValue.Name;
            }
            if (value == null)
            {
                return string.Empty;
            }
            string text = value as string;
            if (text != null)
            {
                return text;
            }
            if (value is double)
            {
                return ((double)value).ToString();
            }
            return ((DateTime)value).ToShortDateString();
        }

        public static implicit operator CESummaryFieldValue(CETitle x)
        {
            return new CESummaryFieldValue(x);
        }

        /// <summary>
        /// Takes the ProPricer model type and wraps it first; a null argument maps to Empty rather
        /// than being dereferenced.
        /// </summary>
        public static implicit operator CESummaryFieldValue(SummaryFieldStandardValue x)
        {
            return x != null ? new CESummaryFieldValue(new CESummaryFieldStandardValue(x)) : Empty;
        }

        public static implicit operator CESummaryFieldValue(string x)
        {
            return new CESummaryFieldValue(x);
        }

        public static implicit operator CESummaryFieldValue(double x)
        {
            return new CESummaryFieldValue(x);
        }

        public static implicit operator CESummaryFieldValue(DateTime x)
        {
            return new CESummaryFieldValue(x);
        }
    }
}
