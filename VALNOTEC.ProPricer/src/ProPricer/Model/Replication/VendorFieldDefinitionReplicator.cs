/*
 * Replicates vendor custom field definitions and the standard values of list-type ones. The
 * definition class only plugs the vendor filter, callbacks, collection and manager into the custom
 * field definition base. The value class runs per definition: it resolves the target definition
 * through the vendor field definition service, finds existing values by Value, and imports them
 * while keeping an existing target's value.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
  internal class VendorFieldDefinitionReplicator : CustomFieldDefinitionReplicator<VendorFieldDefinitionCollection, VendorFieldDefinition>
  {
    protected override Func<VendorFieldDefinition, bool> GetFilter()
    {
      return Filters.VendorFieldDefinition;
    }

    protected override DuplicateOptionCallback<VendorFieldDefinition> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.VendorFieldDefinition;
    }

    protected override NamePromptCallback<VendorFieldDefinition> GetNamePromptCallback()
    {
      return DuplicateOptions.VendorFieldDefinitionNamePrompt;
    }

    protected override VendorFieldDefinitionCollection GetCollectionCore(Library parent)
    {
      return parent.VendorFieldDefinitions;
    }

    protected override Model.Core.Managers.BOManager<VendorFieldDefinition> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.VendorFieldDefinition;
    }
  }

  internal class VendorFieldStandardValueReplicator : LibraryEntityReplicator<VendorFieldDefinition, VendorFieldStandardValue>
  {
    protected override bool IsParentContent()
    {
      return true;
    }

    protected override IBusinessObjectCollection<VendorFieldStandardValue> GetCollection(VendorFieldDefinition parent)
    {
      // Only List-type definitions have values; any other type returns null rather than a
      // collection.
      if (parent.DataType != CustomFieldDataType.List)
        return null;

      return parent.ValueList;
    }

    protected override Model.Core.Managers.BOManager<VendorFieldStandardValue> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.VendorFieldDefinition.StandardValue;
    }

    protected override VendorFieldDefinition ResolveParent(VendorFieldDefinition source)
    {
      // Values follow the target definition chosen by the vendor field definition replicator.
      return this.Services.VendorFieldDefinition.Resolve(source);
    }

    protected override IBusinessObject FindTarget(VendorFieldStandardValue source, VendorFieldDefinition targetParent)
    {
      // The lookup is by the value itself, e.g. source "Preferred" finds a target entry
      // "Preferred".
      return targetParent.ValueList.Find(source.Value);
    }

    protected override void ImportContent(VendorFieldStandardValue source, VendorFieldStandardValue target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      CustomFieldStandardValueData dto = source.ExportContent();

      // For an existing target, the target's own buffered value is written over the exported one,
      // so its value is unchanged and only the rest of the content is imported.
      if (!target.IsNew())
        dto.Value = target.DataBuffer.Value;

      target.ImportContent(dto);
    }
  }
}
