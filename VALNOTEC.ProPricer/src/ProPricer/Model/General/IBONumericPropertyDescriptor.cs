/*
 * Builds numeric descriptors in two layers. The non-generic layer gives nullable precision by
 * context or by component, and an optional currency per component. The generic layer adds range
 * bounds by combining it with the range-bound value-type descriptor for comparable structs.
 */
using System;

using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBONumericPropertyDescriptor: IBOPropertyDescriptorBase
    {
        Int32? GetPrecision(IComponentContext context);
        Int32? GetPrecision(IBOComponent component);
        Optional<Currency> GetCurrency(IBOComponent component);
    }

    public interface IBONumericPropertyDescriptor<TValue>: IBORangeBoundValueTypePropertyDescriptor<TValue>, IBONumericPropertyDescriptor
        where TValue: struct, IComparable<TValue>
    {
    }
}
