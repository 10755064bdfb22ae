/*
 * Copies burden rate tables into the replicator's target library, matching existing ones by name
 * or by a recorded OriginalName. It widens when an existing table may be overwritten and clears
 * that table's elements in some overwrite cases. ImportContent stamps OriginalName, replaces the
 * name and remaps the algorithm and asset table references to target-side ids. It then resolves
 * the folder and imports into the target.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class BurdenRateTableReplicator : LibraryEntityReplicator<Library, BurdenRateTable>
  {
    protected override System.Func<BurdenRateTable, bool> GetFilter()
    {
      return Filters.BurdenRateTable;
    }

    protected override DuplicateOptionCallback<BurdenRateTable> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.BurdenRateTable;
    }

    protected override NamePromptCallback<BurdenRateTable> GetNamePromptCallback()
    {
      return DuplicateOptions.BurdenRateTableNamePrompt;
    }

    protected override ParentFolderOverrideCallback<BurdenRateTable> GetParentFolderOverrideCallbackCore()
    {
      return ParentFolderOverride.BurdenRateTable;
    }

    protected override IBusinessObjectCollection<BurdenRateTable> GetCollection(Library parent)
    {
      return parent.BurdenRateTables;
    }

    protected override BOManager<BurdenRateTable> GetManager(LibraryEntityManager container)
    {
      return container.BurdenRateTable;
    }

    protected override Library ResolveParent(Library source)
    {
      return this.Replicator.Target;
    }

    /// <summary>
    /// Returns the first target table whose OriginalName equals the source's current name and that
    /// may be skipped or overwritten, else null with isCompatible false.
    /// </summary>
    protected override BurdenRateTable FindAlternative(BurdenRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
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

    protected override bool CanOverwrite(BurdenRateTable source, BurdenRateTable target, out bool isCompatible)
    {
      // Overwriting is also allowed whenever the target is not in use, even if the base check
      // refuses it; isCompatible still comes from the base call.
      return (base.CanOverwrite(source, target, out isCompatible) || !this.IsUsed(target));
    }

    protected override void OnOverwrite(BurdenRateTable source, BurdenRateTable target, bool isCompatible)
    {
      // Existing elements are deleted when the target is incompatible or unused. A compatible
      // table that is in use keeps its elements through the overwrite.
      if (!isCompatible || !this.IsUsed(target))
        target.Elements.DeleteAll();
    }

    protected override void ImportContent(BurdenRateTable source, BurdenRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      BurdenRateTableData dto = source.ExportContent();
      // Set before the name is replaced, so it holds the source's name.
      dto.OriginalName = dto.Name;
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      this.PrepareContent(dto, source, target);

      dto.FolderId = Services.ResolveFolderId(target, source, this.GetParentFolderOverrideCallback());
      target.ImportContent(dto);
    }

    private void PrepareContent(BurdenRateTableData dto, BurdenRateTable source, BurdenRateTable target)
    {
      // Both references are mapped to their target-side counterparts, so the copied table never
      // points at the source library's algorithm or asset table.
      dto.AlgorithmId = Services.Algorithm.ResolveId(dto.AlgorithmId);
      dto.AssetTableId = Services.AssetTable.ResolveId(dto.AssetTableId);
    }

    protected override IBusinessObject FindTarget(BurdenRateTable source, Library targetParent)
    {
      return targetParent.BurdenRateTables.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, BurdenRateTable source, Library parent)
    {
      return (parent.BurdenRateTables.Find(name) != null);
    }

    protected override int GetNameMaxLength(BurdenRateTable item)
    {
      return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
    }

    protected override bool IsCompatible(BurdenRateTable source, BurdenRateTable target, bool forSkip)
    {
      // Compatible only when the timescales match and the target already uses the target-side
      // counterpart of the source's algorithm; forSkip is ignored.
      return ((target.Timescale == source.Timescale) &&
        (target.Algorithm == Services.Algorithm.Resolve(source.Algorithm)));
    }
  }
}
