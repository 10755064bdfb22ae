/*
 * Replicates material libraries into the replication's target library. Targets are never searched
 * by name. The common library maps to the target's common library, and a product's library maps to
 * the library of the resolved product, with duplicates always overwritten. A common target library
 * that already uses escalation table elements is left unimported. That target is remembered for
 * UseCommonEscalationRateTable until Cleanup. Sub-items are processed automatically only for the
 * common library; product libraries get theirs through the public ProcessSubItems overload.
 */
using System;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class MaterialLibraryReplicator : LibraryEntityReplicator<Library, MaterialLibrary>
  {
    /// <summary>
    /// This is set by ImportContent when the common target was left as is because it uses
    /// escalation elements, and cleared in Cleanup.
    /// </summary>
    private MaterialLibrary targetCommonMaterialLibraryWithEscalations;

    protected override Func<MaterialLibrary, bool> GetFilter()
    {
      return Filters.MaterialLibrary;
    }

    protected override IBusinessObjectCollection<MaterialLibrary> GetCollection(Library parent)
    {
      return parent.MaterialLibraries;
    }

    protected override Model.Core.Managers.BOManager<MaterialLibrary> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary;
    }

    protected override Library ResolveParent(Library source)
    {
      // Every material library is placed under the replication's target library, whatever its
      // source parent is.
      return this.Replicator.Target;
    }

    protected override Library GetParent(MaterialLibrary item)
    {
      return item.ParentEntity;
    }

    protected override IBusinessObject FindCorresponding(MaterialLibrary source, Library targetParent)
    {
      // For example, a common source library maps to Target.MaterialLibraries.CommonLibrary. A
      // library belonging to a product maps to the MaterialLibrary of that product as resolved by
      // the product service.
      return source.IsCommon ? this.Replicator.Target.MaterialLibraries.CommonLibrary : this.Services.Product.Resolve(source.ParentProduct).MaterialLibrary;
    }

    protected override IBusinessObject FindTarget(MaterialLibrary source, Library targetParent)
    {
      // Targets for this replicator are located through FindCorresponding; a name lookup here
      // throws NotSupportedException.
      throw new NotSupportedException();
    }

    protected override DuplicateOption GetDuplicateOption(MaterialLibrary source, MaterialLibrary target, IBusinessObject duplicate)
    {
      // No prompt is offered: every existing corresponding library is overwritten.
      return DuplicateOption.Overwrite;
    }

    protected override void ImportContent(MaterialLibrary source, MaterialLibrary target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      // The common target's content is kept unchanged if it has an escalation table and any
      // material or cost source uses an escalation rate. In that case the target is recorded and
      // nothing is imported.
      if (target.IsCommon && MaterialLibraryReplicator.IsUsingEscalationTableElements(target))
      {
        this.targetCommonMaterialLibraryWithEscalations = target;
        return;
      }

      MaterialLibraryData dto = source.ExportContent();

      // The source's escalation table id is remapped to the matching table id in the target before
      // import.
      dto.EscalationTableId = this.Services.EscalationRateTable.ResolveId(dto.EscalationTableId);

      target.ImportContent(dto);
    }

    public bool UseCommonEscalationRateTable(MaterialLibrary target)
    {
      return target == this.targetCommonMaterialLibraryWithEscalations;
    }

    private static bool IsUsingEscalationTableElements(MaterialLibrary item)
    {
      if (item.EscalationRateTable != null)
        return item.Materials.AllItemsCore().Any(material => material.EscalationRate != null || material.CostSources.ItemsCore().Any(costSource => costSource.EscalationRate != null));

      return false;
    }

    protected override void ProcessSubItems(MaterialLibrary sourceItem, MaterialLibrary item, bool userSelected, bool skipped)
    {
      // Product libraries skip their sub-items here and receive them when the public overload
      // below is called.
      if (item.IsCommon)
        base.ProcessSubItems(sourceItem, item, userSelected, skipped);
    }

    public void ProcessSubItems(MaterialLibrary source, MaterialLibrary target)
    {
      // This runs the base sub-item pass regardless of IsCommon, as not skipped, with selection
      // taken from IsSelected.
      base.ProcessSubItems(source, target, this.IsSelected(source), false);
    }

    public override void Cleanup()
    {
      // The recorded common library is cleared before the base cleanup so a later run starts with
      // no stale target.
      this.targetCommonMaterialLibraryWithEscalations = null;

      base.Cleanup();
    }

    protected override void LogAction(MaterialLibrary source, MaterialLibrary target, DuplicateAction action)
    {
      // Only actions on the common library are logged; product library actions are not logged
      // here.
      if (source.IsCommon)
        base.LogAction(source, target, action);
    }
  }
}
