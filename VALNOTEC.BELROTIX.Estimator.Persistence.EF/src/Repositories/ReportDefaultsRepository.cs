using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ReportDefaultsRepository : BaseContextProvider,
        IReportDefaultsRepository
    {
        public ReportDefaultsRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Get the Report Defaults Aggregate Root object
        /// </summary>
        /// <returns>A task that contains the Report defaults.</returns>
        public virtual async Task<ReportDefaults> GetAsync()
        {
            // Assumes at most one report defaults row; throws if there is more than one, and
            // returns null when there is none.
            var reportDataModel = await Context.ReportDefaultsSet.SingleOrDefaultAsync();

            return reportDataModel == null ? null : ReportDefaults.Factory.CreateFrom(DataHelper.GetSnapshot(reportDataModel));
        }

        /// <summary>
        /// Update the Report defaults Aggregate Root 
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task UpdateAsync(ReportDefaults reportDefaults)
        {
            if (reportDefaults == null)
                throw new System.ArgumentNullException("reportDefaults");

            // Maps onto the single stored row, which is then saved with the context; if no row
            // exists, one is added.
            var reportDataModel = await Context.ReportDefaultsSet.SingleOrDefaultAsync();

            if (reportDataModel == null)
                Context.ReportDefaultsSet.Add(DataHelper.GetData(reportDefaults.GetSnapshot()));
            else
                DataHelper.Map(reportDataModel, reportDefaults.GetSnapshot());
        }
    }
}
