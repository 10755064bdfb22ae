/*
 * Holds a custom field's value as a struct that contains either a reference to a standard value
 * from the field's list or a raw String, Double or TimeFrame; Empty means neither is set.
 * Construction normalizes the input: an empty string becomes no value, a time frame is converted
 * to days, and the Object constructor dispatches on the runtime type. Type, Value, ToString and
 * equality all check the standard value first and then the raw value's type. The implicit
 * conversions let strings, doubles and time frames be compared with == and passed wherever a
 * CustomFieldValue is expected.
 */
using System;
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;


namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The debugger steps over every member of this struct.
    /// </summary>
    [DebuggerStepThrough]
    public struct CustomFieldValue : IEquatable<CustomFieldValue>
    {
        /// <summary>
        /// The default struct value: both fields are null, so Type is Empty and Equals(null)
        /// returns true.
        /// </summary>
        public static readonly CustomFieldValue Empty = new CustomFieldValue();

        private ICustomFieldStandardValue standardValue;
        private Object value;

        public CustomFieldValue(ICustomFieldStandardValue standardValue)
        {
            // Assigning Empty first definitely assigns every field, which a struct constructor
            // must do before it may call an instance method such as Initialize.
            this = Empty;
            this.Initialize(standardValue);
        }

        public CustomFieldValue(String value)
        {
            this = Empty;
            this.Initialize(value);
        }

        public CustomFieldValue(Double value)
        {
            this = Empty;
            this.Initialize(value);
        }

        public CustomFieldValue(TimeFrame value)
        {
            this = Empty;
            this.Initialize(value);
        }

        /// <summary>
        /// Null gives Empty. Otherwise the runtime type is checked in the order standard value,
        /// String, Double, TimeFrame, and any other type, such as a boxed Int32 or Decimal, throws
        /// InvalidCastException.
        /// </summary>
        public CustomFieldValue(Object value)
        {
            this = Empty;

            if (value != null)
            {
                if (value is ICustomFieldStandardValue)
                {
                    this.Initialize((ICustomFieldStandardValue)value);
                    return;
                }
                if (value is String)
                {
                    this.Initialize((String)value);
                    return;
                }
                if (value is Double)
                {
                    this.Initialize((Double)value);
                    return;
                }
                if (value is TimeFrame)
                {
                    this.Initialize((TimeFrame)value);
                    return;
                }

                throw new InvalidCastException();
            }
        }

        private void Initialize(ICustomFieldStandardValue standardValue)
        {
            this.CoreInitialize(standardValue, null);
        }

        private void Initialize(String value)
        {
            // An empty string is stored as null, so new CustomFieldValue("") has Type Empty and
            // equals Empty.
            this.CoreInitialize(null, (value != String.Empty) ? value : null);
        }

        private void Initialize(Double value)
        {
            this.CoreInitialize(null, value);
        }

        private void Initialize(TimeFrame value)
        {
            // Stores the result of ConvertTo(TimeUnit.Day), not the frame as given. Date returns
            // it only when that result is a TimeFrame.
            this.CoreInitialize(null, value.ConvertTo(TimeUnit.Day));
        }

        /// <summary>
        /// Every caller sets only one of the two fields and passes null for the other.
        /// </summary>
        private void CoreInitialize(ICustomFieldStandardValue standardValue, Object value)
        {
            this.standardValue = standardValue;
            this.value = value;
        }

        public ICustomFieldStandardValue StandardValue
        {
            get { return this.standardValue; }
        }

        /// <summary>
        /// Text, Number and Date use "as", so each returns null when a standard value is held or
        /// the raw value is of another kind.
        /// </summary>
        public String Text
        {
            get { return this.value as String; }
        }

        public Double? Number
        {
            get { return this.value as Double?; }
        }

        public TimeFrame? Date
        {
            get { return this.value as TimeFrame?; }
        }

        /// <summary>
        /// A standard value takes precedence over the raw value, and with neither set the type is
        /// Empty.
        /// </summary>
        public CustomFieldValueType Type
        {
            get 
            {
                if (this.standardValue != null)
                {
                    return CustomFieldValueType.StandardValue;
                }
                if (this.value is String)
                {
                    return CustomFieldValueType.Text;
                }
                if (this.value is Double)
                {
                    return CustomFieldValueType.Number;
                }
                if (this.value is TimeFrame)
                {
                    return CustomFieldValueType.Date;
                }

                return CustomFieldValueType.Empty;
            }
        }

        public Object Value
        {
            get { return (this.standardValue != null) ? (Object)this.standardValue : this.value; }
        }

        /// <summary>
        /// Not part of Equals or GetHashCode, so two values that differ only here are equal. Every
        /// constructor leaves it false because each starts from Empty.
        /// </summary>
        public Boolean IsOverride 
        { 
            get;
            internal set;
        }

        /// <summary>
        /// Null unless a standard value is held, because raw values have no description.
        /// </summary>
        public String ActualDescription
        {
            get 
            { 
                return (this.standardValue != null) ? this.standardValue.Description : null;
            }
        }

        /// <summary>
        /// Double and TimeFrame use their default ToString, so a number is formatted with the
        /// current culture. An empty value gives String.Empty, not null.
        /// </summary>
        public override String ToString()
        {
            if (this.standardValue != null)
            {
                return this.standardValue.Value;
            }
            if (this.value is String)
            {
                return (String)this.value;
            }
            if (this.value is Double)
            {
                return ((Double)this.value).ToString();
            }
            if (this.value is TimeFrame)
            {
                return ((TimeFrame)this.value).ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// Only numbers use the field's Decimals, through the "n" format with that many places:
        /// with Decimals 2, 1234.5 becomes "1,234.50" under an en-US culture. Everything else falls
        /// back to ToString().
        /// </summary>
        public String ToString(ICustomFieldDefinition field)
        {
            if (this.value is Double)
            {
                return 
                    ((Double)this.value).ToString("n" + field.Decimals.ToString());
            }

            return this.ToString();
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal values produce equal hashes.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashHelper.Combine(
                HashHelper.GetHashCode(this.standardValue),
                HashHelper.GetHashCode(this.value));
        }

        /// <summary>
        /// A null object equals only an Empty value. A standard value, string, double or time frame
        /// is first wrapped in a CustomFieldValue, so new CustomFieldValue(2.5).Equals((object)2.5)
        /// is true, while any other type, such as a boxed Int32, gives false.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if (obj == null)
            {
                return (this.Type == CustomFieldValueType.Empty);
            }

            ICustomFieldStandardValue standardValue = obj as ICustomFieldStandardValue;
            if (standardValue != null)
            {
                return this.Equals(new CustomFieldValue(standardValue));
            }

            String text = obj as String;
            if (text != null)
            {
                return this.Equals((CustomFieldValue)text);
            }

            if (obj is Double)
            {
                return this.Equals((CustomFieldValue)(Double)obj);
            }
            if (obj is TimeFrame)
            {
                return this.Equals((CustomFieldValue)(TimeFrame)obj);
            }

            return (obj is CustomFieldValue) && 
                this.Equals((CustomFieldValue)obj);
        }

        /// <summary>
        /// Standard values are compared by reference, since == on an interface type is reference
        /// equality. Raw values use the stored object's Equals, and two nulls count as equal.
        /// </summary>
        public Boolean Equals(CustomFieldValue other)
        {
            return (this.standardValue == other.standardValue) && 
                (
                    (this.value == null && other.value == null) || 
                    (
                        (this.value != null) && 
                        this.value.Equals(other.value)
                    )
                );
        }

        #region Operators

        public static Boolean operator ==(CustomFieldValue x, CustomFieldValue y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(CustomFieldValue x, CustomFieldValue y)
        {
            return !x.Equals(y);
        }

        public static implicit operator CustomFieldValue(String x)
        {
            return new CustomFieldValue(x);
        }

        public static implicit operator CustomFieldValue(Double x)
        {
            return new CustomFieldValue(x);
        }

        public static implicit operator CustomFieldValue(TimeFrame x)
        {
            return new CustomFieldValue(x);
        }

        #endregion Operators
    }
}
