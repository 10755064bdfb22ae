/*
 * Extends the product assignment edit context with two flags, ProcessRootAssembly and
 * ProcessRootAssemblyElements, which both start true and are read and cleared by other code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class ProductAssignmentEditContext : BOEditContext<ProductAssignmentDataBuffer>
  {
    internal Boolean ProcessRootAssembly         = true;
    internal Boolean ProcessRootAssemblyElements = true;
  }
}
