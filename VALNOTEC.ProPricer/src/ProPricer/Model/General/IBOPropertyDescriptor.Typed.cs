/*
 * Typed property descriptor that reads and writes a TValue on a component in four forms: plain
 * value, nullable FilterValue, BOPropertyValue wrapper and boxed Object. The plain and filter
 * forms are symmetric get/set pairs. The wrapper and Object forms also offer an actual-value read
 * that has no matching setter.
 */
using System;

using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOPropertyDescriptor<TValue>: IBOPropertyDescriptorBase
    {
        TValue GetValue(IBOComponent component);
        void SetValue(IBOComponent component, TValue value);

        FilterValue<TValue>? GetFilterValue(IBOComponent component);
        void SetFilterValue(IBOComponent component, FilterValue<TValue>? value);

        BOPropertyValue<TValue> GetPropertyValue(IBOComponent component);
        BOPropertyValue<TValue> GetActualPropertyValue(IBOComponent component);
        void SetPropertyValue(IBOComponent component, BOPropertyValue<TValue> value);

        Object GetGenericValue(IBOComponent component);
        Object GetActualGenericValue(IBOComponent component);
        void SetGenericValue(IBOComponent component, Object value);
    }
}
