/*
 * Copies escalation rate tables into the target library through the LibraryEntityReplicator hooks.
 * Tables are matched and checked for duplicate names only among the target library's escalation
 * tables. ImportContent exports the source table, sets the resolved name and folder, and imports
 * the result into the target. Skip and overwrite decisions use the base class's handling, because
 * this class overrides none of them.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.EscalationRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies escalation rate tables by name into the target library; it has no compatibility or
    /// original-name handling.
    /// </summary>
    internal class EscalationRateTableReplicator : LibraryEntityReplicator<Library, EscalationRateTable>
    {
        protected override Func<EscalationRateTable, bool> GetFilter()
        {
            Func<EscalationRateTable, bool> filter = Filters.EscalationRateTable;
            return filter;
        }

        protected override DuplicateOptionCallback<EscalationRateTable> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<EscalationRateTable> callback = DuplicateOptions.EscalationRateTable;
            return callback;
        }

        /// <summary>
        /// Supplies the prompt used when a duplicate table is renamed with prompting.
        /// </summary>
        protected override NamePromptCallback<EscalationRateTable> GetNamePromptCallback()
        {
            NamePromptCallback<EscalationRateTable> callback = DuplicateOptions.EscalationRateTableNamePrompt;
            return callback;
        }

        /// <summary>
        /// The override is reached by ResolveFolderId through GetParentFolderOverrideCallback
        /// during import.
        /// </summary>
        protected override ParentFolderOverrideCallback<EscalationRateTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.EscalationRateTable;
        }

        protected override IBusinessObjectCollection<EscalationRateTable> GetCollection(Library parent)
        {
            return parent.EscalationRateTables;
        }

        protected override Core.Managers.BOManager<EscalationRateTable> GetManager(Manager container)
        {
            return container.EscalationRateTable;
        }

        protected override Library ResolveParent(Library source)
        {
            // Every table lands directly in the target library.
            Library targetParent = Replicator.Target;
            return targetParent;
        }

        protected override void ImportContent(EscalationRateTable source, EscalationRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // The name may change on rename; no original name is recorded, so renamed copies are
            // not matched again later.
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            // The folder is chosen from the target, the source and the override callback, after
            // the name is settled.
            dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
            target.ImportContent(dto);
        }

        protected override IBusinessObject FindTarget(EscalationRateTable source, Library targetParent)
        {
            // Lookup is only among escalation tables.
            return targetParent.EscalationRateTables.Find(source.Name);
        }

        /// <summary>
        /// The duplicate check covers the same escalation tables as FindTarget, so a new name only
        /// needs to be unique among them.
        /// </summary>
        protected override bool IsDuplicateName(string name, EscalationRateTable source, Library parent)
        {
            bool result = parent.EscalationRateTables.Find(name) != null;
            return result;
        }

        /// <summary>
        /// The length limit comes from the shared RateTable name descriptor, applied to this table.
        /// </summary>
        protected override int GetNameMaxLength(EscalationRateTable item)
        {
            return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }

    }
}
