/*
 * Wraps strings in two value types. Text must hold a value: its constructor rejects whatever
 * TextUtils.IsNullOrEmpty flags, and only a default-initialized Text has no value. NText is
 * optional text: it stores an empty string as null, so "no value" has a single form. Implicit
 * conversions link string, Text and NText. Text-to-NText never throws, while NText-to-Text is
 * explicit because it can fail.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    [DebuggerDisplay("{DebugDisplay(),nq}")]
    public struct Text
    {
        /// <summary>
        /// Null only in a default-initialized struct, such as a field that was never assigned,
        /// because the constructor refuses null and rejected values; HasValue relies on that.
        /// </summary>
        private string value;

        // Initialization

        public Text(string value) 
        {
            if (TextUtils.IsNullOrEmpty(value)) throw new ArgumentException("Invalid value.");

            this.value = value; 
        }

        // Value access

        public bool HasValue
        {
            get { return this.value != null; }
        }

        public string Value
        {
            get
            {
                // A default Text throws here instead of returning null, so a missing value shows
                // up at the first read.
                if (!this.HasValue) throw new InvalidOperationException("Value is undefined.");

                return this.value;
            }
        }

        public override string ToString()
        {
            // Goes through Value, so formatting a default Text throws as well.
            return this.Value;
        }

        // Conversions

        public NText ToNText()
        {
            // A default Text becomes NText.Empty here instead of throwing, which makes the
            // implicit conversion to NText always succeed.
            return this.HasValue ? new NText(this.Value) : NText.Empty;
        }

        public static implicit operator Text(string value)
        {
            // Assigning a string that the constructor rejects to a Text throws ArgumentException
            // at the point of assignment.
            return new Text(value);
        }

        public static implicit operator string(Text value)
        {
            return value.Value;
        }

        public static implicit operator NText(Text value)
        {
            return value.ToNText();
        }

        // Debugging

        private string DebugDisplay()
        {
            return !this.HasValue ? "(Invalid)" : '"' + this.value + '"';
        }
    }
    
    [Serializable]
    [DebuggerDisplay("{DebugDisplay(),nq}")]
    public struct NText
    {
        /// <summary>
        /// Null means no value, and an empty string is never stored, so "" and null both give
        /// HasValue false.
        /// </summary>
        private string value;

        // Constants

        public static readonly NText Empty;

        // Initialization

        public NText(string value) { this.value = value != string.Empty ? value : null; }

        // Value access

        public bool HasValue
        {
            get { return this.value != null; }
        }

        public Text Value
        {
            // The Text constructor does the check, so reading Value on an empty NText throws
            // ArgumentException rather than InvalidOperationException.
            get { return new Text(this.value); }
        }

        public override string ToString()
        {
            // No value comes back as "", so "" -> NText -> string gives "" again, while ToDbString
            // keeps the null.
            return this.value ?? string.Empty;
        }

        internal string ToDbString()
        {
            return this.value;
        }

        // Conversions

        public static implicit operator NText(string value)
        {
            return new NText(value);
        }

        public static implicit operator string(NText value)
        {
            return value.ToString();
        }

        public static implicit operator NText(Null value)
        {
            // Both this Null type and DBNull convert to Empty, so either can be assigned directly
            // to an NText.
            return Empty;
        }

        public static implicit operator NText(DBNull value)
        {
            return Empty;
        }

        public static explicit operator Text(NText value)
        {
            // Explicit because it throws for an NText without a value.
            return value.Value;
        }

        // Debugging

        private string DebugDisplay()
        {
            return '"' + this.ToString() + '"';
        }
    }
}
