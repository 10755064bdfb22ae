using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class WorkScheduleTableManager : BusinessEntity<Library, WorkScheduleTableCollection, WorkScheduleTable, WorkScheduleTableData, WorkScheduleTableDataBuffer, BOEditContext<WorkScheduleTableDataBuffer>>.BMManager
  {
    private WorkScheduleTableElementManager elementManager;

    private WorkScheduleTableManager()
    {}

    protected override WorkScheduleTableCollection GetCollectionValue(Library parent)
      => parent.workScheduleTables;

    protected override void SetCollectionValue(Library parent, WorkScheduleTableCollection value)
      => parent.workScheduleTables = value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal WorkScheduleTableElementManager Element
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref elementManager);
    }
  }

  internal sealed class WorkScheduleTableElementManager : BusinessEntity<WorkScheduleTable, WorkScheduleTableElementCollection, WorkScheduleTableElement, WorkScheduleTableElementData, WorkScheduleTableElementDataBuffer, BOEditContext<WorkScheduleTableElementDataBuffer>>.BMManager
  {
    private WorkScheduleTableElementManager()
    {}

    protected override WorkScheduleTableElementCollection GetCollectionValue(WorkScheduleTable parent)
      => parent.elements;

    protected override void SetCollectionValue(WorkScheduleTable parent, WorkScheduleTableElementCollection value)
      => parent.elements = value;
  }
}
