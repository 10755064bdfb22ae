/*
 * Holds per-edit state for a formula assignment resource on top of the spread edit context: a flag
 * for whether the percentage changed, the percentage itself and a spread amount, all set and read
 * by other code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class FormulaAssignmentResourceEditContext : BOSpreadEditContext<FormulaAssignmentResourceDataBuffer>
  {
    internal Boolean PercentChanged;
    internal Double  Percentage;
    internal Double  SpreadAmount;
  }
}
