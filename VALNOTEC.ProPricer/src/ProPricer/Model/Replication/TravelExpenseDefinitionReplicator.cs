using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    /// <summary>
    /// Copies user-defined travel expense definitions into the target library, matching an existing
    /// definition by name. System-defined definitions exist in every library and map onto the
    /// target's own.
    /// </summary>
    internal class TravelExpenseDefinitionReplicator : LibraryEntityReplicator<Library, TravelExpenseDefinition>
    {
        protected override DuplicateOptionCallback<TravelExpenseDefinition> GetDuplicateOptionCallback() => DuplicateOptions.TravelExpenseDefinition;
        protected override NamePromptCallback<TravelExpenseDefinition> GetNamePromptCallback() => DuplicateOptions.TravelExpenseDefinitionNamePrompt;
        protected override IBusinessObjectCollection<TravelExpenseDefinition> GetCollection(Library parent) => parent.TravelExpenseDefinitions;
        protected override BOManager<TravelExpenseDefinition> GetManager(LibraryEntityManager container) => container.TravelExpenseDefinition;
        protected override Library ResolveParent(Library source) => Replicator.Target;

        public override Boolean IsSelected(TravelExpenseDefinition source) => !source.Type.IsSystemDefined() && base.IsSelected(source);

        protected override void ImportContent(TravelExpenseDefinition source, TravelExpenseDefinition target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(TravelExpenseDefinition source, Library targetParent)
        {
            return targetParent.TravelExpenseDefinitions.FindUserDefined(source.Name);
        }

        protected override Boolean IsDuplicateName(String name, TravelExpenseDefinition source, Library parent)
        {
            return parent.TravelExpenseDefinitions.FindUserDefined(name) != null || parent.TravelExpenseDefinitions.FindSystemDefined(name) != null;
        }

        protected override Int32 GetNameMaxLength(TravelExpenseDefinition item) => TravelExpenseDefinition.Properties.NameProperty.GetDescriptor().GetMaxLength(item);

        protected override TravelExpenseDefinition ProcessItem(TravelExpenseDefinition source, Library targetParent, Boolean userSelected, Boolean resolved)
        {
            // Nothing is created for a system-defined definition.
            if (source.Type.IsSystemDefined())
                return Optional.Value(targetParent.TravelExpenseDefinitions.FindSystemDefined(source.Name));

            return base.ProcessItem(source, targetParent, userSelected, resolved);
        }
    }
}
