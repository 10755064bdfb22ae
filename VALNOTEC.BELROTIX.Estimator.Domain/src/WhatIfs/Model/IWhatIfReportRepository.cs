/*
 * Repository exposing only a synchronous Create for WhatIfReport.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
    public interface IWhatIfReportRepository : IRepository
    {
        void Create(WhatIfReport report);
    }
}
