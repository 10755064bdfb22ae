/*
 * Recomputes a travel estimate's expense lines from the proposal's travel rate table, expense
 * library and travel info. It also loads the travel the estimate belongs to. Snapshots of the
 * first three go into TravelEstimateCalculationService, which is then asked for the costs of the
 * travel's destination for the estimate's people and days. Each returned expense's quantity is
 * copied onto the estimate. Rental car expenses also get their second and third quantities copied,
 * and their plain rate when the flag computed before the loop allows it.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateExpenses
    {
        private IServiceProvider provider;

        public UpdateTravelEstimateExpenses(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// updateRate defaults to false, so callers that pass nothing never overwrite rental car
        /// rates. It has no other effect.
        /// </summary>
        public async Task UpdateAsync(TravelEstimate estimate, EntityId proposalId, bool updateRate = false)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            var travelRateTable = await provider.GetService<ITravelRateTableRepository>().FindByProposalAsync(proposalId);

            var expenseLibrary = await provider.GetService<ITravelExpenseLibraryRepository>().FindByProposalAsync(proposalId);

            var travelInfo = await provider.GetService<IProposalTravelInfoRepository>().FindByAsync(proposalId);

            var travel = await provider.GetService<ITravelRepository>().FindByAsync(estimate.Travel);

            // Only a missing travel is rejected here. The other three lookups are used without a
            // null check.
            if (travel == null)
            {
                throw new TravelNotFoundException(estimate.Travel);
            }


            // True only when the table enables a weekly rental car rate but not a weekly rental
            // car quantity. A null table gives false.
            Boolean isWeeklyRC = (travelRateTable != null) && (travelRateTable.EnableWeeklyRentalCarRate && !travelRateTable.EnableWeeklyRentalCarQuantity);
            // Same test for the monthly rental car rate and quantity flags.
            Boolean isMonthlyRC = (travelRateTable != null) && (travelRateTable.EnableMonthlyRentalCarRate && !travelRateTable.EnableMonthlyRentalCarQuantity);
            // The daily rental car rate is refreshed only when a day count changes, a weekly or
            // monthly rental car rate applies, and the rate table has no timescale.
            var hardLClosedOrDaily = updateRate && (isWeeklyRC || isMonthlyRC) && (travelRateTable.Timescale == TimeUnit.None);

            var service = provider.GetService<TravelEstimateCalculationService>();

            // Load must come before GetCostInfoByDestination, because the calculation works from
            // these snapshots.
            service.Load(proposalId, travelRateTable.GetSnapshot(), expenseLibrary.GetSnapshot(), travelInfo.GetSnapshot());

            // People is narrowed to short and Days to double, matching the calculation method's
            // parameters.
            var expenses = service.GetCostInfoByDestination(
                travel.Destination.Id.Value,
                (short)estimate.People,
                (double)estimate.Days,
                0).GetExpenses();

            foreach (var expense in expenses)
            {
                // Every returned expense overwrites the estimate's plain quantity, whether or not
                // it is a rental car.
                estimate.UpdateExpenseQuantity(expense.ExpenseDefinitionId, expense.Quantity);

                if (expense.Type.IsRentalCar())
                {
                    estimate.UpdateExpenseQuantity2(expense.ExpenseDefinitionId, expense.Quantity2);
                    estimate.UpdateExpenseQuantity3(expense.ExpenseDefinitionId, expense.Quantity3);
                    // With updateRate false, rental car quantities still change while their rates
                    // stay as they were.
                    if (hardLClosedOrDaily)
                    {
                        estimate.UpdateExpenseRate(expense.ExpenseDefinitionId, expense.Rate);
                    }
                }
            }
        }
    }

}
