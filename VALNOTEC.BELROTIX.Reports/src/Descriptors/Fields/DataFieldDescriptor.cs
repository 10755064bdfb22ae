/*
 * Describes one report data field: its name, its value type, its default value, an optional data
 * binding and an optional calculation. A field counts as calculated once SetCalculation has stored
 * a calculation other than None.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields
{
    using System;

    public class DataFieldDescriptor
    {
        public DataFieldDescriptor(string name, string displayName, DataValueType valueType = DataValueType.Text, object defaultValue=null, DataBinding binding = null)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.ValueType = valueType;
            // Starts on the shared None instance, so CalculationInfo is never null and
            // IsCalculated is false until SetCalculation is called.
            this.CalculationInfo = NoneFieldValueCalculationInfo.Instance;
            // A null default falls back to the value type's own default; for Date that default is
            // itself null, so DefaultValue stays null.
            this.DefaultValue = defaultValue ?? valueType.DefaultValue();
            this.Binding = binding;
        }

        public DataBinding Binding { get; set; }
        public bool HasBinding => this.Binding != null;
        public string Name { get;}
        public string DisplayName { get; }
        public DataValueType ValueType { get;}
        public object DefaultValue { get; }
        public bool IsCalculated => this.CalculationInfo.Type != DataFieldValueCalculationType.None;
        public FieldValueCalculationInfo CalculationInfo { get; private set; }

        public void SetCalculation(FieldValueCalculationInfo info)
        {
            // Null is ignored rather than stored, so a calculation cannot be cleared back to None
            // through this method.
            if (info == null)
            {
                return;
            }

            this.CalculationInfo = info;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
