/*
 * Copies factor rate tables into the target library through the LibraryEntityReplicator hooks.
 * Tables are matched and checked for duplicate names only among the target library's factor rate
 * tables. ImportContent exports the source, sets the resolved name and folder, and imports the
 * result. No original name is stored, and skip and overwrite checks use the base class's handling,
 * because this class does not override them.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.FactorRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies factor rate tables by name into the target library.
    /// </summary>
    internal class FactorRateTableReplicator : LibraryEntityReplicator<Library, FactorRateTable>
    {
        protected override Func<FactorRateTable, bool> GetFilter()
        {
            Func<FactorRateTable, bool> filter = Filters.FactorRateTable;
            return filter;
        }

        protected override DuplicateOptionCallback<FactorRateTable> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<FactorRateTable> callback = DuplicateOptions.FactorRateTable;
            return callback;
        }

        /// <summary>
        /// Supplies the prompt used when a duplicate table is renamed with prompting.
        /// </summary>
        protected override NamePromptCallback<FactorRateTable> GetNamePromptCallback()
        {
            NamePromptCallback<FactorRateTable> callback = DuplicateOptions.FactorRateTableNamePrompt;
            return callback;
        }

        /// <summary>
        /// The override is reached by ResolveFolderId through GetParentFolderOverrideCallback
        /// during import.
        /// </summary>
        protected override ParentFolderOverrideCallback<FactorRateTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.FactorRateTable;
        }

        protected override IBusinessObjectCollection<FactorRateTable> GetCollection(Library parent)
        {
            return parent.FactorRateTables;
        }

        protected override Core.Managers.BOManager<FactorRateTable> GetManager(Manager container)
        {
            return container.FactorRateTable;
        }

        protected override Library ResolveParent(Library source)
        {
            // Every table lands directly in the target library.
            Library targetParent = Replicator.Target;
            return targetParent;
        }

        protected override void ImportContent(FactorRateTable source, FactorRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // No original name is recorded, so renamed copies are not matched by original name.
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            // The folder is chosen from the target, the source and the override callback, after
            // the name is settled.
            dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
            target.ImportContent(dto);
        }

        protected override IBusinessObject FindTarget(FactorRateTable source, Library targetParent)
        {
            // Lookup is only among factor tables.
            return targetParent.FactorRateTables.Find(source.Name);
        }

        /// <summary>
        /// The duplicate check uses the same scope as FindTarget, so a new name only needs to be
        /// unique among factor rate tables.
        /// </summary>
        protected override bool IsDuplicateName(string name, FactorRateTable source, Library parent)
        {
            bool result = parent.FactorRateTables.Find(name) != null;
            return result;
        }

        /// <summary>
        /// The length limit comes from the shared RateTable name descriptor, applied to this table.
        /// </summary>
        protected override int GetNameMaxLength(FactorRateTable item)
        {
            return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }
    }
}
