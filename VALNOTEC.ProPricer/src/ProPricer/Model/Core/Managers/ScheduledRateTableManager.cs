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
    /// <summary>
    /// Manages the scheduled rate tables of a library and tracks the current one. It registers as
    /// the current-table modification service for scheduled rate tables.
    /// </summary>
    internal sealed class ScheduledRateTableManager : BusinessEntity<Library, ScheduledRateTableCollection, ScheduledRateTable, ScheduledRateTableData, ScheduledRateTableDataBuffer, BOEditContext<ScheduledRateTableDataBuffer>>.BMManager, ICurrentTableModificationService<ScheduledRateTable>, IDataService
    {
        private ScheduledRateTableManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();

            // Registered after base initialization so that current-table updates for scheduled
            // rate tables are dispatched here.
            RootManager.RegisterModificationService<ICurrentTableModificationService<ScheduledRateTable>>(this);
        }

        internal override void LoadCollection(ScheduledRateTableCollection target)
        {
            base.LoadCollection(target);
            // The current table is looked up only when supported, and after the base load so the
            // returned id resolves to a loaded table.
            if (target.SupportsCurrent())
            {
                GetCurrentTable<ScheduledRateTable> command = new GetCurrentTable<ScheduledRateTable>();
                DataManager.ExecuteServerCommand(command);
                // When the server returns no current table, the collection's current value stays
                // unchanged.
                if (command.Result.HasValue)
                {
                    target.UpdateCurrent(Resolve(command.Result.Value));
                }
            }
        }

        /// <summary>
        /// A null id, or an id that Find does not match, passes null to UpdateCurrent and clears
        /// the current table.
        /// </summary>
        void ICurrentTableModificationService<ScheduledRateTable>.SetCurrentTable(EntityId? tableId)
        {
            ScheduledRateTableCollection collection = GetCollection(Context.Library);
            ScheduledRateTable scheduledRateTable = tableId != null ? Find((EntityId)tableId) : null;
            collection.UpdateCurrent(scheduledRateTable);
        }

        protected override ScheduledRateTableCollection GetCollectionValue(Library parent)
        {
            return parent.scheduledRateTables;
        }

        protected override void SetCollectionValue(Library parent, ScheduledRateTableCollection value)
        {
            parent.scheduledRateTables = value;
        }

        /// <summary>
        /// Created on first access through GetSubManager and cached in this field.
        /// </summary>
        private ScheduledRateTableElementManager elementManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ScheduledRateTableElementManager Element
        {
            get { return GetSubManager(ref elementManager); }
        }
    }
}
