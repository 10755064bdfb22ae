/*
 * Copies exchange rate table rows into the counterparts of their source tables. A row is matched
 * in the target table by its currency and identified to the user by that currency's name. Content
 * is copied as exported, with no id remapping, and compatibility is left to the base class.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.ExchangeRateTableElementData;
    using ParentEntity = Data.Core.DTO.ExchangeRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies exchange rate rows, keyed by currency.
    /// </summary>
    internal class ExchangeRateTableElementReplicator : LibraryEntityReplicator<ExchangeRateTable, ExchangeRateTableElement>
    {
        protected override Func<ExchangeRateTableElement, bool> GetFilter()
        {
            Func<ExchangeRateTableElement, bool> filter = Filters.ExchangeRateTableElement;
            return filter;
        }

        protected override DuplicateOptionCallback<ExchangeRateTableElement> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<ExchangeRateTableElement> callback = DuplicateOptions.ExchangeRateTableElement;
            return callback;
        }

        protected override IBusinessObjectCollection<ExchangeRateTableElement> GetCollection(ExchangeRateTable parent)
        {
            return parent.Elements;
        }

        protected override Core.Managers.BOManager<ExchangeRateTableElement> GetManager(Manager container)
        {
            return container.ExchangeRateTable.Element;
        }

        /// <summary>
        /// Rows go into the table their source table was copied to, so that table must already have
        /// a target counterpart.
        /// </summary>
        protected override ExchangeRateTable ResolveParent(ExchangeRateTable source)
        {
            return Services.ExchangeRateTable.Resolve(source);
        }

        /// <summary>
        /// A row is identified by the name of its currency.
        /// </summary>
        protected override string GetItemIdentification(ExchangeRateTableElement item)
        {
            string result = item.Currency.Name;
            return result;
        }

        protected override IBusinessObject FindTarget(ExchangeRateTableElement source, ExchangeRateTable targetParent)
        {
            // The currency object is passed as is, without being resolved to a target counterpart.
            return targetParent.Elements.Find(source.Currency);
        }

        protected override void ImportContent(ExchangeRateTableElement source, ExchangeRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            // Content is imported unchanged; the rename flags are ignored.
            DataTransferObject dto = source.ExportContent();
            // No id is rewritten before import, unlike rows keyed by resource or factor.
            target.ImportContent(dto);
        }
    }
}
