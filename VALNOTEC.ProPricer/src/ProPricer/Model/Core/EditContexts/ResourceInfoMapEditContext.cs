/*
 * Resource info map edit context carrying FieldInfo, which maps each field to a pair of a resource
 * class id and a field type. It stays null until other code assigns it.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class ResourceInfoMapEditContext : BOEditContext<ResourceInfoMapDataBuffer>
  {
    internal Map<ResourceInfoMapField, (EntityId ResourceClassId, ResourceInfoMapField FieldType)> FieldInfo;

    internal ResourceInfoMapEditContext()
    {}
  }
}
