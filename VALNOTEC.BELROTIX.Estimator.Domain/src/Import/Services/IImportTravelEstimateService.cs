/*
 * Declares an asynchronous import of one TravelEstimateInfo into an ImportTargetInfo target, using
 * days-per-week and days-per-month factors. It returns the same result type as the discrete travel
 * estimate import.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTravelEstimateService
    {
        Task<ImportTravelEstimateResult> ImportAsync(TravelEstimateInfo estimate, ImportTargetInfo targetInfo, double daysPerWeek, double daysPerMonth);
    }
}
