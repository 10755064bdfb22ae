/*
 * Extends the phase edit context with a nullable TimeFrame EndDate, which starts as null and is
 * filled in by other code during an edit.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class PhaseEditContext : BOEditContext<PhaseDataBuffer>
  {
    internal TimeFrame? EndDate;
  }
}
