/*
 * Declares one async check of a TravelEstimate returning a TravelEstimateVerification object
 * rather than a bool.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IVerifyTravelEstimateService
    {
        Task<TravelEstimateVerification> IsDuplicatedAsync(TravelEstimate estimate);
    }
}
