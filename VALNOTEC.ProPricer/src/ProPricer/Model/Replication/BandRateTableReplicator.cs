/*
 * Copies band rate tables into the replicator's target library. An existing counterpart is matched
 * either by the source's current name or by the OriginalName recorded on a target at an earlier
 * import. ImportContent stamps OriginalName and replaces the name. It then upgrades the table to
 * multi-currency when the environment requires it, resolves the folder and imports into the
 * target. IsCompatible applies the same multi-currency upgrade to the source before comparing, so
 * the decision matches what an import would actually produce.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class BandRateTableReplicator : LibraryEntityReplicator<Library, BandRateTable>
  {
    protected override System.Func<BandRateTable, bool> GetFilter()
    {
      return Filters.BandRateTable;
    }

    protected override DuplicateOptionCallback<BandRateTable> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.BandRateTable;
    }

    protected override NamePromptCallback<BandRateTable> GetNamePromptCallback()
    {
      return DuplicateOptions.BandRateTableNamePrompt;
    }

    protected override ParentFolderOverrideCallback<BandRateTable> GetParentFolderOverrideCallbackCore()
    {
      return ParentFolderOverride.BandRateTable;
    }

    protected override IBusinessObjectCollection<BandRateTable> GetCollection(Library parent)
    {
      return parent.BandRateTables;
    }

    protected override BOManager<BandRateTable> GetManager(LibraryEntityManager container)
    {
      return container.BandRateTable;
    }

    protected override Library ResolveParent(Library source)
    {
      return this.Replicator.Target;
    }

    /// <summary>
    /// Scans the target tables for one whose OriginalName equals the source's current name and that
    /// passes CanSkip or CanOverwrite. The first such table wins; otherwise the result is null with
    /// isCompatible false.
    /// </summary>
    protected override BandRateTable FindAlternative(BandRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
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

    protected override void ImportContent(BandRateTable source, BandRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      BandRateTableData dto = source.ExportContent();
      // Captured before Name changes, so the target remembers the source name for later
      // FindAlternative lookups.
      dto.OriginalName = dto.Name;
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      this.PrepareContent(dto, source, target);

      dto.FolderId = Services.ResolveFolderId(target, source, this.GetParentFolderOverrideCallback());
      target.ImportContent(dto);
    }

    private void PrepareContent(BandRateTableData dto, BandRateTable source, BandRateTable target)
    {
      // Only turns MultiCurrency on: a single-currency source becomes multi-currency when Services
      // says it is required, and a multi-currency source stays as exported.
      if (!source.MultiCurrency && Services.IsMultiCurrencyRequired())
        dto.MultiCurrency = true;
    }

    protected override IBusinessObject FindTarget(BandRateTable source, Library targetParent)
    {
      return targetParent.BandRateTables.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, BandRateTable source, Library parent)
    {
      return (parent.BandRateTables.Find(name) != null);
    }

    protected override int GetNameMaxLength(BandRateTable item)
    {
      return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
    }

    /// <summary>
    /// Explicitly suppress the requirement of MC Rules.
    /// </summary>
    protected override bool IsCompatible(BandRateTable source, BandRateTable target, bool forSkip)
    {
      // The source flag is taken as it would be after PrepareContent. For example, with a
      // single-currency source and multi-currency required, sourceMc is true, so only a
      // multi-currency target is compatible.
      var sourceMc = source.MultiCurrency || Services.IsMultiCurrencyRequired();
      return (target.MultiCurrency == sourceMc);
    }
  }
}
