/*
 * Untyped view of a property value: its Type, its value boxed as Object, and its attributes.
 */
using System;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOPropertyValue
    {
        Type ValueType { get; }
        Object Value { get; }
        BOPropertyValueAttributeCollection Attributes { get; }
    }
}
