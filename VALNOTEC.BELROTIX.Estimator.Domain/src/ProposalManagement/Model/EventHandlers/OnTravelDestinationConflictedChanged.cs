/*
 * Runs when a travel's conflicted destination changes, and drops the destination it used before
 * from the proposal's destination library once it is reported unused. The check passes the
 * travel's proposal, the previous destination id and the travel's id to the travel repository. If
 * the id comes back, it is removed from the library, the library is updated, and the response
 * carries it. Otherwise the response is empty.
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
    public sealed class OnTravelDestinationConflictedChanged : IDomainEventHandler<TravelDestinationConflictedChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelDestinationConflictedChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelDestinationConflictedChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // Any result means the single previous destination id was reported unused; the
            // travel's own id is passed along with the proposal.
            if((await repository.GetUnusedDestinationIdsAsync(@event.Travel.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.Travel.Id)).Any())
            {
                var sourceRepository = provider.GetService<IDestinationLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // Only the previous destination is removed; other conflicted destinations stay in
                // the library.
                library.RemoveConflictedDestinations(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                // Returns the updated library in the response, unlike the empty no-change path
                // below.
                return new DomainEventResponse(library);
            }
            
            return DomainEventResponse.Empty;
        }
    }
}
