/*
 * Same shape as the standard rate definition context, but for overrides: the constructor stores
 * the given override data buffer, and ModificationFlags starts at CoreDataFlags.None for other
 * code to update.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  internal sealed class StandardRateDefinitionOverrideEditContext
  {
    internal DataFlagSet                              ModificationFlags    = CoreDataFlags.None;
    internal StandardRateDefinitionOverrideDataBuffer OriginalDataBuffer;

    internal StandardRateDefinitionOverrideEditContext(StandardRateDefinitionOverrideDataBuffer originalDataBuffer)
    {
      OriginalDataBuffer = originalDataBuffer;
    }
  }
}
