/*
 * Reflection helpers that find the DataDescriptor for a member or type. A member uses its own
 * DataDescriptorType attribute, then its value type's attribute, then DataDescriptor.Default.
 */
using System;
using System.Reflection;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal static class DataDescriptorServices
    {
        internal static DataDescriptor GetDescriptor(this MemberInfo member)
        {
            // The member's own attribute takes priority over the attribute on the member's type.
            return member.GetDefinedDescriptor() ?? member.GetMemberType().GetDescriptor();
        }

        internal static DataDescriptor GetDescriptor(this Type type)
        {
            return type.GetDefinedDescriptor() ?? DataDescriptor.Default;
        }

        /// <summary>
        /// The type of the value a data member holds: a property's or a field's type.
        /// </summary>
        internal static Type GetMemberType(this MemberInfo member)
        {
            var property = member as PropertyInfo;
            // Any member that is not a property is cast to FieldInfo, so passing a method or event
            // throws InvalidCastException.
            return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static DataDescriptor GetDefinedDescriptor(this MemberInfo member)
        {
            var attribute = member.GetCustomAttribute<DataDescriptorTypeAttribute>();
            // Creates a new descriptor instance on every call, and a non-public constructor is
            // accepted.
            return attribute == null ? null : (DataDescriptor)Activator.CreateInstance(attribute.Value, true);
        }
    }
}
