/*
 * Supplies the batch-report branch of the generic report manager by returning the
 * ReportCollection's batchReports field by reference, so the base can both read and assign it
 * through one accessor. ReportManager routes batch-type report records here when loading.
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
	using Element = BatchReport;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class BatchReportManager: EntityModels.Report<BatchReportCollection, BatchReport>.BMManager
	{
		#region Constructor(s)
		BatchReportManager() {}
		#endregion


		#region Abstraction Implementation
		protected override ref BatchReportCollection GetCollectionRef(ReportCollection container)
		{
			return ref container.batchReports;
		}
		#endregion
	}
}
