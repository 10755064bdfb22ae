/*
 * Writes one expense rate on a travel estimate, choosing the target by the rate type. Monthly and
 * weekly rates are first checked for the proposal and expense by the matching validator from the
 * service provider. They are then stored through UpdateExpenseRate3 or UpdateExpenseRate2. Any
 * other type goes to UpdateExpenseRate unchecked, and the rate is not rounded.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateExpenseRateService : IUpdateTravelEstimateExpenseRateService
    {
        private IServiceProvider provider;

        public UpdateTravelEstimateExpenseRateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(
            TravelEstimate estimate, EntityId expense, double rate, EntityId proposalId, ExpenseRateType expenseTimescale)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (expenseTimescale == ExpenseRateType.Monthly)
            {
                // The validator runs before the write, so a validator that throws leaves the
                // stored rate unchanged.
                await this.provider.GetService<TravelExpenseMonthlyValuesValidator>().Validate(proposalId, expense);

                estimate.UpdateExpenseRate3(expense, rate);
            }
            else if (expenseTimescale == ExpenseRateType.Weekly)
            {
                await this.provider.GetService<TravelExpenseWeeklyValuesValidator>().Validate(proposalId, expense);

                estimate.UpdateExpenseRate2(expense, rate);
            }
            else
            {
                estimate.UpdateExpenseRate(expense, rate);
            }
        }
    }
}
