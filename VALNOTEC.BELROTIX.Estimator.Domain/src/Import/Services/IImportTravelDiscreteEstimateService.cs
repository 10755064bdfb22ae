/*
 * Declares an asynchronous import of one discrete travel estimate into the target that
 * ImportTargetInfo describes. The caller passes days per week and days per month as doubles, and
 * the call returns an ImportTravelEstimateResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTravelDiscreteEstimateService
    {
        Task<ImportTravelEstimateResult> ImportAsync(TravelDiscreteEstimateInfo estimate, ImportTargetInfo targetInfo, double daysPerWeek, double daysPerMonth);
    }
}
