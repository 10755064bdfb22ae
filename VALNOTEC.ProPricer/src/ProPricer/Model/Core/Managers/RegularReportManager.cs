/*
 * Supplies the regular-report branch of the generic report manager by returning the
 * ReportCollection's regularReports field by reference, and owns the ad hoc layout manager as a
 * sub-manager. ReportManager sends it each non-batch record it accepts on load, and tries it first
 * when finding or resolving reports.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = RegularReport;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class RegularReportManager: EntityModels.Report<RegularReportCollection, RegularReport>.BMManager
	{
		#region Sub-Managers
		AdhocReportLayoutManager adhocLayoutManager;
		#endregion

		#region Constructor(s)
		RegularReportManager() {}
		#endregion


		#region Abstraction Implementation
		protected override ref RegularReportCollection GetCollectionRef(ReportCollection container)
		{
			return ref container.regularReports;
		}
		#endregion

		#region Sub-Managers
		/// <summary>
		/// Obtained through this manager's own GetSubManager, whereas ReportManager goes through
		/// its parent manager.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal AdhocReportLayoutManager AdhocLayout { [System.Diagnostics.DebuggerStepThrough] get { return this.GetSubManager<AdhocReportLayoutManager>(ref adhocLayoutManager); } }
		#endregion
	}
}
