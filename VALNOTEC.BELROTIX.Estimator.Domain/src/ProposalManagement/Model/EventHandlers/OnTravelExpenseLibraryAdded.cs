/*
 * Seeds default data for newly added travel expense library entries into a proposal's existing
 * travel records and travel estimates. Each travel gets AddDefaultExpenseData with the added
 * expenses and is saved. Then the proposal's travel info is loaded, and each estimate receives the
 * same expenses together with that info's misc quantity formula.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTravelExpenseLibraryAdded : IDomainEventHandler<TravelExpenseLibraryAdded>
    {
        private readonly IServiceProvider provider;

        public OnTravelExpenseLibraryAdded(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TravelExpenseLibraryAdded @event, IDomainContext context)
        {
            var travelRepository = provider.GetService<ITravelRepository>();

            var travels = await travelRepository.FindAllAsync(@event.Proposal);

            // Updates are awaited one at a time, in the order the repository returned the travels.
            foreach (var travel in travels)
            {
                travel.AddDefaultExpenseData(@event.AddedExpenses);
                await travelRepository.UpdateAsync(travel);
            }

            // Travel info is fetched once and shared by every estimate, so all estimates use the
            // same MiscQtyFormula.
            var travelInfo = await provider.GetService<IProposalTravelInfoRepository>()
                                           .FindByAsync(@event.Proposal);

            var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();
            var travelEstimates = await travelEstimateRepository.FindAllAsync(@event.Proposal);

            foreach (var travelEstimate in travelEstimates)
            {
                travelEstimate.AddDefaultExpenseData(@event.AddedExpenses, travelInfo.MiscQtyFormula);
                await travelEstimateRepository.UpdateAsync(travelEstimate);
            }

            return DomainEventResponse.Empty;
        }
    }
}
