/*
 * Removes conflicted destinations from a synced destination library when the proposal's travel no
 * longer uses them. The conflicted destination ids are filtered through the travel repository.
 * Whatever remains is removed from the library, which is then passed to its repository's Update.
 * Every path returns an empty response.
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
    public sealed class OnDestinationLibraryWithConflictedSynced : IDomainEventHandler<DestinationLibraryWithConflictedSynced>
    {
        private readonly IServiceProvider provider;

        public OnDestinationLibraryWithConflictedSynced(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(DestinationLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();
            var conflictedIds = @event.Library.GetConflictedDestinations().Select(cd => cd.Id);

            // The travel repository's result replaces the set, keeping only the destinations it
            // reports unused for the library's proposal.
            conflictedIds = await repository.GetUnusedDestinationIdsAsync(@event.Library.Proposal, conflictedIds);
            // An empty result ends the handler without touching the library or calling Update.
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            @event.Library.RemoveConflictedDestinations(conflictedIds);

            var target = provider.GetService<IDestinationLibraryRepository>();
            target.Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
