/*
 * Replicates products into the target library. Products are not walked from their parent
 * collection, because ProcessItems is empty, and a product counts as selected when its material
 * library is. An import runs in order. BeginImport records the source main assembly and resolves
 * the material library. ImportContent builds the DTO with the original name, resolved name, main
 * assembly id and folder. EndImport, only on commit, runs the material library's sub-items and
 * then the main assembly's. While the field is set, CanProcessAssemblySubItems holds back that
 * assembly so its sub-items run once, at the end.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class ProductReplicator : LibraryEntityReplicator<Library, Product>
  {
    /// <summary>
    /// This holds the main assembly of the product being imported from BeginImport until EndImport.
    /// </summary>
    private Assembly sourceMainAssembly;

    protected override DuplicateOptionCallback<Product> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Product;
    }

    protected override NamePromptCallback<Product> GetNamePromptCallback()
    {
      return DuplicateOptions.ProductNamePrompt;
    }

    protected override ParentFolderOverrideCallback<Product> GetParentFolderOverrideCallbackCore()
    {
      return ParentFolderOverride.Product;
    }

    protected override IBusinessObjectCollection<Product> GetCollection(Library parent)
    {
      return parent.Products;
    }

    protected override Model.Core.Managers.BOManager<Product> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.Product;
    }

    protected override Library ResolveParent(Library source)
    {
      return this.Replicator.Target;
    }

    /// <summary>
    /// Scans target products whose OriginalName equals the source name and returns the first one
    /// that passes CanSkip or CanOverwrite, as forSkip selects. For example, a product "Pump"
    /// copied earlier and renamed "Pump 2" still has OriginalName "Pump" and is found. With no
    /// match, null is returned and isCompatible is false.
    /// </summary>
    protected override Product FindAlternative(Product source, Library targetParent, out bool isCompatible, bool forSkip)
    {
      string name = source.Name;

      foreach (Product target in GetCollection(targetParent).Items())
      {
        if (target.DataBuffer.OriginalName == name)
        {
          if (forSkip ? CanSkip(source, target, out isCompatible) : CanOverwrite(source, target, out isCompatible))
            return target;
        }
      }

      isCompatible = false;
      return null;
    }

    protected override void ImportContent(Product source, Product target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      ProductData dto = source.ExportContent();
      // The source name is kept as OriginalName before ResolveName may change Name, which is what
      // FindAlternative matches on.
      dto.OriginalName = dto.Name;

      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

      this.PrepareContent(dto, source, target);
      // The folder is resolved through the product parent folder override callback.
      dto.FolderId = this.Services.ResolveFolderId<Product>(target, source, GetParentFolderOverrideCallback());

      target.ImportContent(dto);
    }

    private void PrepareContent(ProductData dto, Product source, Product target)
    {
      // The main assembly is resolved within the target's material library, which BeginImport
      // resolved first. Only its Id goes into the DTO.
      dto.MainAssemblyId = this.Services.Assembly.Resolve(source.MainAssembly, target.MaterialLibrary).Id;
    }

    protected override IBusinessObject FindTarget(Product source, Library targetParent)
    {
      return targetParent.Products.Find(source.Name);
    }

    protected override bool IsDuplicateName(string name, Product source, Library parent)
    {
      return parent.Products.Find(name) != null;
    }

    protected override int GetNameMaxLength(Product item)
    {
      return Product.NameProperty.GetDescriptor().GetMaxLength(item);
    }

    public override bool IsSelected(Product source)
    {
      // A product is selected exactly when its material library is selected.
      return this.Services.MaterialLibrary.IsSelected(source.MaterialLibrary);
    }

    /// <summary>
    /// Products are not iterated from their parent here; this pass processes nothing.
    /// </summary>
    protected override void ProcessItems(Library sourceParent, Library targetParent, bool userSelected)
    {
    }

    protected override void BeginImport(Product source, Product target)
    {
      this.sourceMainAssembly = source.MainAssembly;
      // The material library is resolved before the base import starts, so the target library is
      // mapped before PrepareContent looks up the main assembly in it. The return value is not
      // used.
      this.Services.MaterialLibrary.Resolve(source.MaterialLibrary);

      base.BeginImport(source, target);
    }

    protected override void EndImport(Product source, Product target, bool commit)
    {
      // The base finishes first. The field is then cleared so the main assembly is no longer held
      // back, and nothing else runs on rollback.
      base.EndImport(source, target, commit);

      this.sourceMainAssembly = null;

      if (!commit)
        return;

      // The library's sub-items run first and the main assembly's second. The assembly overload
      // bypasses the CanProcessAssemblySubItems check.
      this.Services.MaterialLibrary.ProcessSubItems(source.MaterialLibrary, target.MaterialLibrary);
      this.Services.Assembly.ProcessSubItems(source.MainAssembly, target.MainAssembly);
    }

    protected override void WriteSubItemLogCore(object item)
    {
      // Logging a product's sub-items writes the log for its material library.
      this.Services.MaterialLibrary.WriteSubItemLog(((Product)item).MaterialLibrary);
    }

    public bool CanProcessAssemblySubItems(Assembly source)
    {
      // This is false only for the main assembly of the product being imported; outside an import
      // every non-null assembly passes.
      return source != this.sourceMainAssembly;
    }

    protected override bool IsCompatible(Product source, Product target, bool forSkip)
    {
      // The escalation table resolved from the source library must be the one the target library
      // already uses; otherwise the target is incompatible.
      if (this.Services.EscalationRateTable.Resolve(source.MaterialLibrary.EscalationRateTable) != target.MaterialLibrary.EscalationRateTable)
        return false;

      // The main assemblies must also share a name. For example, source "Frame" against target
      // "Frame" is compatible, while "Frame" against "Base" is not.
      return source.MainAssembly.Name == target.MainAssembly.Name;
    }
  }
}
