/*
 * Task edit context whose InFlexShift flag is worked out on every read. It is true only when an
 * EditClient exists and returns a FlexShiftOperation service, and false when EditClient is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class TaskEditContext : BOEditContext<TaskDataBuffer>
  {
    internal Boolean InFlexShift => EditClient?.GetService<FlexShiftOperation>() != null;

    internal TaskEditContext()
    {}
  }
}
