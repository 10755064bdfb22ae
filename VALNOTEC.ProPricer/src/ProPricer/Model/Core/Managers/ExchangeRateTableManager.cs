/*
 * Manages the exchange rate tables of a library and tracks which one is current. Initialize
 * registers this manager with the root manager as the current-table service for exchange rate
 * tables. LoadCollection runs the base load and then asks the server, through a GetCurrentTable
 * command, which table to mark as current. SetCurrentTable applies later changes of that choice.
 * Rows inside a table are handled by the element sub-manager that Element exposes.
 */
using System.Diagnostics ;

using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ExchangeRateTableManager : BusinessEntity<Library, ExchangeRateTableCollection, ExchangeRateTable, ExchangeRateTableData, ExchangeRateTableDataBuffer, BOEditContext<ExchangeRateTableDataBuffer>>.BMManager, ICurrentTableModificationService<ExchangeRateTable>, IDataService
    {
        private ExchangeRateTableManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();

            // From here on, current-table changes for exchange rate tables that pass through the
            // root manager reach SetCurrentTable below.
            RootManager.RegisterModificationService<ICurrentTableModificationService<ExchangeRateTable>>(this);
        }

        internal override void LoadCollection(ExchangeRateTableCollection target)
        {
            base.LoadCollection(target);
            // The current-table query is sent only for collections that support a current item, so
            // it costs one server round trip per supporting load.
            if (target.SupportsCurrent())
            {
                GetCurrentTable<ExchangeRateTable> command = new GetCurrentTable<ExchangeRateTable>();
                DataManager.ExecuteServerCommand(command);
                // When the server returns no id, the collection keeps whatever current item it
                // already had.
                if (command.Result.HasValue)
                {
                    target.UpdateCurrent(Resolve(command.Result.Value));
                }
            }
        }

        void ICurrentTableModificationService<ExchangeRateTable>.SetCurrentTable(EntityId? tableId)
        {
            ExchangeRateTableCollection collection = GetCollection(Context.Library);
            // A null id clears the current table; a non-null id is looked up with Find in the
            // library of the current context.
            ExchangeRateTable exchangeRateTable = tableId != null ? Find((EntityId)tableId) : null;
            collection.UpdateCurrent(exchangeRateTable);
        }

        protected override ExchangeRateTableCollection GetCollectionValue(Library parent)
        {
            return parent.exchangeRateTables;
        }

        protected override void SetCollectionValue(Library parent, ExchangeRateTableCollection value)
        {
            parent.exchangeRateTables = value;
        }

        /// <summary>
        /// Backing field for the element sub-manager; it is passed by reference to GetSubManager,
        /// which can store the instance it returns there.
        /// </summary>
        private ExchangeRateTableElementManager elementManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ExchangeRateTableElementManager Element
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref elementManager); }
        }
    }
}
