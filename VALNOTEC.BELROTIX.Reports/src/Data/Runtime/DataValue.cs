/*
 * Represents a single report cell value as a small tagged struct in which Type tells which of two
 * stores holds the value. Text and the special markers live in an object field, while numbers,
 * flags and dates share one overlapping Storage block. The To* accessors return a typed value only
 * when Type matches and throw InvalidCastException otherwise. Double values are held as decimal
 * and converted back on read, and the implicit conversions turn null into Undefined and an empty
 * string into Empty.
 */
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using System;
using System.Runtime.InteropServices;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public struct DataValue
    {
        /// <summary>
        /// The marker values carry a SpecialValue in the object field; Empty carries null.
        /// </summary>
        public static readonly DataValue Undefined = new DataValue(DataValueType.Undefined, SpecialValue.Undefined);
        public static readonly DataValue Undetermined = new DataValue(DataValueType.Undetermined, SpecialValue.Undetermined);
        public static readonly DataValue Mixed = new DataValue(DataValueType.Mixed, SpecialValue.Mixed);
        public static readonly DataValue Empty = new DataValue(DataValueType.Empty, null);

        private object value;
        private Storage storage;
        private DataValue(DataValueType type)
        {
            // Zeroes value and storage before Type is set, so every constructor starts from a
            // fully assigned struct.
            this = new DataValue();
            Type = type;
        }

        private DataValue(DataValueType type, SpecialValue value) : this(type)
        {
            this.value = value;
        }

        public DataValue(string value) : this(DataValueType.Text)
        {
            this.value = value;
        }

        /// <summary>
        /// All four fields start at offset 0, so writing one overwrites the others; only the field
        /// matching Type is meaningful.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct Storage
        {
            [FieldOffset(0)]
            public decimal DecimalValue;

            [FieldOffset(0)]
            public int IntValue;

            [FieldOffset(0)]
            public bool BoolValue;

            [FieldOffset(0)]
            public DateTime DateValue;
        }

        public DataValue(double value) : this(DataValueType.Double)
        {
            try
            {
                storage.DecimalValue = (decimal)value;
            }
            catch (OverflowException)
            {
                // NaN, infinities and magnitudes beyond the decimal range have no decimal form.
                this = Undefined;
            }
        }

        public DataValue(decimal value) : this(DataValueType.Double)
        {
            storage.DecimalValue = value;
        }

        public DataValue(int value) : this(DataValueType.Int)
        {
            storage.IntValue = value;
        }

        public DataValue(bool value) : this(DataValueType.Bool)
        {
            storage.BoolValue = value;
        }

        public DataValue(DateTime value) : this(DataValueType.Date)
        {
            storage.DateValue = value;
        }

        public DataValueType Type { get; }

        public bool IsUndefined()
        {
            return Type == DataValueType.Undefined;
        }

        public bool IsUndetermined()
        {
            return Type == DataValueType.Undetermined;
        }

        public bool IsMixed()
        {
            return Type == DataValueType.Mixed;
        }

        public bool IsEmpty()
        {
            return Type == DataValueType.Empty;
        }

        /// <summary>
        /// True for Text and every type declared after it in DataValueType, the ordering this
        /// comparison depends on.
        /// </summary>
        public bool IsValue()
        {
            return Type >= DataValueType.Text;
        }

        public string ToText()
        {
            if (Type == DataValueType.Text)
            {
                return (string)value;
            }

            throw new InvalidCastException();
        }

        public decimal ToDecimal()
        {
            // Valid for both double and decimal input, which share the Double type.
            return Cast(ref storage.DecimalValue, DataValueType.Double);
        }

        public double ToDouble()
        {
            return (double)ToDecimal();
        }

        public int ToInt()
        {
            return Cast(ref storage.IntValue, DataValueType.Int);
        }

        public bool ToBool()
        {
            return Cast(ref storage.BoolValue, DataValueType.Bool);
        }

        public DateTime ToDate()
        {
            return Cast(ref storage.DateValue, DataValueType.Date);
        }

        /// <summary>
        /// Takes the storage field by reference and returns it only when Type matches, so a
        /// mismatched accessor throws instead of reading another field's bytes.
        /// </summary>
        private T Cast<T>(ref T value, DataValueType valueType) where T : struct
        {
            if (Type == valueType)
            {
                return value;
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Double-typed numbers come back as double, not decimal, and Undefined returns its
        /// SpecialValue marker; every type without a case returns the object field, such as the
        /// string for Text or null for Empty.
        /// </summary>
        public object ToObject()
        {
            switch (Type)
            {
                case DataValueType.Undefined:
                    return SpecialValue.Undefined;
                case DataValueType.Double:
                    return (double)storage.DecimalValue;
                case DataValueType.Int:
                    return storage.IntValue;
                case DataValueType.Bool:
                    return storage.BoolValue;
                case DataValueType.Date:
                    return storage.DateValue;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Empty gives an empty string and Undefined the marker's text; types without a case call
        /// ToString on the object field.
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case DataValueType.Undefined:
                    return SpecialValue.Undefined.Text;
                case DataValueType.Empty:
                    return string.Empty;
                case DataValueType.Double:
                    return storage.DecimalValue.ToString();
                case DataValueType.Int:
                    return storage.IntValue.ToString();
                case DataValueType.Bool:
                    return storage.BoolValue.ToString();
                case DataValueType.Date:
                    return storage.DateValue.ToString();
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// null becomes Undefined and an empty string Empty, so through this conversion only
        /// non-empty text becomes Text.
        /// </summary>
        public static implicit operator DataValue(string value)
        {
            if (value == null)
            {
                return Undefined;
            }

            if(value == string.Empty)
            {
                return Empty;
            }

            return new DataValue(value);
        }

        /// <summary>
        /// Each nullable conversion maps a missing value to Undefined; short and byte widen to Int,
        /// and a double NaN or infinity ends up Undefined through the constructor.
        /// </summary>
        public static implicit operator DataValue(double ?value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue(value.Value);
        }

        public static implicit operator DataValue(decimal? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue(value.Value);
        }

        public static implicit operator DataValue(int? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue(value.Value);
        }

        public static implicit operator DataValue(short ? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue((int)value.Value);
        }

        public static implicit operator DataValue(byte? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue((int)value.Value);
        }

        public static implicit operator DataValue(bool? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue(value.Value);
        }

        public static implicit operator DataValue(DateTime? value)
        {
            if (!value.HasValue)
            {
                return Undefined;
            }

            return new DataValue(value.Value);
        }
    }
}
