/*
 * Replicates material cost source custom field definitions and the standard values listed under
 * them. The definition replicator only supplies filter, duplicate callbacks, collection and
 * manager to the custom field definition base. The value replicator works beneath a definition. It
 * maps each source definition to its target through Services, finds existing values by their
 * Value, and imports the rest of the content. Only List-type definitions yield values to copy.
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
  internal class MaterialCostSourceFieldDefinitionReplicator : CustomFieldDefinitionReplicator<MaterialCostSourceFieldDefinitionCollection, MaterialCostSourceFieldDefinition>
  {
    protected override Func<MaterialCostSourceFieldDefinition, bool> GetFilter()
    {
      return Filters.MaterialCostSourceFieldDefinition;
    }

    protected override DuplicateOptionCallback<MaterialCostSourceFieldDefinition> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.MaterialCostSourceFieldDefinition;
    }

    protected override NamePromptCallback<MaterialCostSourceFieldDefinition> GetNamePromptCallback()
    {
      return DuplicateOptions.MaterialCostSourceFieldDefinitionNamePrompt;
    }

    protected override MaterialCostSourceFieldDefinitionCollection GetCollectionCore(Library parent)
    {
      return parent.MaterialCostSourceFieldDefinitions;
    }

    protected override Model.Core.Managers.BOManager<MaterialCostSourceFieldDefinition> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialCostSourceFieldDefinition;
    }
  }

  internal class MaterialCostSourceFieldStandardValueReplicator : LibraryEntityReplicator<MaterialCostSourceFieldDefinition, MaterialCostSourceFieldStandardValue>
  {
    protected override bool IsParentContent()
    {
      return true;
    }

    protected override IBusinessObjectCollection<MaterialCostSourceFieldStandardValue> GetCollection(MaterialCostSourceFieldDefinition parent)
    {
      // A definition of any other data type has no value list to replicate, so null is returned in
      // place of a collection.
      if (parent.DataType != CustomFieldDataType.List)
        return null;

      return parent.ValueList;
    }

    protected override Model.Core.Managers.BOManager<MaterialCostSourceFieldStandardValue> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialCostSourceFieldDefinition.StandardValue;
    }

    protected override MaterialCostSourceFieldDefinition ResolveParent(MaterialCostSourceFieldDefinition source)
    {
      // Values are placed under the target definition that the definition replicator resolved for
      // this source definition, not under the source one.
      return this.Services.MaterialCostSourceFieldDefinition.Resolve(source);
    }

    protected override IBusinessObject FindTarget(MaterialCostSourceFieldStandardValue source, MaterialCostSourceFieldDefinition targetParent)
    {
      // Matching uses the value text itself. For example, a source value "Steel" finds a target
      // list entry "Steel", and a value absent from the list returns null.
      return targetParent.ValueList.Find(source.Value);
    }

    protected override void ImportContent(MaterialCostSourceFieldStandardValue source, MaterialCostSourceFieldStandardValue target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      CustomFieldStandardValueData dto = source.ExportContent();

      // When the target already exists, its buffered value overwrites the DTO value, so the import
      // updates the other fields while the target keeps its value; a new target takes the source
      // value.
      if (!target.IsNew())
        dto.Value = target.DataBuffer.Value;

      target.ImportContent(dto);
    }
  }
}
