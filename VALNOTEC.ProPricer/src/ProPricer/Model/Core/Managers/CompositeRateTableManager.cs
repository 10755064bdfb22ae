/*
 * Manages composite rate tables as one branch of a ResourceRateTableCollection, on top of the
 * derived-resource-rate-table BMManager. It also owns the manager for their elements as a
 * sub-manager. ResourceRateTableManager reaches this class through its CompositeRateTable property
 * and calls it for finds and resolves.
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
	using Element = CompositeRateTable;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class CompositeRateTableManager: DerivedResourceRateTable<CompositeRateTableCollection, CompositeRateTable, CompositeRateTableData, CompositeRateTableDataBuffer, BOEditContext<CompositeRateTableDataBuffer>, CompositeRateTableElementCollection>.BMManager
	{
		#region Sub-Managers
		/// <summary>
		/// Backing field for the Element property; the getter hands it by ref to GetSubManager,
		/// which can assign it there.
		/// </summary>
		CompositeRateTableElementManager elementManager;
		#endregion

		#region Constructor(s)
		CompositeRateTableManager() {}
		#endregion


		#region Abstraction Implementation
		protected override CompositeRateTableCollection GetCollectionValue(ResourceRateTableCollection container) { return container.compositeRateTables; }
		protected override void SetCollectionValue(ResourceRateTableCollection container, CompositeRateTableCollection value) { container.compositeRateTables = value; }
		#endregion

		#region Sub-Managers
		/// <summary>
		/// Hidden from the debugger view, so inspecting this manager does not run the getter and
		/// its sub-manager lookup.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal CompositeRateTableElementManager Element { [System.Diagnostics.DebuggerStepThrough] get { return this.GetSubManager<CompositeRateTableElementManager>(ref elementManager); } }
		#endregion
	}
}
