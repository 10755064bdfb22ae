/*
 * Generic selection edit context that stores OriginalFilter, a predicate over object, so that a
 * filter can be kept alongside the edit. It starts null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class SelectionEditContext<TDataBuffer> : BOEditContext<TDataBuffer>
    where TDataBuffer : SelectionDataBuffer
  {
    internal Func<object, Boolean> OriginalFilter;

    internal SelectionEditContext()
    {}
  }
}
