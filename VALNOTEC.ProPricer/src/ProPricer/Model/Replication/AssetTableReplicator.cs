/*
 * Copies asset tables into the replicator's target library, matching existing ones by the source's
 * current name. ImportContent exports the source to an AssetTableData DTO and sets the resolved
 * name. PrepareContent then rewrites every burden pool reference inside the DTO to the target-side
 * id, and the folder is resolved last before the DTO is imported into the target. Unlike the
 * algorithm replicator, no OriginalName is stamped here.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class AssetTableReplicator : LibraryEntityReplicator<Library, AssetTable>
  {
    protected override System.Func<AssetTable, bool> GetFilter()
    {
      return Filters.AssetTable;
    }

    protected override DuplicateOptionCallback<AssetTable> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.AssetTable;
    }

    protected override NamePromptCallback<AssetTable> GetNamePromptCallback()
    {
      return DuplicateOptions.AssetTableNamePrompt;
    }

    protected override ParentFolderOverrideCallback<AssetTable> GetParentFolderOverrideCallbackCore()
    {
      return ParentFolderOverride.AssetTable;
    }

    protected override IBusinessObjectCollection<AssetTable> GetCollection(Library parent)
    {
      return parent.AssetTables;
    }

    protected override BOManager<AssetTable> GetManager(LibraryEntityManager container)
    {
      return container.AssetTable;
    }

    /// <summary>
    /// The target library is always the replicator's Target, independent of the source library
    /// passed in.
    /// </summary>
    protected override Library ResolveParent(Library source)
    {
      return this.Replicator.Target;
    }

    protected override void ImportContent(AssetTable source, AssetTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      AssetTableData dto = source.ExportContent();
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      this.PrepareContent(dto, source, target);

      dto.FolderId = Services.ResolveFolderId(target, source, this.GetParentFolderOverrideCallback());
      target.ImportContent(dto);
    }

    /// <summary>
    /// Maps each burden pool override's BurdenPoolId through Services.BurdenPool.ResolveId so the
    /// copy refers to pools in the target, not in the source. An empty override list leaves the DTO
    /// unchanged.
    /// </summary>
    private void PrepareContent(AssetTableData dto, AssetTable source, AssetTable target)
    {
      for (int i = 0; i < dto.BurdenPoolOverrides.Count; i++)
      {
        AssetTableData.BurdenPoolOverride burdenPoolOverride = dto.BurdenPoolOverrides.Items[i];
        
        burdenPoolOverride.BurdenPoolId = Services.BurdenPool.ResolveId(burdenPoolOverride.BurdenPoolId);
        // The modified element is written back by index; if BurdenPoolOverride is a value type,
        // changing the local alone would leave the list untouched.
        dto.BurdenPoolOverrides.Items[i] = burdenPoolOverride;
      }
    }

    protected override IBusinessObject FindTarget(AssetTable source, Library targetParent)
    {
      return targetParent.AssetTables.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, AssetTable source, Library parent)
    {
      return (parent.AssetTables.Find(name) != null);
    }

    protected override int GetNameMaxLength(AssetTable item)
    {
      // The name length limit comes from the RateTable name property descriptor, evaluated against
      // this asset table.
      return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
    }
  }
}
