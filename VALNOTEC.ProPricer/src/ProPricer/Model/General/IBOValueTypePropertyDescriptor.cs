/*
 * Struct descriptor that adds a nullable EmptySubstitute with a test for it, and nullable get and
 * set of the component's value.
 */
using System;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOValueTypePropertyDescriptor<TValue>: IBOPropertyDescriptor<TValue>
        where TValue: struct
    {
        TValue? EmptySubstitute { get; }
        Boolean IsEmptySubstitute(TValue value);

        TValue? GetNullableValue(IBOComponent component);
        void SetNullableValue(IBOComponent component, TValue? value);
    }
}
