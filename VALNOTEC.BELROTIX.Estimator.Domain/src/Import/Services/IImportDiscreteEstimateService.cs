/*
 * Async import of one DiscreteEstimateInfo into the proposal identified by EntityId, returning an
 * ImportEstimateResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportDiscreteEstimateService
    {
        Task<ImportEstimateResult> ImportAsync(DiscreteEstimateInfo estimate, EntityId proposal);
    }
}
