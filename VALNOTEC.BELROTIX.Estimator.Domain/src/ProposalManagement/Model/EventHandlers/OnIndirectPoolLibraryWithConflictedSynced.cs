/*
 * Trims the conflict list of an indirect pool library after a sync. The ids of its conflicted
 * elements pass through three repository queries in turn: direct rate table, resource alias
 * mapping, then travel. Each query is scoped to the library's proposal and gets only the ids the
 * previous one returned. If any stage returns nothing, the handler stops without touching the
 * library. Otherwise the ids left after the travel query are removed from the library's conflicted
 * elements and the library is handed to its repository. The response is always empty.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnIndirectPoolLibraryWithConflictedSynced : IDomainEventHandler<IndirectPoolLibraryWithConflictedSynced>
    {
        private readonly IServiceProvider provider;

        public OnIndirectPoolLibraryWithConflictedSynced(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(IndirectPoolLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var conflictedIds = @event.Library.GetConflictedElements()
                                 .Select(cd => cd.Id);

            // Check Direct Rate Table
            var usedIds = await provider.GetService<IDirectRateTableRepository>()
                                      .GetUnusedIndirectPoolIdsAsync(@event.Library.Proposal, conflictedIds);

            // Returning here skips both the later queries and the library update, so conflicts {A,
            // B} with an empty result leave A and B in the library.
            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Check Alias Mapping
            usedIds = await provider.GetService<IResourceAliasRepository>()
                                    .GetUnusedIndirectPoolIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Check Travel
            usedIds = await provider.GetService<ITravelRepository>()
                                    .GetUnusedIndirectPoolIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Remove Ignored
            @event.Library.RemoveConflictedElements(usedIds);

            // Save Changes
            provider.GetService<IIndirectPoolLibraryRepository>()
                    .Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
