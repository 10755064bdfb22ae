/*
 * Changes a travel estimate's day count, rounded to two decimals, and then recomputes its expenses
 * through UpdateTravelEstimateExpenses with updateRate set to true. Rental car daily rates can
 * therefore be refreshed along with the quantities.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateDaysService : IUpdateTravelEstimateDaysService
    {
        private IServiceProvider provider;
        public UpdateTravelEstimateDaysService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateDaysAsync(TravelEstimate estimate, double days, EntityId proposalId)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // Two-decimal rounding keeps fractional days, so 3.456 days is stored as 3.46.
            estimate.UpdateDays((Days)PPMath.Round(days, 2));

            // This runs after UpdateDays because the recalculation reads estimate.Days to derive
            // expense quantities.
            await this.provider.GetService<UpdateTravelEstimateExpenses>()
                .UpdateAsync(estimate, proposalId, true);
        }
    }
}
