/*
 * Copies the vendors of a material library into the library that the material library replicator
 * resolves as the target. Existing vendors and name clashes are found by name alone. Before
 * import, the DTO gets a resolved name and a small business code id remapped to the target, and
 * its custom fields are prepared by the services.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal sealed class VendorReplicator : LibraryEntityReplicator<MaterialLibrary, Vendor>
  {
    protected override Func<Vendor, bool> GetFilter()
    {
      return Filters.Vendor;
    }

    protected override DuplicateOptionCallback<Vendor> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.Vendor;
    }

    protected override NamePromptCallback<Vendor> GetNamePromptCallback()
    {
      return DuplicateOptions.VendorNamePrompt;
    }

    protected override IBusinessObjectCollection<Vendor> GetCollection(MaterialLibrary parent)
    {
      return parent.Vendors;
    }

    protected override Model.Core.Managers.BOManager<Vendor> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialLibrary.Vendor;
    }

    protected override MaterialLibrary ResolveParent(MaterialLibrary source)
    {
      // Vendors go under the target library mapped from their source material library.
      return this.Services.MaterialLibrary.Resolve(source);
    }

    protected override IBusinessObject FindTarget(Vendor source, MaterialLibrary targetParent)
    {
      return targetParent.Vendors.Find(source.Name);
    }

    protected override void ImportContent(Vendor source, Vendor target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      VendorData dto = source.ExportContent();

      // The name may differ from the source when a new name is requested or prompted for.
      dto.Name = this.ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
      dto.SmallBusinessCodeId = this.Services.SmallBusinessCode.ResolveId(dto.SmallBusinessCodeId);

      // The custom field values are prepared in place through the ref parameter before import.
      this.Services.PrepareVendorFieldsDto(ref dto.CustomFields);

      target.ImportContent(dto);
    }

    protected override bool IsDuplicateName(string name, Vendor source, MaterialLibrary parent)
    {
      // Unlike cost sources, vendors clash on name alone.
      return parent.Vendors.Find(name) != null;
    }

    protected override int GetNameMaxLength(Vendor item)
    {
      return Vendor.NameProperty.GetDescriptor().GetMaxLength(item);
    }
  }
}
