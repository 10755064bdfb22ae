/*
 * Manages the burden rate tables held in the library's burdenRateTables field, giving the rate
 * table base manager read and write access to that collection, and exposes a sub-manager for table
 * elements, which live on each table's elements collection and are disposed when that table's
 * content is unloaded.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = BurdenRateTable;  // Ease sub-managers generic type referral without hurting usage elegancy.

	/// <summary>
	/// Keeps the burden rate tables stored on the library and owns their element sub-manager.
	/// </summary>
	internal sealed class BurdenRateTableManager: VALNOTEC.ProPricer.Model.Core.EntityModels.RateTable<Library, BurdenRateTableCollection, BurdenRateTable, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer>>.BMManager
	{
		#region Sub-Managers
		/// <summary>
		/// Filled through the reference that Element passes to GetSubManager, so the same element
		/// sub-manager can be kept for later calls.
		/// </summary>
		BurdenRateTableElementManager elementManager;
		#endregion

		#region Constructor(s)
		BurdenRateTableManager() {}
		#endregion


		#region Abstraction Implementation
		protected override BurdenRateTableCollection GetCollectionValue(Library parent) { return parent.burdenRateTables; }
		protected override void SetCollectionValue(Library parent, BurdenRateTableCollection value) { parent.burdenRateTables = value; }
		#endregion

		#region Sub-Managers
		/// <summary>
		/// The debugger never shows this property, so viewing the manager cannot trigger
		/// GetSubManager as a side effect.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal BurdenRateTableElementManager Element { get { return this.GetSubManager<BurdenRateTableElementManager>(ref this.elementManager); } }
		#endregion
	}
}
