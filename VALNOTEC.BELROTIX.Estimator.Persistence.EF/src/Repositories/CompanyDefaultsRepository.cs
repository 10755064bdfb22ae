using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class CompanyDefaultsRepository : BaseContextProvider,
        ICompanyDefaultsRepository
    {
        public CompanyDefaultsRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Get the Company Defaults Aggregate Root object
        /// </summary>
        /// <returns>A task that contains the company defaults.</returns>
        public virtual async Task<CompanyDefaults> GetAsync()
        {
            // Assumes at most one company row; throws if there is more than one, and returns null
            // when there is none.
            var companyDataModel = await Context.CompanyDataSet.SingleOrDefaultAsync();

            return companyDataModel == null ? null : CompanyDefaults.Factory.CreateFrom(DataHelper.GetSnapshot(companyDataModel));
        }

        /// <summary>
        /// Update the company defaults Aggregate Root 
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task UpdateAsync(CompanyDefaults companyDefaults)
        {
            if (companyDefaults == null)
                throw new System.ArgumentNullException("companyDefaults");

            // Maps onto the single stored row, which is then saved with the context; if no row
            // exists, one is added.
            var companyDataModel = await Context.CompanyDataSet.SingleOrDefaultAsync();

            if (companyDataModel == null)
                Context.CompanyDataSet.Add(DataHelper.GetData(companyDefaults.GetSnapshot()));
            else
                DataHelper.Map(companyDataModel, companyDefaults.GetSnapshot());
        }
    }
}
