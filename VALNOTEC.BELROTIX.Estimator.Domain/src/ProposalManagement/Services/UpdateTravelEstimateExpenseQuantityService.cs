/*
 * Writes one expense quantity on a travel estimate, choosing the target by the quantity type.
 * Monthly and weekly types are first checked for the proposal and expense by the matching
 * validator from the service provider. They are then written to the third or the second quantity
 * respectively. Any other type writes the plain quantity with no validation. The quantity is
 * stored as given, without rounding.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateExpenseQuantityService : IUpdateTravelEstimateExpenseQuantityService
    {

        private IServiceProvider provider;

        public UpdateTravelEstimateExpenseQuantityService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(TravelEstimate estimate, EntityId expense, double quantity, EntityId proposalId, ExpenseQuantityType expenseQuantityType)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (expenseQuantityType == ExpenseQuantityType.Monthly)
            {
                // Validation is awaited first, so if Validate throws, the estimate keeps its old
                // quantity.
                await this.provider.GetService<TravelExpenseMonthlyValuesValidator>().Validate(proposalId, expense);

                estimate.UpdateExpenseQuantity3(expense, quantity);
            }
            else if (expenseQuantityType == ExpenseQuantityType.Weekly)
            {
                await this.provider.GetService<TravelExpenseWeeklyValuesValidator>().Validate(proposalId, expense);

                estimate.UpdateExpenseQuantity2(expense, quantity);
            }
            else
            {
                estimate.UpdateExpenseQuantity(expense, quantity);
            }

        }
    }
}
