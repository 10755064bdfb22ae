/*
 * Runs when a travel identity's conflicted resource changes, and removes the resource it used
 * before from the proposal's resource library once the travel repository reports it unused. The
 * check passes the proposal, the previous resource id and the event's SourceId. If the id comes
 * back, it is removed, the library is updated, and the response carries it. Otherwise the response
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
    public sealed class OnTravelIdentityResourceConflictedChanged : IDomainEventHandler<TravelIdentityConflictedResourceChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelIdentityResourceConflictedChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelIdentityConflictedResourceChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // A non-empty result means the single previous resource id is reported unused for the
            // travel's proposal.
            if ((await repository.GetUnusedResourceIdsAsync(@event.Travel.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.SourceId)).Any())
            {
                var sourceRepository = provider.GetService<IResourceLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // Removes just the previous resource from the library.
                library.RemoveConflictedResources(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                // Returns the changed library, while the no-change path returns an empty response.
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
