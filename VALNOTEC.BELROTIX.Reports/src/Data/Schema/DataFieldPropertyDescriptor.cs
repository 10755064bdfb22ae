/*
 * Adapts a DataFieldDescriptor to the System.ComponentModel property model. It exposes the field's
 * name, display name and mapped value type as a read-only property of DataGroupSchema.
 */
using System;
using System.ComponentModel;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
    public class DataFieldPropertyDescriptor : PropertyDescriptor
    {
        public DataFieldPropertyDescriptor(DataFieldDescriptor fieldDescriptor) : base(fieldDescriptor.Name, null)
        {
            Field = fieldDescriptor;
            // The CLR type comes from the field's value type and is fixed at construction.
            PropertyType = fieldDescriptor.ValueType.ToType();
        }

        public DataFieldDescriptor Field { get;  }
        public override bool IsReadOnly => true;
        public override string DisplayName => Field.DisplayName;
        public override Type ComponentType => typeof(DataGroupSchema);
        public override Type PropertyType { get; }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// The descriptor carries metadata only and reads no value, so GetValue returns null while
        /// SetValue and ResetValue do nothing.
        /// </summary>
        public override object GetValue(object component)
        {
            return null;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
