/*
 * Manages the direct rate tables stored on a ResourceRateTableCollection and tracks which one of
 * them is current. At initialization the manager registers itself as the current-table
 * modification service, so external changes reach SetCurrentTable. After the normal collection
 * load, LoadCollection asks the server for the current table and marks it on the collection. Table
 * elements are handled by a sub-manager reached through the Element property.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class DirectRateTableManager :
		ResourceRateTable<DirectRateTableCollection, DirectRateTable, DirectRateTableData,
			DirectRateTableDataBuffer, BOEditContext<DirectRateTableDataBuffer>, DirectRateTableElementCollection>.
			BMManager, ICurrentTableModificationService<DirectRateTable>
	{
		private DirectRateTableElementManager elementManager;

		protected override void Initialize()
		{
			base.Initialize();
			// Registration comes after the base initialization, so the root manager only receives
			// a manager that is already set up.
			RootManager.RegisterModificationService<ICurrentTableModificationService<DirectRateTable>>(this);
		}

		internal override void LoadCollection(DirectRateTableCollection target)
		{
			base.LoadCollection(target);
			// Only collections that support a current table query the server. If the command's
			// Result has no value, the collection's current table is left unchanged.
			if (target.SupportsCurrent())
			{
				var result = new ServerCommand.GetCurrentTable<DirectRateTable>();
				DataManager.ExecuteServerCommand(result);
				if (result.Result.HasValue)
					target.UpdateCurrent(Resolve(result.Result.Value));
			}
		}

		void ICurrentTableModificationService<DirectRateTable>.SetCurrentTable(EntityId? tableId)
		{
			var parent = GetCollection(Context.Library);
			// A null id clears the current table. Otherwise the table is looked up by id, and
			// Find's result becomes the current table.
			var table = tableId == null ? null : Find(tableId.Value);
			parent.UpdateCurrent(table);
		}

		private DirectRateTableManager() { }

		protected override DirectRateTableCollection GetCollectionValue(ResourceRateTableCollection container) => container.directRateTables;

		protected override void SetCollectionValue(ResourceRateTableCollection container, DirectRateTableCollection value) => container.directRateTables = value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DirectRateTableElementManager Element
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref elementManager); }
		}
	}
}
