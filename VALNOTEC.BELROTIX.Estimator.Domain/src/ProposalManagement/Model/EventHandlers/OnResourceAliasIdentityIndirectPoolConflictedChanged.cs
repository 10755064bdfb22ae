/*
 * Removes a stale conflicted indirect pool from a proposal's library after a resource alias
 * changes away from it. The handler first asks the alias repository whether the previous pool id
 * is unused in the proposal. Only when an id comes back does it load the proposal's indirect pool
 * library, remove that id from its conflicted elements, queue the library for update and return
 * it. An empty response means nothing was changed.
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
    public sealed class OnResourceAliasIdentityIndirectPoolConflictedChanged : IDomainEventHandler<ResourceAliasIdentityConflictedIndirectPoolChanged>
    {
        private readonly IServiceProvider provider;

        public OnResourceAliasIdentityIndirectPoolConflictedChanged(IServiceProvider provider)
        {
            // The handler cannot be built without a provider, so the GetService calls below always
            // have one to use.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ResourceAliasIdentityConflictedIndirectPoolChanged @event, IDomainContext context)
        {
            IResourceAliasRepository aliasRepository = this.provider.GetService<IResourceAliasRepository>();
            // The query covers the single previous pool id, passed together with the alias's own
            // id.
            var unusedPoolIds = await aliasRepository.GetUnusedIndirectPoolIdsAsync(@event.Alias.Proposal, new EntityId[] { @event.Previous.Id.Value }, @event.Alias.Id);
            if (unusedPoolIds.Any())
            {
                IIndirectPoolLibraryRepository libraryRepository = this.provider.GetService<IIndirectPoolLibraryRepository>();
                IndirectPoolLibrary library = await libraryRepository.FindByProposalAsync(@event.Alias.Proposal);
                // The previous id is removed, not the ids returned by the query.
                library.RemoveConflictedElements(new EntityId[] { @event.Previous.Id.Value });
                libraryRepository.Update(library);
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
