/*
 * Declares the asynchronous update of a travel estimate's amount.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateAmountService
    {
        /// <summary>
        /// The proposal is passed by EntityId; unlike the resource variant, there is no
        /// equivalent-heads flag.
        /// </summary>
        Task UpdateAmountAsync(TravelEstimate estimate, double amount, EntityId proposal);
    }
}
