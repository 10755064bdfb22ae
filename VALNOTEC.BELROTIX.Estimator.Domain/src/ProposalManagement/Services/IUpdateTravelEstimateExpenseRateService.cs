/*
 * Declares the asynchronous update of the rate of one expense on a travel estimate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateExpenseRateService
    {
        /// <summary>
        /// The parameter named expenseTimescale is typed ExpenseRateType; the expense itself is
        /// passed by EntityId.
        /// </summary>
        Task UpdateAsync(TravelEstimate estimate, EntityId expense, double Rate, EntityId proposalId, ExpenseRateType expenseTimescale);
    }
}
