/*
 * Manages the travel rate tables of a library and keeps the current one in step with the server.
 * Initialize registers this manager with the root manager as the current-table service for travel
 * rate tables. LoadCollection runs the base load and then asks the server, with a GetCurrentTable
 * command, which table is current, resolving the returned id to a loaded table. SetCurrentTable
 * handles later changes. Element exposes the sub-manager for each table's elements.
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
    internal sealed class TravelRateTableManager : BusinessEntity<Library, TravelRateTableCollection, TravelRateTable, TravelRateTableData, TravelRateTableDataBuffer, BOEditContext<TravelRateTableDataBuffer>>.BMManager, ICurrentTableModificationService<TravelRateTable>, IDataService
    {
        private TravelRateTableManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();
            
            // After this registration, current-table changes for travel rate tables that pass
            // through the root manager land in SetCurrentTable below.
            RootManager.RegisterModificationService<ICurrentTableModificationService<TravelRateTable>>(this);
        }

        internal override void LoadCollection(TravelRateTableCollection target)
        {
            base.LoadCollection(target);
            // Collections without current-item support skip the server query and load without a
            // current table.
            if (target.SupportsCurrent())
            {
                GetCurrentTable<TravelRateTable> command = new GetCurrentTable<TravelRateTable>();
                DataManager.ExecuteServerCommand(command);
                // No value from the server means the collection's current item is not changed.
                if (command.Result.HasValue)
                {
                    target.UpdateCurrent(Resolve(command.Result.Value));
                }
            }
        }

        void ICurrentTableModificationService<TravelRateTable>.SetCurrentTable(EntityId? tableId)
        {
            TravelRateTableCollection collection = GetCollection(Context.Library);
            // A null id clears the current travel rate table; any other id is resolved with Find
            // in the library of the current context.
            TravelRateTable travelRateTable = tableId != null ? Find((EntityId)tableId) : null;
            collection.UpdateCurrent(travelRateTable);
        }

        protected override TravelRateTableCollection GetCollectionValue(Library parent)
        {
            return parent.travelRateTables;
        }

        protected override void SetCollectionValue(Library parent, TravelRateTableCollection value)
        {
            parent.travelRateTables = value;
        }

        /// <summary>
        /// Backing field for the element sub-manager; it is given to GetSubManager by reference,
        /// which can store the instance it returns there.
        /// </summary>
        private TravelRateTableElementManager elementManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TravelRateTableElementManager Element
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref elementManager); }
        }
    }
}
