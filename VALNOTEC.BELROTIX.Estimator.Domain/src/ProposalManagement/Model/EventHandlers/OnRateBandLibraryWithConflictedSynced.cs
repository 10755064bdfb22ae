/*
 * After a rate band library sync leaves conflicts, narrows the conflicted rate band ids through
 * three repository queries for the library's proposal: direct rate table, resource alias mapping,
 * then travel. Each query is fed the ids the previous one returned. An empty result at any stage
 * ends the handler with no change to the library. Ids that survive all three are removed from the
 * library's conflicted rate bands, and the library is updated through its repository. The response
 * is always empty.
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
    public sealed class OnRateBandLibraryWithConflictedSynced : IDomainEventHandler<RateBandLibraryWithConflictedSynced>
    {
        private readonly IServiceProvider provider;

        public OnRateBandLibraryWithConflictedSynced(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(RateBandLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var conflictedIds = @event.Library.GetConflictedRateBands()
                                .Select(cd => cd.Id);

            // Check Direct Rate Table
            var usedIds = await provider.GetService<IDirectRateTableRepository>()
                                        .GetUnusedRateBandIdsAsync(@event.Library.Proposal, conflictedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            conflictedIds = usedIds.Except(conflictedIds);

            // Check Alias Mapping
            usedIds = await provider.GetService<IResourceAliasRepository>()
                                    .GetUnusedRateBandIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            conflictedIds = usedIds.Except(conflictedIds);

            // Check Travel
            usedIds = await provider.GetService<ITravelRepository>()
                                    .GetUnusedRateBandIdsAsync(@event.Library.Proposal, usedIds);

            if (usedIds.Count() == 0)
                return DomainEventResponse.Empty;

            // Remove Ignored
            @event.Library.RemoveConflictedRateBands(usedIds);

            // Save Changes
            provider.GetService<IRateBandLibraryRepository>()
                    .Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
