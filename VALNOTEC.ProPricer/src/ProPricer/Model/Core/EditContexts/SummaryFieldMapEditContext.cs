/*
 * Summary field map edit context carrying BaseFieldInfo, a map from one SummaryFieldDefinition to
 * another, which stays null until other code assigns it.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class SummaryFieldMapEditContext : BOEditContext<SummaryFieldMapDataBuffer>
  {
    internal Map<SummaryFieldDefinition, SummaryFieldDefinition> BaseFieldInfo;

    internal SummaryFieldMapEditContext()
    {}
  }
}
