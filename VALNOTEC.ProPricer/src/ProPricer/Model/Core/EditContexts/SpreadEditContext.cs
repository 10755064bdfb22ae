/*
 * Plain holder that pairs a SpreadBuffer with an AddAmount flag. Unlike the other edit contexts it
 * has no base class, and it is internal and unsealed.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  [SuppressMessage(AppFxCop.CATEGORY_MAINTAINABILITY, AppFxCop.CHECK_ID_USE_SEALED_CLASSES)]
  internal class SpreadEditContext
  {
    public SpreadBuffer Buffer;
    public bool         AddAmount;
  }
}
