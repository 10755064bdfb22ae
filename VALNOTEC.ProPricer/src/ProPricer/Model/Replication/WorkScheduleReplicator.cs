/*
 * Copies WorkSchedule entities into the replicator's target library, matching existing ones by the
 * source's current name. ImportContent exports the source, replaces only the name with the one
 * resolved from the duplicate options and the name prompt callback, and imports the DTO into the
 * target.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class WorkScheduleReplicator : LibraryEntityReplicator<Library, WorkSchedule>
  {
    protected override System.Func<WorkSchedule, bool> GetFilter()
    {
      return Filters.WorkSchedule;
    }

    protected override DuplicateOptionCallback<WorkSchedule> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.WorkSchedule;
    }

    protected override NamePromptCallback<WorkSchedule> GetNamePromptCallback()
    {
      return DuplicateOptions.WorkScheduleNamePrompt;
    }

    protected override IBusinessObjectCollection<WorkSchedule> GetCollection(Library parent)
    {
      return parent.WorkSchedules;
    }

    protected override BOManager<WorkSchedule> GetManager(LibraryEntityManager container)
    {
      return container.WorkSchedule;
    }

    protected override Library ResolveParent(Library source)
    {
      // The target is always the replicator's Target library, regardless of the source library.
      return this.Replicator.Target;
    }

    protected override void ImportContent(WorkSchedule source, WorkSchedule target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      WorkScheduleData dto = source.ExportContent();
      // Only the name is replaced before import; the rest of the exported schedule is copied
      // unchanged.
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      target.ImportContent(dto);
    }

    protected override IBusinessObject FindTarget(WorkSchedule source, Library targetParent)
    {
      // Matching is by the source's current name in the target's work schedules.
      return targetParent.WorkSchedules.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, WorkSchedule source, Library parent)
    {
      // A name counts as a duplicate when any work schedule in the parent already uses it.
      return (parent.WorkSchedules.Find(name) != null);
    }

    protected override int GetNameMaxLength(WorkSchedule item)
    {
      // The length limit comes from the WorkSchedule name property descriptor, evaluated for this
      // item.
      return WorkSchedule.NameProperty.GetDescriptor().GetMaxLength(item);
    }
  }
}
