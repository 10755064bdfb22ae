/*
 * Declares one async call taking a TravelEstimate and a proposal EntityId, whose Task result
 * carries no value.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateToSpreadNoneService
    {
        Task Update(TravelEstimate estimate, EntityId proposalId);
    }
}
