/*
 * Like the company defaults repository, reads ReportDefaults with a keyless GetAsync and writes
 * through UpdateAsync.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public interface IReportDefaultsRepository : IRepository
    {
        Task UpdateAsync(ReportDefaults reportDefaults);
        Task<ReportDefaults> GetAsync();
    }
}
