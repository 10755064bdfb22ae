/*
 * Adds new what-if reports to the database context from their snapshots. Each row is only staged
 * and is written when the context is saved.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class WhatIfReportRepository: BaseContextProvider,
        IWhatIfReportRepository
    {
        public WhatIfReportRepository(EstimatorDatabaseContext context) : base(context)
        {
        }       

        public void Create(WhatIfReport report)
        {
            if (report == null)
                throw new System.ArgumentNullException("report");

            var dataModel = DataHelper.GetData(report.GetSnapshot());

            Context.WhatIfReportSet.Add(dataModel);
        }
    }
}
