/*
 * Runs when a travel identity's conflicted rate band changes, and removes the band it used before
 * from the proposal's rate band library once the travel repository reports it unused. The
 * proposal, the previous band id and the event's SourceId go to that check. On a hit, the band is
 * removed and the library is updated, and the response carries the library. Otherwise the response
 * is empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers 
{
    public sealed class OnTravelIdentityRateBandConflictedChanged : IDomainEventHandler<TravelIdentityConflictedRateBandChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelIdentityRateBandConflictedChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelIdentityConflictedRateBandChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // Only the one previous rate band id is checked; any returned id counts as unused.
            if((await repository.GetUnusedRateBandIdsAsync(@event.Travel.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.SourceId)).Any())
            {
                var sourceRepository = provider.GetService<IRateBandLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // Other conflicted rate bands in the library are left as they are.
                library.RemoveConflictedRateBands(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                // Carries the updated library back in the response, unlike the empty path below.
                return new DomainEventResponse(library);
            }
            
            return DomainEventResponse.Empty;
        }
    }
}
