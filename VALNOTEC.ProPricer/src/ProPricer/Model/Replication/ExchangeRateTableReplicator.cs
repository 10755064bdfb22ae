/*
 * Copies exchange rate tables into the target library. A table is matched by name among the
 * target's exchange rate tables; FindAlternative also looks for earlier copies through the
 * original name that ImportContent records before any rename. Timescale and base currency decide
 * compatibility: an unused target may be overwritten anyway, and OnOverwrite clears its rows
 * unless it is both compatible and in use. ImportContent then sets the name and folder.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.ExchangeRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies exchange rate tables; compatibility depends on timescale and base currency.
    /// </summary>
    internal class ExchangeRateTableReplicator : LibraryEntityReplicator<Library, ExchangeRateTable>
    {
        protected override Func<ExchangeRateTable, bool> GetFilter()
        {
            Func<ExchangeRateTable, bool> filter = Filters.ExchangeRateTable;
            return filter;
        }

        protected override DuplicateOptionCallback<ExchangeRateTable> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<ExchangeRateTable> callback = DuplicateOptions.ExchangeRateTable;
            return callback;
        }

        protected override NamePromptCallback<ExchangeRateTable> GetNamePromptCallback()
        {
            NamePromptCallback<ExchangeRateTable> callback = DuplicateOptions.ExchangeRateTableNamePrompt;
            return callback;
        }

        protected override ParentFolderOverrideCallback<ExchangeRateTable> GetParentFolderOverrideCallbackCore()
        {
            return ParentFolderOverride.ExchangeRateTable;
        }

        protected override IBusinessObjectCollection<ExchangeRateTable> GetCollection(Library parent)
        {
            return parent.ExchangeRateTables;
        }

        protected override Core.Managers.BOManager<ExchangeRateTable> GetManager(Manager container)
        {
            return container.ExchangeRateTable;
        }

        protected override Library ResolveParent(Library source)
        {
            // Every table lands directly in the target library.
            Library targetParent = Replicator.Target;
            return targetParent;
        }

        /// <summary>
        /// Finds a previously imported table whose original name equals the source name and that
        /// qualifies for skip or overwrite.
        /// </summary>
        protected override ExchangeRateTable FindAlternative(ExchangeRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
        {
            IBusinessObjectCollection<ExchangeRateTable> collection = GetCollection(targetParent);
            // This holds the source's current name, which is compared with the original name each
            // target stored when it was imported.
            string sourceOriginalName = source.Name;
            foreach (ExchangeRateTable item in collection.Items(false, false))
            {
                if (item.DataBuffer.OriginalName == sourceOriginalName)
                {
                    // Both checks set isCompatible; a match that fails is passed over and the loop
                    // goes on, so the first qualifying table wins.
                    bool canDo = forSkip ? CanSkip(source, item, out isCompatible) : CanOverwrite(source, item, out isCompatible);
                    if (canDo)
                        return item;
                }
            }
            // The out flag must be set on every path, so it is false when nothing qualifies.
            isCompatible = false;
            ExchangeRateTable result = null;
            return result;
        }

        protected override bool CanOverwrite(ExchangeRateTable source, ExchangeRateTable target, out bool isCompatible)
        {
            // We can Overwrite if:
            // #1 The items are Compatible
            // #2 If the table is not in Use
            bool result = base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target);
            // For example, a compatible table in use gives true with the flag true; an
            // incompatible unused one gives true with the flag false; an incompatible one in use
            // gives false.
            return result;
        }

        /// <summary>
        /// For example, only a compatible target in use keeps its rows for merging; an unused or
        /// incompatible target is emptied before import.
        /// </summary>
        protected override void OnOverwrite(ExchangeRateTable source, ExchangeRateTable target, bool isCompatible)
        {
            // Rows are kept only on a compatible target that is in use.
            if (!isCompatible || !IsUsed(target))
                target.Elements.DeleteAll();
        }

        protected override void ImportContent(ExchangeRateTable source, ExchangeRateTable target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // Stores the pre-rename name so FindAlternative can match the copy later.
            dto.OriginalName = dto.Name;
            // ResolveName returns the source name or a new one when the table is renamed.
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            // The folder is chosen from the target, the source and the override callback.
            dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
            target.ImportContent(dto);
        }

        /// <summary>
        /// The lookup is by exact name among exchange rate tables only.
        /// </summary>
        protected override IBusinessObject FindTarget(ExchangeRateTable source, Library targetParent)
        {
            return targetParent.ExchangeRateTables.Find(source.Name);
        }

        /// <summary>
        /// Uses the same scope as FindTarget, so a new name only needs to be unique among exchange
        /// rate tables.
        /// </summary>
        protected override bool IsDuplicateName(string name, ExchangeRateTable source, Library parent)
        {
            bool result = parent.ExchangeRateTables.Find(name) != null;
            return result;
        }

        protected override int GetNameMaxLength(ExchangeRateTable item)
        {
            return RateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }

        /// <summary>
        /// The skip flag is ignored; for example, tables with the same timescale but different base
        /// currencies are incompatible.
        /// </summary>
        protected override bool IsCompatible(ExchangeRateTable source, ExchangeRateTable target, bool forSkip)
        {
            // Both timescale and base currency must match exactly.
            bool result = source.Timescale         == target.Timescale
                       && source.BaseCurrency     == target.BaseCurrency
                       ;
            return result;
        }
    }
}
