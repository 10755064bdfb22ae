/*
 * Declares the asynchronous update of one discrete value of a travel estimate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateDiscreteValueService
    {
        /// <summary>
        /// position picks the slot; value is nullable, so null is a legal argument.
        /// </summary>
        Task UpdateAsync(TravelEstimate estimate, int position, double? value, EntityId proposalId);
    }
}
