using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class WorkScheduleManager : BusinessEntity<Library, WorkScheduleLibrary, WorkSchedule, WorkScheduleData, WorkScheduleDataBuffer, BOEditContext<WorkScheduleDataBuffer>>.BMManager
  {
    private WorkScheduleManager()
    {}

    protected override WorkScheduleLibrary GetCollectionValue(Library parent)
      => parent.workSchedules;

    protected override void SetCollectionValue(Library parent, WorkScheduleLibrary value)
      => parent.workSchedules = value;
  }
}
