/*
 * Declares one async call taking a TravelEstimate, a short people count and a proposal EntityId;
 * the alias keeps Task pointing at System.Threading.Tasks.Task.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimatePeopleService
    {
        Task UpdatePeopleAsync(TravelEstimate estimate, short people, EntityId proposalId);
    }
}
