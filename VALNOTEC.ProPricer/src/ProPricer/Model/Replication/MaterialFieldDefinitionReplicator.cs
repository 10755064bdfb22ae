/*
 * Replicates material custom field definitions and their list standard values. The definition
 * class hands the custom field definition base its filter, duplicate and name prompt callbacks,
 * collection and manager. The value class runs under each definition: it resolves the target
 * definition through the material field definition service, locates existing values by Value, and
 * imports them. Non-List definitions return no value collection.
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
  internal class MaterialFieldDefinitionReplicator : CustomFieldDefinitionReplicator<MaterialFieldDefinitionCollection, MaterialFieldDefinition>
  {
    protected override Func<MaterialFieldDefinition, bool> GetFilter()
    {
      return Filters.MaterialFieldDefinition;
    }

    protected override DuplicateOptionCallback<MaterialFieldDefinition> GetDuplicateOptionCallback()
    {
      return DuplicateOptions.MaterialFieldDefinition;
    }

    protected override NamePromptCallback<MaterialFieldDefinition> GetNamePromptCallback()
    {
      return DuplicateOptions.MaterialFieldDefinitionNamePrompt;
    }

    protected override MaterialFieldDefinitionCollection GetCollectionCore(Library parent)
    {
      return parent.MaterialFieldDefinitions;
    }

    protected override Model.Core.Managers.BOManager<MaterialFieldDefinition> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialFieldDefinition;
    }
  }

  internal class MaterialFieldStandardValueReplicator : LibraryEntityReplicator<MaterialFieldDefinition, MaterialFieldStandardValue>
  {
    protected override bool IsParentContent()
    {
      return true;
    }

    protected override IBusinessObjectCollection<MaterialFieldStandardValue> GetCollection(MaterialFieldDefinition parent)
    {
      // Only List-type definitions carry standard values; for any other type there is no
      // collection to walk, so null is returned.
      if (parent.DataType != CustomFieldDataType.List)
        return null;

      return parent.ValueList;
    }

    protected override Model.Core.Managers.BOManager<MaterialFieldStandardValue> GetManager(Model.Core.Managers.LibraryEntityManager container)
    {
      return container.MaterialFieldDefinition.StandardValue;
    }

    protected override MaterialFieldDefinition ResolveParent(MaterialFieldDefinition source)
    {
      // The target definition comes from the material field definition replicator's Resolve, so
      // values follow wherever that definition was mapped.
      return this.Services.MaterialFieldDefinition.Resolve(source);
    }

    protected override IBusinessObject FindTarget(MaterialFieldStandardValue source, MaterialFieldDefinition targetParent)
    {
      // An existing target is one whose list already holds the same Value, e.g. source "Blue"
      // matches target "Blue".
      return targetParent.ValueList.Find(source.Value);
    }

    protected override void ImportContent(MaterialFieldStandardValue source, MaterialFieldStandardValue target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
    {
      CustomFieldStandardValueData dto = source.ExportContent();

      // An existing target's current value replaces the exported one before import, so that target
      // keeps its value and only the remaining content is refreshed; a new target takes the source
      // value.
      if (!target.IsNew())
        dto.Value = target.DataBuffer.Value;

      target.ImportContent(dto);
    }
  }
}
