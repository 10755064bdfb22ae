using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Data.Core.DTO;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
  /// <summary>
  /// Element collections are stored on DirectRateTable.elements. Unloading disposes the collection
  /// and clears the field, so the next resolve rebuilds it.
  /// </summary>
  internal sealed class DirectRateTableElementManager:
    DirectRateTableElement.BMManager
  {
    private DirectRateTableElementManager()
    {
    }

    protected override DirectRateTableElementCollection GetCollectionValue(DirectRateTable parent)
    {
      return parent.elements;
    }

    protected override void SetCollectionValue(DirectRateTable parent, DirectRateTableElementCollection value)
    {
      parent.elements = value;
    }

    /// <summary>
    /// Unload is the same as dispose here, so no loaded elements survive an unload.
    /// </summary>
    protected override void UnloadContent(DirectRateTable parent)
    {
      DisposeContent(parent);
    }
  }
}
