/*
 * Changes the people count on a travel estimate, then recalculates the estimate's expenses. The
 * expense service is resolved from the service provider on each call and invoked with the proposal
 * id and false.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimatePeopleService : IUpdateTravelEstimatePeopleService
    {
        private IServiceProvider provider;

        public UpdateTravelEstimatePeopleService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async System.Threading.Tasks.Task UpdatePeopleAsync(TravelEstimate estimate, short people, EntityId proposalId)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // The people count is set before the expense update, so that update receives the
            // estimate with the new count.
            estimate.UpdatePeople((People)people);

            var updateTravelEstimateExpenses = this.provider.GetService<UpdateTravelEstimateExpenses>();
            await updateTravelEstimateExpenses.UpdateAsync(estimate, proposalId, false);
        }
    }
}
