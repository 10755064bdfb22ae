/*
 * Runs when a travel identity's conflicted indirect pool changes, and removes the pool it used
 * before from the proposal's indirect pool library once the travel repository reports it unused.
 * The event's SourceId is passed with the proposal and the previous pool id. When that id comes
 * back, it is removed from the library, the library is updated, and the response carries it.
 * Otherwise the response is empty.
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
    public sealed class OnTravelIdentityIndirectPoolConflictedChanged : IDomainEventHandler<TravelIdentityConflictedIndirectPoolChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelIdentityIndirectPoolConflictedChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelIdentityConflictedIndirectPoolChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // A non-empty result means the single previous pool id is reported unused for the
            // travel's proposal.
            if((await repository.GetUnusedIndirectPoolIdsAsync(@event.Travel.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.SourceId)).Any())
            {
                var sourceRepository = provider.GetService<IIndirectPoolLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // Removes only the previous pool id, using the library's RemoveConflictedElements.
                library.RemoveConflictedElements(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                // Returns the modified library; the path below reports no change with an empty
                // response.
                return new DomainEventResponse(library);
            }
            
            return DomainEventResponse.Empty;
        }
    }
}
