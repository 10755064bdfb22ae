/*
 * Binds a factor rate table's element collection to its elements field. Unloading a table disposes
 * its elements, so they are rebuilt on next access.
 */
using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class FactorRateTableElementManager:
    BusinessEntity<FactorRateTable, FactorRateTableElementCollection, FactorRateTableElement, FactorRateTableElementData, FactorRateTableElementDataBuffer, BOEditContext<FactorRateTableElementDataBuffer>>.BMManager
  {
    private FactorRateTableElementManager()
    {
    }

    protected override FactorRateTableElementCollection GetCollectionValue(FactorRateTable parent)
    {
      return parent.elements;
    }

    protected override void SetCollectionValue(FactorRateTable parent, FactorRateTableElementCollection value)
    {
      parent.elements = value;
    }

    /// <summary>
    /// Unloading is treated as disposal: the elements are released and the field is cleared instead
    /// of being kept for reuse.
    /// </summary>
    protected override void UnloadContent(FactorRateTable parent)
    {
      DisposeContent(parent);
    }
  }
}
