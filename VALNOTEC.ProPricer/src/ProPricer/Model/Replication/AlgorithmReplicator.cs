/*
 * Copies Algorithm entities into the replicator's target library by supplying the entity-specific
 * hooks that the generic LibraryEntityReplicator base calls. An existing counterpart is found
 * either by the source's current name (FindTarget) or by the OriginalName that an earlier import
 * recorded on a target (FindAlternative). ImportContent exports the source to an AlgorithmData DTO
 * and stamps the source name as OriginalName. It then replaces the name and folder with
 * target-side values and imports the DTO into the target. The compatibility check runs in opposite
 * directions depending on whether the item is being skipped or overwritten.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class AlgorithmReplicator : LibraryEntityReplicator<Library, Algorithm>
  {
    protected override System.Func<Algorithm, bool> GetFilter()
    {
      return Filters.Algorithm;
    }

    protected override DuplicateOptionCallback<Algorithm> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Algorithm;
    }

    protected override NamePromptCallback<Algorithm> GetNamePromptCallback()
    {
      return DuplicateOptions.AlgorithmNamePrompt;
    }

    protected override ParentFolderOverrideCallback<Algorithm> GetParentFolderOverrideCallbackCore()
    {
      return ParentFolderOverride.Algorithm;
    }

    protected override IBusinessObjectCollection<Algorithm> GetCollection(Library parent)
    {
      return parent.Algorithms;
    }

    protected override BOManager<Algorithm> GetManager(LibraryEntityManager container)
    {
      return container.Algorithm;
    }

    /// <summary>
    /// Every algorithm lands in the replicator's Target library, whatever library the source came
    /// from.
    /// </summary>
    protected override Library ResolveParent(Library source)
    {
      return this.Replicator.Target;
    }

    /// <summary>
    /// Returns the first target whose stored OriginalName equals the source's current name and that
    /// passes CanSkip (when forSkip) or CanOverwrite. For example, a source "A" imported earlier as
    /// "A 2" with OriginalName "A" is found here even though FindTarget by name would miss it. When
    /// no candidate qualifies, isCompatible is forced to false and null is returned.
    /// </summary>
    protected override Algorithm FindAlternative(Algorithm source, Library targetParent, out bool isCompatible, bool forSkip)
    {
      var originalName = source.Name;
      var targetCollection = this.GetCollection(targetParent);

      foreach (var target in targetCollection.Items())
      {
        if (target.DataBuffer.OriginalName == originalName)
        {
          var canUseTarget = forSkip ? this.CanSkip(source, target, out isCompatible)
            : this.CanOverwrite(source, target, out isCompatible);

          if (canUseTarget)
            return target;
        }
      }

      isCompatible = false;
      return null;
    }

    protected override void ImportContent(Algorithm source, Algorithm target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      AlgorithmData dto = source.ExportContent();
      // This must run before Name is replaced so that OriginalName keeps the source's name, which
      // FindAlternative later matches on.
      dto.OriginalName = dto.Name;
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      // The folder is resolved from both target and source, with the optional per-type
      // parent-folder override callback taking part.
      dto.FolderId = Services.ResolveFolderId(target, source, this.GetParentFolderOverrideCallback());
      
      target.ImportContent(dto);
    }

    protected override IBusinessObject FindTarget(Algorithm source, Library targetParent)
    {
      return targetParent.Algorithms.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, Algorithm source, Library parent)
    {
      return (parent.Algorithms.Find(name) != null);
    }

    protected override int GetNameMaxLength(Algorithm item)
    {
      return Algorithm.NameProperty.GetDescriptor().GetMaxLength(item);
    }

    /// <summary>
    /// When overwriting, the check asks whether the existing target can switch to the source. When
    /// skipping, it asks the reverse, whether the source can switch to the target; the first flag
    /// also differs between the two calls.
    /// </summary>
    protected override bool IsCompatible(Algorithm source, Algorithm target, bool forSkip)
    {
      if (!forSkip)
        return target.CanSafeSwitchTo(source, false, false);

      return source.CanSafeSwitchTo(target, true, false);
    }
  }
}
