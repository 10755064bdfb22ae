/*
 * Untyped descriptor that reads and writes values as Object, plus an actual-value read with no
 * setter.
 */
using System;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOPropertyDescriptor: IBOPropertyDescriptorBase
    {
        Object GetValue(IBOComponent component);
        Object GetActualValue(IBOComponent component);
        void SetValue(IBOComponent component, Object value);
    }
}
