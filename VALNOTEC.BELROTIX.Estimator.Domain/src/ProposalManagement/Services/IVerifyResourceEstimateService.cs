/*
 * Declares one async check of a ResourceEstimate returning a ResourceEstimateVerification object
 * rather than a bool.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IVerifyResourceEstimateService
    {
        Task<ResourceEstimateVerification> IsDuplicatedAsync(ResourceEstimate estimate);
    }
}
