/*
 * Narrows the conflicted resources of a resource library after a sync. Their ids go through three
 * repository queries for the library's proposal: travel rate table, resource alias mapping, then
 * travel. Each query receives only the ids the previous query returned. Any empty result ends the
 * handler without changing the library. Ids left after the travel query are removed from the
 * library's conflicted resources, and the library is passed to its repository's Update. The
 * response is always empty.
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
    public sealed class OnResourceLibraryWithConflictedSynced : IDomainEventHandler<ResourceLibraryWithConflictedSynced>
    {
        private readonly IServiceProvider provider;

        public OnResourceLibraryWithConflictedSynced(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(ResourceLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var conflictedIds = @event.Library.GetConflictedResources()
                                 .Select(cd => cd.Id);

            // Check Travel Rate Table
            var usedIds = await provider.GetService<ITravelRateTableRepository>()
                                      .GetUnusedResourceIdsAsync(@event.Library.Proposal, conflictedIds);

            // Each query sees only the previous stage's output, so an id dropped here is never
            // checked by alias mapping or travel and is not removed from the conflicts.
            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Check Alias Mapping
            usedIds = await provider.GetService<IResourceAliasRepository>()
                                    .GetUnusedResourceIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Check Travel
            usedIds = await provider.GetService<ITravelRepository>()
                                    .GetUnusedResourceIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Remove Ignored
            @event.Library.RemoveConflictedResources(usedIds);

            // Save Changes
            provider.GetService<IResourceLibraryRepository>()
                    .Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
