/*
 * Removes deleted travel expense library entries from a proposal's travel records and travel
 * estimates. Every travel of the proposal is loaded, then every estimate. Each is given the ids of
 * the deleted expenses through RemoveExpenseData and saved with an awaited UpdateAsync before the
 * next one. The response is always empty.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTravelExpenseLibraryDeleted : IDomainEventHandler<TravelExpenseLibraryDeleted>
    {
        private readonly IServiceProvider provider;

        public OnTravelExpenseLibraryDeleted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TravelExpenseLibraryDeleted @event, IDomainContext context)
        {
            var travelRepository = provider.GetService<ITravelRepository>();

            var travels = await travelRepository.FindAllAsync(@event.Proposal);

            foreach (var travel in travels)
            {
                // Only ids are passed, so removal works from ids alone; the id sequence is rebuilt
                // from the event's DeletedExpenses for each travel and each estimate.
                travel.RemoveExpenseData(@event.DeletedExpenses.Select(d => d.Id));
                await travelRepository.UpdateAsync(travel);
            }

            var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();
            var travelEstimates = await travelEstimateRepository.FindAllAsync(@event.Proposal);

            foreach (var travelEstimate in travelEstimates)
            {
                travelEstimate.RemoveExpenseData(@event.DeletedExpenses.Select(d => d.Id));
                await travelEstimateRepository.UpdateAsync(travelEstimate);
            }

            return DomainEventResponse.Empty;
        }
    }
}
