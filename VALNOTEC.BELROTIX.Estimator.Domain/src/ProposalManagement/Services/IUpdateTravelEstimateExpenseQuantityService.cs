/*
 * Declares the asynchronous update of the quantity of one expense on a travel estimate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateExpenseQuantityService
    {
        /// <summary>
        /// The expense is passed by EntityId, and ExpenseQuantityType qualifies what the quantity
        /// means.
        /// </summary>
        Task UpdateAsync(TravelEstimate estimate, EntityId expense, double quantity, EntityId proposalId, ExpenseQuantityType expenseQuantityType);
    }
}
