/*
 * Copies Travel entities into the replicator's target library, matching existing ones by the
 * source's current name. ImportContent exports the source, replaces only its name with the
 * resolved one and imports it into the target. There is no OriginalName stamping, folder override
 * or compatibility logic here.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class TravelReplicator : LibraryEntityReplicator<Library, Travel>
  {
    protected override System.Func<Travel, bool> GetFilter()
    {
      return Filters.Travel;
    }

    protected override DuplicateOptionCallback<Travel> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Travel;
    }

    protected override NamePromptCallback<Travel> GetNamePromptCallback()
    {
      return DuplicateOptions.TravelNamePrompt;
    }

    protected override IBusinessObjectCollection<Travel> GetCollection(Library parent)
    {
      return parent.Travels;
    }

    protected override BOManager<Travel> GetManager(LibraryEntityManager container)
    {
      return container.Travel;
    }

    protected override Library ResolveParent(Library source)
    {
      // Every travel entity goes to the replicator's Target library.
      return this.Replicator.Target;
    }

    protected override void ImportContent(Travel source, Travel target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      TravelData dto = source.ExportContent();
      // Only the name is changed; all other exported content passes to the target as is.
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      target.ImportContent(dto);
    }

    protected override IBusinessObject FindTarget(Travel source, Library targetParent)
    {
      // The lookup uses the source's current name, so an earlier copy imported under a different
      // name is not found here.
      return targetParent.Travels.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, Travel source, Library parent)
    {
      // A name counts as taken if any travel entity in the parent already has it.
      return (parent.Travels.Find(name) != null);
    }

    protected override int GetNameMaxLength(Travel item)
    {
      return Travel.NameProperty.GetDescriptor().GetMaxLength(item);
    }
  }
}
