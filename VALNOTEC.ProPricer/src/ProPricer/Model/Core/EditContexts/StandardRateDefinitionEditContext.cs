/*
 * Pairs a standard rate definition's data buffer, supplied at construction, with a set of
 * modification flags that starts at CoreDataFlags.None. It has no base edit context, so callers
 * read and update both fields directly.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  internal sealed class StandardRateDefinitionEditContext
  {
    internal DataFlagSet                      ModificationFlags    = CoreDataFlags.None;
    internal StandardRateDefinitionDataBuffer OriginalDataBuffer;

    internal StandardRateDefinitionEditContext(StandardRateDefinitionDataBuffer originalDataBuffer)
    {
      OriginalDataBuffer = originalDataBuffer;
    }
  }
}
