/*
 * Runs when a resource estimate's conflicted curve changes, and drops the curve it used before
 * from the proposal's curve library once nothing else needs it. The proposal is not on the
 * estimate itself, so it is found through the estimate's resource alias. The resource estimate
 * repository is asked whether the previous curve id is unused. If so, that one curve is removed
 * from the library and the library is updated. The response then carries that library; otherwise
 * it is empty.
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
    public sealed class OnResourceEstimateConflictedCurveChanged : IDomainEventHandler<ResourceEstimateConflictedCurveChanged>
    {
        private readonly IServiceProvider provider;

        public OnResourceEstimateConflictedCurveChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(ResourceEstimateConflictedCurveChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<IResourceEstimateRepository>();
            // Needs a round trip through the alias repository, because the proposal id comes from
            // the alias record.
            EntityId proposal = await GetProposalIdAsync(@event.Estimate.Alias, provider);

            // Checks only the one previous curve id, passing the estimate's own id along with the
            // proposal; any returned id means the curve is reported unused.
            if ((await repository.GetUnusedCurveIdsAsync(proposal, new EntityId[] { @event.Previous.Id.Value }, @event.Estimate.Id)).Any())
            {
                var sourceRepository = provider.GetService<ICurveLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(proposal);

                // Removes just the previous curve, not every conflicted curve in the library.
                library.RemoveConflictedCurves(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                // Unlike the empty result, this response carries the modified library.
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Loads the alias by id and returns its Proposal; nothing here handles a lookup that finds
        /// no alias.
        /// </summary>
        private static async Task<EntityId> GetProposalIdAsync(EntityId aliasId, IServiceProvider provider)
        {
            var repository = provider.GetService<IResourceAliasRepository>();
            var alias = await repository.FindByAsync(aliasId);

            return alias.Proposal;
        }
    }
}
