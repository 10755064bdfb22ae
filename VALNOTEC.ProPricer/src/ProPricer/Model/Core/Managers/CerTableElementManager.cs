/*
 * Manager for the elements of a CER table. The element collection lives in the parent table's
 * elements field, which the two collection overrides read and write, and unloading a table's
 * content passes the table to DisposeContent. The private constructor means no other class can
 * create one with new.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class CerTableElementManager : BusinessEntity<CerTable, CerTableElementCollection, CerTableElement, CerTableElementData, CerTableElementDataBuffer, BOEditContext<CerTableElementDataBuffer>>.BMManager
  {
    private CerTableElementManager()
    {}

    protected override CerTableElementCollection GetCollectionValue(CerTable parent)
      => parent.elements;

    protected override void SetCollectionValue(CerTable parent, CerTableElementCollection value)
      => parent.elements = value;

    protected override void UnloadContent(CerTable parent)
      => DisposeContent(parent);
  }
}
