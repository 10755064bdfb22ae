/*
 * Generic edit context for resource group assignment definitions that adds a ProcessElements flag,
 * which starts true. The class is left unsealed, but its constructor is internal, so only code in
 * this assembly can create it or derive from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  [SuppressMessage(AppFxCop.CATEGORY_MAINTAINABILITY, AppFxCop.CHECK_ID_USE_SEALED_CLASSES)]
  public class ResourceGroupAssignmentDefinitionEditContext<TDataBuffer> : BOEditContext<TDataBuffer>
    where TDataBuffer : ResourceGroupAssignmentDefinitionDataBuffer
  {
    internal Boolean ProcessElements = true;

    internal ResourceGroupAssignmentDefinitionEditContext()
    {}
  }
}
