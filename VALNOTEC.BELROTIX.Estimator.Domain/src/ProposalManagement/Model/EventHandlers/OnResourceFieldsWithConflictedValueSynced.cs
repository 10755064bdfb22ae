/*
 * Removes conflicted values from resource fields once nothing in the proposal refers to them. For
 * each field in the event, the conflicted value ids pass through four lookups in turn: direct rate
 * tables, travel rate tables, resource aliases and travels. Each lookup receives the ids left by
 * the one before, so a value survives only if every stage returns it. Surviving values are removed
 * from the field, and the field is written back into the event's library. The library goes to its
 * repository once, after the loop, and only if a field changed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnResourceFieldsWithConflictedValueSynced : IDomainEventHandler<ResourceFieldsWithConflictedValueSynced>
    {
        private readonly IServiceProvider provider;

        public OnResourceFieldsWithConflictedValueSynced(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ResourceFieldsWithConflictedValueSynced @event, IDomainContext context)
        {
            IDirectRateTableRepository drtRepository = this.provider.GetService<IDirectRateTableRepository>();
            ITravelRateTableRepository trtRepository = this.provider.GetService<ITravelRateTableRepository>();
            IResourceAliasRepository aliasRepository = this.provider.GetService<IResourceAliasRepository>();
            ITravelRepository travelRepository = this.provider.GetService<ITravelRepository>();
            bool dataUpdated = false;
            foreach (ResourceField resourceField in @event.ResourceFields)
            {
                // Example: with conflicted ids {a, b, c}, if direct rate tables return {a, b},
                // travel rate tables return {b}, and aliases and travels return {b}, only b is
                // removed.
                var conflictedValueIds = resourceField.GetConflictedValues().Select(cv => cv.Id);
                var unusedValueIds = await drtRepository.GetUnusedResourceFieldValueIdsAsync(@event.Library.Proposal, conflictedValueIds);
                // An empty result at any stage skips the remaining lookups and leaves this field
                // unchanged.
                if (unusedValueIds.Count() > 0)
                {
                    unusedValueIds = await trtRepository.GetUnusedResourceFieldValueIdsAsync(@event.Library.Proposal, unusedValueIds);
                    if (unusedValueIds.Count() > 0)
                    {
                        // The third argument is null here, where the alias handlers pass an alias
                        // id.
                        unusedValueIds = await aliasRepository.GetUnusedResourceFieldValueIdsAsync(@event.Library.Proposal, unusedValueIds, null);
                        if (unusedValueIds.Count() > 0)
                        {
                            unusedValueIds = await travelRepository.GetUnusedResourceFieldValueIdsAsync(@event.Library.Proposal, unusedValueIds, null);
                            if (unusedValueIds.Count() > 0)
                            {
                                resourceField.RemoveConflictedValues(unusedValueIds);
                                // The changed field is put back into the library held by the
                                // event, which is the object later sent to the repository.
                                @event.Library.Update(resourceField);
                                dataUpdated = true;
                            }
                        }
                    }
                }
            }

            // The flag gives one repository update for the whole library even when several fields
            // change, and none when no field changes.
            if (dataUpdated)
            {
                this.provider.GetService<IResourceFieldLibraryRepository>().Update(@event.Library);
            }

            // The response is empty whether or not the library was updated.
            return DomainEventResponse.Empty;
        }
    }
}
