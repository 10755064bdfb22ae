/*
 * Attribute and helpers that give custom runtime parameter types the parameter name they serve,
 * and that map parameter value types to CLR types.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public class ParameterNameAttribute : Attribute
    {
        public ParameterNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public static class Extensions
    {
        /// <summary>
        /// Returns an empty string when the type has no ParameterNameAttribute; the custom
        /// parameter provider skips such types.
        /// </summary>
        public static string GetParameterName(this Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(ParameterNameAttribute), true);

            if(attributes.Length == 0)
            {
                return string.Empty;
            }

            return (attributes[0] as ParameterNameAttribute).Name;
        }

        /// <summary>
        /// Date maps to non-nullable DateTime. Custom, and any value without a case of its own,
        /// falls back to string.
        /// </summary>
        public static Type ToRunningType(this ReportParamaterValueType source)
        {
            switch (source)
            {
                case ReportParamaterValueType.Text: return typeof(string);
                case ReportParamaterValueType.Int: return typeof(int);
                case ReportParamaterValueType.Bool: return typeof(bool);
                case ReportParamaterValueType.Date: return typeof(DateTime);
                default: return typeof(string);
            }
        }
    }
}
