/*
 * Adds ValueRange lookup, by context or by component, to value-type descriptors whose TValue is a
 * comparable struct.
 */
using System;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBORangeBoundValueTypePropertyDescriptor<TValue>: IBOValueTypePropertyDescriptor<TValue>
        where TValue: struct, IComparable<TValue>
    {
        ValueRange<TValue> GetRange(IComponentContext context);
        ValueRange<TValue> GetRange(IBOComponent component);
    }
}
