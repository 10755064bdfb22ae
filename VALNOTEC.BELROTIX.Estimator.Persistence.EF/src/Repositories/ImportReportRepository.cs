/*
 * Stages a new import report in the Estimator database context by converting the report's snapshot
 * into its data form.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ImportReportRepository : BaseContextProvider, IImportReportRepository
    {
        public ImportReportRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public void Create(ImportReport report)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            // Add only marks the row as added, and the row reaches the database when the context
            // saves its changes.
            Context.ImportReportSet.Add(DataHelper.GetData(report.GetSnapshot()));
        }
    }
}
