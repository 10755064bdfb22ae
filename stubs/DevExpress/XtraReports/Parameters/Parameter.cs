// Stands in for the report parameters of DevExpress.XtraReports.Parameters (DevExpress.XtraReports): Parameter,
// its collection, look-up settings (static and dynamic lists) and ParameterHelper.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter : IParameter
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Type Type { get; set; } = typeof(string);

        private object value;

        /// <summary>
        /// The value, converted to the parameter's type when it is a simple value of another type. A
        /// parameter of a value type that allows no null has that type's default until one is set.
        /// </summary>
        public object Value
        {
            get => value ?? (Type != null && Type.IsValueType && !AllowNull && !MultiValue ? Activator.CreateInstance(Type) : null);
            set => this.value = Coerce(value);
        }

        public bool AllowNull { get; set; }

        public bool MultiValue { get; set; }

        public bool Visible { get; set; } = true;

        public LookUpSettings LookUpSettings { get; set; }

        public override string ToString() => Name;

        private object Coerce(object source)
        {
            if (source == null || Type == null || Type == typeof(object) || Type.IsInstanceOfType(source) || !(source is IConvertible))
            {
                return source;
            }
            try
            {
                return Type.IsEnum ? Enum.ToObject(Type, source) : Convert.ChangeType(source, Type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return source;
            }
        }
    }

    public class ParameterCollection : Collection<Parameter>
    {
        public Parameter this[string name] => GetByName(name);

        public Parameter GetByName(string name) =>
            this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.Ordinal));

        public void AddRange(Parameter[] parameters)
        {
            foreach (var parameter in parameters)
            {
                Add(parameter);
            }
        }
    }

    public abstract class LookUpSettings
    {
    }

    public class LookUpValue
    {
        public LookUpValue()
        {
        }

        public LookUpValue(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; set; }

        public string Description { get; set; }
    }

    public class LookUpValueCollection : Collection<LookUpValue>
    {
    }

    public class StaticListLookUpSettings : LookUpSettings
    {
        public LookUpValueCollection LookUpValues { get; } = new LookUpValueCollection();
    }

    public class DynamicListLookUpSettings : LookUpSettings
    {
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public string SortMember { get; set; }

        public ColumnSortOrder SortOrder { get; set; }
    }

    public static class ParameterHelper
    {
        public static IParameter GetByName(IEnumerable<IParameter> parameters, string name)
        {
            return parameters?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.Ordinal));
        }
    }
}
