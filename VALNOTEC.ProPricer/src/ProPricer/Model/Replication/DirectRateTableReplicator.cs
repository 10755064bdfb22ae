/*
 * Replicates direct rate tables from a source library into Replicator.Target. A renamed copy is
 * tracked through the OriginalName that ImportContent stores and FindAlternative reads. On import
 * the burden and band rate table ids are rewritten to target ids, and the table is made
 * multi-currency when the services require it. IsCompatible applies the same mappings and the same
 * multi-currency rule, so a target created this way matches a later replication of the same
 * source.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.DirectRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    internal class DirectRateTableReplicator : LibraryEntityReplicator<Library, DirectRateTable>
    {
        protected override Func<DirectRateTable, bool> GetFilter()
        {
            Func<DirectRateTable, bool> filter = Filters.DirectRateTable;
            return filter;
        }

        protected override DuplicateOptionCallback<DirectRateTable> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<DirectRateTable> callback = DuplicateOptions.DirectRateTable;
            return callback;
        }

        protected override NamePromptCallback<DirectRateTable> GetNamePromptCallback()
        {
            NamePromptCallback<DirectRateTable> callback = DuplicateOptions.DirectRateTableNamePrompt;
            return callback;
        }

        protected override ParentFolderOverrideCallback<DirectRateTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.DirectRateTable;
        }

        protected override IBusinessObjectCollection<DirectRateTable> GetCollection(Library parent)
        {
            return parent.ResourceRateTables.DirectRateTables;
        }

        protected override Core.Managers.BOManager<DirectRateTable> GetManager(Manager container)
        {
            return container.ResourceRateTable.DirectRateTable;
        }

        protected override Library ResolveParent(Library source)
        {
            Library targetParent = Replicator.Target;
            return targetParent;
        }

        /// <summary>
        /// Looks for a target whose OriginalName equals the source's name, which means an earlier
        /// import under a different name. It returns the first candidate that can be skipped or
        /// overwritten; otherwise it returns null with isCompatible false.
        /// </summary>
        protected override DirectRateTable FindAlternative(DirectRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
        {
            IBusinessObjectCollection<DirectRateTable> collection = GetCollection(targetParent);
            string sourceOriginalName = source.Name;
            foreach (DirectRateTable item in collection.Items(false, false))
            {
                if (item.DataBuffer.OriginalName == sourceOriginalName)
                {
                    bool canDo = forSkip ? CanSkip(source, item, out isCompatible) : CanOverwrite(source, item, out isCompatible);
                    if (canDo)
                        return item;
                }
            }
            isCompatible = false;
            DirectRateTable result = null;
            return result;
        }

        protected override bool CanOverwrite(DirectRateTable source, DirectRateTable target, out bool isCompatible)
        {
            // Being unused is enough for an overwrite, whatever the base check says.
            bool result = base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target);
            return result;
        }

        protected override void OnOverwrite(DirectRateTable source, DirectRateTable target, bool isCompatible)
        {
            // The old elements are deleted when the target is incompatible or not in use. A
            // compatible table that is in use keeps them.
            if (!isCompatible || !IsUsed(target))
                target.Elements.DeleteAll();
        }

        protected override void ImportContent(DirectRateTable source, DirectRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // The source name is saved before ResolveName can change it, because FindAlternative
            // depends on it.
            dto.OriginalName = dto.Name;
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            PrepareContent(dto, source, target);
            dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
            target.ImportContent(dto);
        }

        /// <summary>
        /// A single-currency source becomes multi-currency in the target when
        /// Services.IsMultiCurrencyRequired is true. A multi-currency source is never turned back
        /// into single-currency.
        /// </summary>
        private void PrepareContent(DataTransferObject dto, DirectRateTable source, DirectRateTable target)
        {
            dto.BurdenRateTableId = Services.BurdenRateTable.ResolveId(dto.BurdenRateTableId);
            dto.BandRateTableId = Services.BandRateTable.ResolveId(dto.BandRateTableId);
            if (!source.MultiCurrency && Services.IsMultiCurrencyRequired())
                dto.MultiCurrency = true;
        }

        protected override IBusinessObject FindTarget(DirectRateTable source, Library targetParent)
        {
            // Searches all resource rate tables by name, so names are checked across table kinds,
            // not only among direct tables.
            return targetParent.ResourceRateTables.Find(source.Name);
        }

        protected override bool IsDuplicateName(string name, DirectRateTable source, Library parent)
        {
            bool result = parent.ResourceRateTables.Find(name) != null;
            return result;
        }

        protected override int GetNameMaxLength(DirectRateTable item)
        {
            return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }

        protected override bool IsCompatible(DirectRateTable source, DirectRateTable target, bool forSkip)
        {
            // This mirrors PrepareContent. For example, a single-currency source with
            // multi-currency required gives true, so only a multi-currency target is compatible.
            bool multiCurrency = source.MultiCurrency || Services.IsMultiCurrencyRequired();
            // Burden and band tables are compared after resolution to target objects, so two
            // references count as equal only when they point at the same target table.
            bool result = target.BurdenRateTable == Services.BurdenRateTable.Resolve(source.BurdenRateTable) &&
                          target.BandRateTable == Services.BandRateTable.Resolve(source.BandRateTable) &&
                          target.MultiCurrency == multiCurrency;
            return result;
        }

    }
}
