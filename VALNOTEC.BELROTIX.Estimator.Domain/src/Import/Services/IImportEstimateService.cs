/*
 * Async import of one EstimateInfo into the place described by ImportTargetInfo.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportEstimateService
    {
        Task<ImportEstimateResult> ImportAsync(EstimateInfo estimate, ImportTargetInfo targetInfo);
    }
}
