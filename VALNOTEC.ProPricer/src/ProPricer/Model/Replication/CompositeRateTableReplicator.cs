/*
 * Replicates composite rate tables from a source library into Replicator.Target, which is the
 * parent of every replicated table. ImportContent stores the source name in OriginalName while the
 * table itself may get a resolved new name, and FindAlternative later matches on that stored name
 * to find a renamed copy to skip or overwrite. On overwrite, OnOverwrite either keeps the target's
 * elements or clears them. The reference to the base rate table is remapped to its target
 * counterpart.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.CompositeRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    internal class CompositeRateTableReplicator : LibraryEntityReplicator<Library, CompositeRateTable>
    {
        protected override Func<CompositeRateTable, bool> GetFilter()
        {
            Func<CompositeRateTable, bool> filter = Filters.CompositeRateTable;
            return filter;
        }

        protected override DuplicateOptionCallback<CompositeRateTable> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<CompositeRateTable> callback = DuplicateOptions.CompositeRateTable;
            return callback;
        }

        protected override NamePromptCallback<CompositeRateTable> GetNamePromptCallback()
        {
            NamePromptCallback<CompositeRateTable> callback = DuplicateOptions.CompositeRateTableNamePrompt;
            return callback;
        }

        protected override ParentFolderOverrideCallback<CompositeRateTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.CompositeRateTable;
        }

        protected override IBusinessObjectCollection<CompositeRateTable> GetCollection(Library parent)
        {
            return parent.ResourceRateTables.CompositeRateTables;
        }

        protected override Core.Managers.BOManager<CompositeRateTable> GetManager(Manager container)
        {
            return container.ResourceRateTable.CompositeRateTable;
        }

        protected override Library ResolveParent(Library source)
        {
            Library targetParent = Replicator.Target;
            return targetParent;
        }

        /// <summary>
        /// Scans target tables whose OriginalName equals the source's current name. For example, a
        /// source "Labor" that was imported earlier as "Labor (2)" is found here. The first
        /// candidate that passes CanSkip or CanOverwrite is returned; if none passes, isCompatible
        /// is false and the result is null.
        /// </summary>
        protected override CompositeRateTable FindAlternative(CompositeRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
        {
            IBusinessObjectCollection<CompositeRateTable> collection = GetCollection(targetParent);
            string sourceOriginalName = source.Name;
            foreach (CompositeRateTable item in collection.Items(false, false))
            {
                if (item.DataBuffer.OriginalName == sourceOriginalName)
                {
                    bool canDo = forSkip ? CanSkip(source, item, out isCompatible) : CanOverwrite(source, item, out isCompatible);
                    if (canDo)
                        return item;
                }
            }
            isCompatible = false;
            CompositeRateTable result = null;
            return result;
        }

        /// <summary>
        /// An unused target can be overwritten even when the base check refuses it.
        /// </summary>
        protected override bool CanOverwrite(CompositeRateTable source, CompositeRateTable target, out bool isCompatible)
        {
            bool result = base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target);
            return result;
        }

        /// <summary>
        /// Elements are cleared when the target is incompatible or unused, so nothing from the old
        /// table stays in it. A compatible table that is in use keeps its elements.
        /// </summary>
        protected override void OnOverwrite(CompositeRateTable source, CompositeRateTable target, bool isCompatible)
        {
            if (!isCompatible || !IsUsed(target))
                target.Elements.DeleteAll();
        }

        protected override void ImportContent(CompositeRateTable source, CompositeRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // OriginalName has to be set before Name is replaced, because it records the source
            // name that FindAlternative matches on.
            dto.OriginalName = dto.Name;
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            PrepareContent(dto, source, target);
            dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
            target.ImportContent(dto);
        }

        private void PrepareContent(DataTransferObject dto, CompositeRateTable source, CompositeRateTable target)
        {
            // The base table is resolved here the same way IsCompatible resolves it, so an
            // imported table passes the compatibility check against itself.
            dto.BaseRateTableId = Services.ResolveId(source.BaseRateTable);
        }

        protected override IBusinessObject FindTarget(CompositeRateTable source, Library targetParent)
        {
            // The lookup runs over ResourceRateTables as a whole, so a rate table of another kind
            // with the same name also counts as the target or as a duplicate.
            return targetParent.ResourceRateTables.Find(source.Name);
        }

        protected override bool IsDuplicateName(string name, CompositeRateTable source, Library parent)
        {
            bool result = parent.ResourceRateTables.Find(name) != null;
            return result;
        }

        protected override int GetNameMaxLength(CompositeRateTable item)
        {
            return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }

        /// <summary>
        /// Only the base rate table decides compatibility; forSkip has no effect here.
        /// </summary>
        protected override bool IsCompatible(CompositeRateTable source, CompositeRateTable target, bool forSkip)
        {
            bool result = target.BaseRateTable == Services.Resolve(source.BaseRateTable);
            return result;
        }

    }
}
