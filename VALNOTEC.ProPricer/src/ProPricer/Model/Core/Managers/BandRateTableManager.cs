/*
 * Manages the band rate tables kept in the library's bandRateTables field, letting the shared rate
 * table base manager read and replace that collection, and hands out one sub-manager for the
 * elements, which sit on each table's own elements collection.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = BandRateTable;  // Ease sub-managers generic type referral without hurting usage elegancy.

	/// <summary>
	/// Keeps the band rate tables stored on the library and owns their element sub-manager.
	/// </summary>
	internal sealed class BandRateTableManager: RateTable<Library, BandRateTableCollection, BandRateTable, BandRateTableData, BandRateTableDataBuffer, BOEditContext<BandRateTableDataBuffer>>.BMManager
	{
		#region Sub-Managers
		/// <summary>
		/// Passed by reference to GetSubManager in Element, so the element sub-manager can be
		/// stored here and reused.
		/// </summary>
		BandRateTableElementManager elementManager;
		#endregion

		#region Constructor(s)
		BandRateTableManager() {}
		#endregion


		#region Abstraction Implementation
		protected override BandRateTableCollection GetCollectionValue(Library parent) { return parent.bandRateTables; }
		protected override void SetCollectionValue(Library parent, BandRateTableCollection value) { parent.bandRateTables = value; }
		#endregion

		#region Sub-Managers
		/// <summary>
		/// Hidden from the debugger, so inspecting this manager does not run the getter and call
		/// GetSubManager.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal BandRateTableElementManager Element { get { return this.GetSubManager<BandRateTableElementManager>(ref this.elementManager); } }
		#endregion
	}
}
