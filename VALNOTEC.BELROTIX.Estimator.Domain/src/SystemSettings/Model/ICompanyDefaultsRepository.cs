/*
 * Repository for CompanyDefaults whose GetAsync takes no key, and whose UpdateAsync writes the
 * object back.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public interface ICompanyDefaultsRepository : IRepository
    {
        Task UpdateAsync(CompanyDefaults companyDefaults);
        Task<CompanyDefaults> GetAsync();
    }
}
