using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class ResourceSetTableManager : BusinessEntity<Library, ResourceSetTableCollection, ResourceSetTable, ResourceSetTableData, ResourceSetTableDataBuffer, BOEditContext<ResourceSetTableDataBuffer>>.BMManager
  {
    private ResourceSetTableElementManager elementManager;

    private ResourceSetTableManager()
    {}

    protected override ResourceSetTableCollection GetCollectionValue(Library parent)
      => parent.resourceSetTables;

    protected override void SetCollectionValue(Library parent, ResourceSetTableCollection value)
      => parent.resourceSetTables = value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceSetTableElementManager Element
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref elementManager);
    }
  }

  internal sealed class ResourceSetTableElementManager : BusinessEntity<ResourceSetTable, ResourceSetTableElementCollection, ResourceSetTableElement, ResourceSetTableElementData, ResourceSetTableElementDataBuffer, BOEditContext<ResourceSetTableElementDataBuffer>>.BMManager
  {
    private ResourceSetTableElementManager()
    {}

    protected override ResourceSetTableElementCollection GetCollectionValue(ResourceSetTable parent)
      => parent.elements;

    protected override void SetCollectionValue(ResourceSetTable parent, ResourceSetTableElementCollection value)
      => parent.elements = value;
  }
}
