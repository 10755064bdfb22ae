/*
 * Manages the escalation rate tables of a Library through the library's escalationRateTables
 * field. The generic base manager reads and replaces that field. Each table's elements are handled
 * by EscalationRateTableElementManager, which the Element property returns by passing its backing
 * field to GetSubManager by reference.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class EscalationRateTableManager :
		BusinessEntity<Library, EscalationRateTableCollection, EscalationRateTable, EscalationRateTableData,
			EscalationRateTableDataBuffer, BOEditContext<EscalationRateTableDataBuffer>>.BMManager
	{
		private EscalationRateTableElementManager elementManager;

		private EscalationRateTableManager() { }

		protected override EscalationRateTableCollection GetCollectionValue(Library parent) => parent.escalationRateTables;

		protected override void SetCollectionValue(Library parent, EscalationRateTableCollection value) => parent.escalationRateTables = value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal EscalationRateTableElementManager Element => GetSubManager(ref elementManager);
	}
}
