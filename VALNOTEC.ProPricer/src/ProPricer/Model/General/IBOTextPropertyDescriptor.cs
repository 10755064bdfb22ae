/*
 * String descriptor with a fixed format type and trimming, plus casing and maximum length that
 * vary by component context or by component.
 */
using System;

using VALNOTEC.Core;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOTextPropertyDescriptor: IBOPropertyDescriptor<String>
    {
        TextFormatType FormatType { get; }
        TextTrimming Trimming { get; }

        TextCase GetCasing(IComponentContext context);
        TextCase GetCasing(IBOComponent component);

        Int32 GetMaxLength(IComponentContext context);
        Int32 GetMaxLength(IBOComponent component);
    }
}
