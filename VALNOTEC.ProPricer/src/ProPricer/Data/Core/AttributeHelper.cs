using System;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Reads the value of a value-providing attribute put on a class or inherited from a base
    /// class.
    /// </summary>
    internal static class AttributeHelper
    {
        /// <summary>
        /// The attribute's value, or no value when the type does not carry the attribute.
        /// </summary>
        internal static Optional<TValue> GetAttributeValue<TAttribute, TValue>(Type type)
            where TAttribute : Attribute, IValueProvider<TValue>
        {
            var attribute = (TAttribute)Attribute.GetCustomAttribute(type, typeof(TAttribute), true);
            return attribute != null ? new Optional<TValue>(attribute.Value) : new Optional<TValue>();
        }

        /// <summary>
        /// The attribute's value, or null when the type does not carry the attribute.
        /// </summary>
        internal static TValue? GetAttributeValue<TAttribute, TValue>(this Type type, bool inherit = true)
            where TAttribute : Attribute, IValueProvider<TValue>
            where TValue : struct
        {
            var attribute = (TAttribute)Attribute.GetCustomAttribute(type, typeof(TAttribute), inherit);
            return attribute != null ? attribute.Value : (TValue?)null;
        }
    }
}
