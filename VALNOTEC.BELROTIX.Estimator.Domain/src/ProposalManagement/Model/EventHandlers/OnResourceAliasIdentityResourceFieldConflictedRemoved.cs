/*
 * Removes a stale conflicted resource field value when a resource alias drops that field. The
 * steps match the change handler: check that the previous value is unused in the proposal, load
 * the proposal's resource field library, and remove the value from the conflicted values of the
 * field with the same definition. The library is then queued for update and returned. When the
 * check returns nothing, the response is empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnResourceAliasIdentityResourceFieldConflictedRemoved : IDomainEventHandler<ResourceAliasIdentityConflictedResourceFieldRemoved>
    {
        private readonly IServiceProvider provider;

        public OnResourceAliasIdentityResourceFieldConflictedRemoved(IServiceProvider provider)
        {
            // Null is rejected so the handler always has a provider for its lookups.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ResourceAliasIdentityConflictedResourceFieldRemoved @event, IDomainContext context)
        {
            IResourceAliasRepository aliasRepository = this.provider.GetService<IResourceAliasRepository>();
            // Only the removed value is checked, along with the alias's own id.
            var unusedValueIds = await aliasRepository.GetUnusedResourceFieldValueIdsAsync(@event.Alias.Proposal, new[] { @event.Previous.Value }, @event.Alias.Id);
            if (unusedValueIds.Any())
            {
                IResourceFieldLibraryRepository libraryRepository = this.provider.GetService<IResourceFieldLibraryRepository>();
                ResourceFieldLibrary library = await libraryRepository.FindByProposalAsync(@event.Alias.Proposal);
                // The definition on the previous value selects which field in the library is
                // changed.
                library.GetResourceFieldBy(@event.Previous.Definition)
                    .RemoveConflictedValues(new[] { @event.Previous.Value });
                libraryRepository.Update(library);
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
