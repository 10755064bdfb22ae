/*
 * Copies assembly materials between material libraries by supplying assembly-specific hooks to the
 * shared material replication base. The skipSource field links the skip handling to the sub-item
 * pass. OnSkip records the skipped source, and CanProcessElements then returns false for that
 * assembly. The protected ProcessSubItems clears the field after every item. Sub-items run there
 * only when the product service allows it. The public ProcessSubItems and Resolve are the entry
 * points the product replication reaches through Services.Assembly.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class AssemblyReplicator : MaterialReplicator<Assembly>
  {
    /// <summary>
    /// The source assembly last passed to OnSkip. It is compared by reference in CanProcessElements
    /// and reset to null after each item's sub-item pass.
    /// </summary>
    private Assembly skipSource;

    protected override Func<Assembly, bool> GetFilter()
    {
      return Filters.Assembly;
    }

    protected override DuplicateOptionCallback<Assembly> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Assembly;
    }

    protected override NamePromptCallback<Assembly> GetNamePromptCallback()
    {
      return DuplicateOptions.AssemblyNamePrompt;
    }

    protected override IBusinessObjectCollection<Assembly> GetCollection(MaterialLibrary parent)
    {
      return parent.Materials.Assemblies;
    }

    protected override Model.Core.Managers.BOManager<Assembly> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Material.Assembly;
    }

    protected override void OnOverwrite(Assembly source, Assembly target, bool isCompatible)
    {
      base.OnOverwrite(source, target, isCompatible);

      // Deleting every existing element after the base overwrite means none of the target's
      // previous elements survive into the overwritten assembly.
      target.Elements.DeleteAll();
    }

    protected override void OnSkip(Assembly source, Assembly target, bool isCompatible)
    {
      // The base OnSkip is not called here; the only effect is marking this source so its elements
      // are not processed.
      this.skipSource = source;
    }

    protected override void ProcessSubItems(Assembly source, Assembly target, bool userSelected, bool skipped)
    {
      // The product service returns false for the main assembly of the product currently being
      // imported. That assembly's sub-items are instead handled when the product import ends,
      // through the public overload.
      if (this.CanProcessSubItems(source))
        base.ProcessSubItems(source, target, userSelected, skipped);

      // The marker is cleared whether or not sub-items ran, so a skip applies to one item only.
      this.skipSource = null;
    }

    public void ProcessSubItems(Assembly source, Assembly target)
    {
      // This overload bypasses CanProcessSubItems and never treats the item as skipped. Selection
      // comes from IsSelected on the source.
      base.ProcessSubItems(source, target, this.IsSelected(source), false);
    }

    protected override DuplicateOption GetDuplicateOption(Assembly source, Assembly target, IBusinessObject duplicate)
    {
      if (target != null)
      {
        Product parentProduct = source.Parent.ParentProduct;

        // Overwrite is forced without consulting the base when all of these hold: the product
        // owning the source's library has this target as its MainAssembly, and that product's
        // replication action is overwrite.
        if (parentProduct != null && parentProduct.MainAssembly == target && this.Services.Product.GetAction(source.Parent.ParentProduct).IsOverwrite())
          return DuplicateOption.Overwrite;
      }

      return base.GetDuplicateOption(source, target, duplicate);
    }

    public bool CanProcessElements(Assembly source)
    {
      // This is true for every assembly except the one recorded by OnSkip; while skipSource is
      // null, any non-null source passes.
      return source != this.skipSource;
    }

    internal Assembly Resolve(Assembly source, MaterialLibrary targetLibrary)
    {
      // This exposes the base resolution so the product replication can obtain the target assembly
      // and its Id.
      return base.ResolveCore(source, targetLibrary);
    }

    private bool CanProcessSubItems(Assembly source)
    {
      return Services.Product.CanProcessAssemblySubItems(source);
    }
  }
}
