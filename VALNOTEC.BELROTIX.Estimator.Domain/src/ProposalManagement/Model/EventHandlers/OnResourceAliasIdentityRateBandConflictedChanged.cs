/*
 * Removes a stale conflicted rate band from a proposal's library after a resource alias moves to
 * another band. The alias repository is asked whether the previous band id is unused in the
 * proposal. If the result is non-empty, the proposal's rate band library is loaded, the previous
 * id is removed from its conflicted rate bands, and the library is queued for update and returned.
 * An empty result yields an empty response with no library loaded.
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
    public sealed class OnResourceAliasIdentityRateBandConflictedChanged : IDomainEventHandler<ResourceAliasIdentityConflictedRateBandChanged>
    {
        private readonly IServiceProvider provider;

        public OnResourceAliasIdentityRateBandConflictedChanged(IServiceProvider provider)
        {
            // A null provider fails here instead of at the first GetService call.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ResourceAliasIdentityConflictedRateBandChanged @event, IDomainContext context)
        {
            IResourceAliasRepository aliasRepository = this.provider.GetService<IResourceAliasRepository>();
            // Only the previous band id is queried, alongside the alias's own id.
            var unusedBandIds = await aliasRepository.GetUnusedRateBandIdsAsync(@event.Alias.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.Alias.Id);
            if (unusedBandIds.Any())
            {
                IRateBandLibraryRepository libraryRepository = this.provider.GetService<IRateBandLibraryRepository>();
                RateBandLibrary library = await libraryRepository.FindByProposalAsync(@event.Alias.Proposal);
                // The removal passes the previous id itself rather than the query result.
                library.RemoveConflictedRateBands(new EntityId[] { @event.Previous.Id.Value });
                libraryRepository.Update(library);
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
