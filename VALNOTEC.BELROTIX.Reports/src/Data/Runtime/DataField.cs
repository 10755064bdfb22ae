using System;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	/// <summary>
	/// Immutable structure field info that cannot change once created
	/// </summary>
	public class DataField: IEquatable<DataField>
	{
		public DataField(DataFieldDescriptor source)
		{
			Name = source.Name;
			DisplayName = source.DisplayName;
			ValueType = source.ValueType;
			CalculationInfo = source.CalculationInfo;
			// The descriptor's default is converted to this field's value type once, here.
			DefaultValue = DataUtils.ToDataValue(ValueType, source.DefaultValue);
            Binding = source.Binding;
		}

		/// <summary>
		/// Field name
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Field display name
		/// </summary>
		public string DisplayName { get; }

		/// <summary>
		/// Binding field is directly mapped into the database field
		/// </summary>
		public DataBinding Binding { get; }

		/// <summary>
		/// True if field has a binding into the database
		/// </summary>
		public bool HasBinding => Binding != null;

		/// <summary>
		/// Value used when value of the source is null, empty or invalid
		/// </summary>
		public DataValue DefaultValue { get; }

		/// <summary>
		/// Field's calculation info
		/// </summary>
		public FieldValueCalculationInfo CalculationInfo { get; }

		/// <summary>
		/// True if value of this field can be calculated
		/// </summary>
		public bool IsCalculatable => CalculationInfo.Type != DataFieldValueCalculationType.None;

		/// <summary>
		/// Value type
		/// </summary>
		public DataValueType ValueType { get; }

		public override string ToString() => Name;

		#region Equality implementation

		public override bool Equals(object obj) => Equals(obj as DataField);

		public bool Equals(DataField other)
		{
			// Fields are equal when their names and bindings match; display name, type and
			// calculation are not compared.
			if (other != null && other.Name == Name)
			{
				return Binding?.Equals(other.Binding) ?? other.Binding == null;
			}

			return false;
		}

		public override int GetHashCode()
		{
			// A missing binding hashes as 0, in line with Equals treating two null bindings as
			// equal.
			return HashHelper.Combine(Name.GetHashCode(), HasBinding ? Binding.GetHashCode() : 0);
		}
		#endregion
	}
}
