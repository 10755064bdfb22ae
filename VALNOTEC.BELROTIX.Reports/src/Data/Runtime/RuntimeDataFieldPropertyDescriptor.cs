/*
 * Exposes one DataField as a read-only bindable column of RuntimeGroupData rows. The property type
 * comes from the field's value type, and values are read from the row's Values by field. Empty or
 * undefined values fall back to the field's default when that default holds a value. Writes and
 * resets are ignored.
 */
using System;
using System.ComponentModel;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class RuntimeDataFieldPropertyDescriptor : PropertyDescriptor
	{
		private readonly DataField field;

		public RuntimeDataFieldPropertyDescriptor(DataField field):base(field.Name, null)
		{
			PropertyType = field.ValueType.ToType();
			this.field = field;
		}

		public override bool IsReadOnly => true;

		/// <summary>
		/// The binding's name is shown in preference to the field name when a binding exists.
		/// </summary>
		public override string DisplayName => this.field.Binding?.Name ?? this.field.Name;

		public override Type ComponentType => typeof(RuntimeGroupData);

		public override Type PropertyType { get; }

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			return GetValue(component as RuntimeGroupData);
		}

		public object GetValue(RuntimeGroupData component)
		{
			// With no row, the Undetermined marker itself is returned, not an unwrapped object.
			if (component == null)
				return DataValue.Undetermined;

			var value = component.Values[field];

			// A real value is unwrapped to a plain object.
			if (value.IsValue())
				return value.ToObject();
			else
				if (value.IsEmpty() || value.IsUndefined())
			{
				var defaultValue = field.DefaultValue;

				// Falls back only if the default holds a real value. For example, an empty value
				// with an empty default still goes to the string form below.
				if (defaultValue.IsValue())
				{
					return defaultValue.ToObject();
				}
			}

			// Any other case, including a default that holds no value, yields the value's string
			// form.
			return value.ToString();
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Writes are ignored to match IsReadOnly.
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}
	}
}
