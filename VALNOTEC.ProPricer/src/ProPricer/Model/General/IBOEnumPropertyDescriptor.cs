/*
 * Descriptor for struct values that tests whether a value is supported, either in general or for
 * one given component.
 */
using System;

using VALNOTEC.Core;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOEnumPropertyDescriptor<TValue>: IBOValueTypePropertyDescriptor<TValue>
        where TValue: struct
    {
        Boolean Supports(TValue value);
        Boolean Supports(TValue value, IBOComponent component);
    }
}
