/*
 * Manages the factor rate tables of a library and keeps the current table in step with the server.
 * Initialize registers this manager with the root manager as the current-table service for factor
 * rate tables. LoadCollection runs the base load and then, for collections that support it,
 * fetches the current table id with a GetCurrentTable command and resolves it to a loaded table.
 * SetCurrentTable applies later changes pushed through the root manager. Element exposes the
 * sub-manager for the rows of each table.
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
    internal sealed class FactorRateTableManager : BusinessEntity<Library, FactorRateTableCollection, FactorRateTable, FactorRateTableData, FactorRateTableDataBuffer, BOEditContext<FactorRateTableDataBuffer>>.BMManager, ICurrentTableModificationService<FactorRateTable>, IDataService
    {
        private FactorRateTableManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();

            // Registration follows base initialization, so current-table calls for factor rate
            // tables are routed here only after the base setup.
            RootManager.RegisterModificationService<ICurrentTableModificationService<FactorRateTable>>(this);
        }

        internal override void LoadCollection(FactorRateTableCollection target)
        {
            base.LoadCollection(target);
            // Collections that do not support a current item skip the server query entirely.
            if (target.SupportsCurrent())
            {
                GetCurrentTable<FactorRateTable> command = new GetCurrentTable<FactorRateTable>();
                DataManager.ExecuteServerCommand(command);
                // A result without a value leaves the current item unchanged rather than clearing
                // it.
                if (command.Result.HasValue)
                {
                    target.UpdateCurrent(Resolve(command.Result.Value));
                }
            }
        }

        void ICurrentTableModificationService<FactorRateTable>.SetCurrentTable(EntityId? tableId)
        {
            FactorRateTableCollection collection = GetCollection(Context.Library);
            // A null id yields a null table, which clears the current item; otherwise Find
            // supplies the table for that id.
            FactorRateTable factorRateTable = tableId != null ? Find((EntityId)tableId) : null;
            collection.UpdateCurrent(factorRateTable);
        }

        protected override FactorRateTableCollection GetCollectionValue(Library parent)
        {
            return parent.factorRateTables;
        }

        protected override void SetCollectionValue(Library parent, FactorRateTableCollection value)
        {
            parent.factorRateTables = value;
        }

        /// <summary>
        /// Backing field for the element sub-manager; GetSubManager receives it by reference and
        /// can store the instance it returns there.
        /// </summary>
        private FactorRateTableElementManager elementManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FactorRateTableElementManager Element
        {
            get { return GetSubManager(ref elementManager); }
        }
    }
}
