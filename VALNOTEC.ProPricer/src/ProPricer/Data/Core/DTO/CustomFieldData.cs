/*
 * Holds one custom field value in one of two forms: a reference to a standard value in ValueId, or
 * a loose object in Value. It serializes that value as a type tag followed by the matching
 * payload. The constructor converts a model CustomFieldValue into this form. Type infers the tag
 * from whichever form is set, and WriteContent and ReadContent branch on that tag so the payload
 * read back matches the one written.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public struct CustomFieldData : IDataUnit
    {
        /// <summary>
        /// When set, this wins over Value in Type, so a struct that has both set is written as
        /// StandardValue only.
        /// </summary>
        internal EntityId? ValueId;

        private Object value;
        internal Object Value
        {
            get => this.value;
            set
            {
                // Empty text is stored as null, so Type reports it as Empty rather than Text; a
                // string such as " " is not equal to String.Empty and is kept as it is.
                if (value is String && ((String)value) == String.Empty)
                    value = null;

                this.value = value;
            }
        }
 
        internal CustomFieldData(CustomFieldValue value)
        {
            // All fields are reset before the switch, because each branch assigns only one of the
            // two forms.
            this = new CustomFieldData();

            switch (value.Type)
            {
                case CustomFieldValueType.StandardValue:
                    this.ValueId = value.StandardValue.Id;
                    break;

                case CustomFieldValueType.Date:
                    // The date is stored boxed as DateTime so that the DateTime test in Type
                    // recognizes it as a Date.
                    this.Value = (DateTime)value.Date;
                    break;

                default:
                    this.Value = value.Value;
                    break;
            }
        }

        /// <summary>
        /// The checks run in a fixed order: ValueId first, then the boxed type of value. A null
        /// value falls to Empty, and so does any other boxed type, such as an Int32.
        /// </summary>
        internal CustomFieldValueType Type
        {
            get
            {
                if (this.ValueId != null)
                    return (CustomFieldValueType.StandardValue);

                if (this.value is String)
                    return (CustomFieldValueType.Text);

                if (this.value is Double)
                    return (CustomFieldValueType.Number);

                if (this.value is DateTime)
                    return (CustomFieldValueType.Date);

                return (CustomFieldValueType.Empty);
            }
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            // The tag is computed once and written first so that ReadContent knows which payload
            // branch follows.
            var type = this.Type;
            DataUnitSerializer.Write(writer, type);

            switch (type)
            {
                case CustomFieldValueType.StandardValue:
                    // Only the id is written here; Value is dropped even if it also holds
                    // something.
                    writer.Write((EntityId)this.ValueId);
                    break;

                default:
                    writer.WriteValue(this.Value);
                    break;
            }
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            CustomFieldValueType type;
            DataUnitSerializer.Read(reader, out type);

            switch (type)
            {
                case CustomFieldValueType.StandardValue:
                    reader.Read(out this.ValueId);
                    break;

                default:
                    // This goes through the Value setter, so empty text read back becomes null.
                    this.Value = reader.ReadValue();
                    break;
            }
        }
    }
}
