/*
 * Removes conflicted curves from a synced curve library once neither resource estimates nor travel
 * estimates still use them. The ids of the library's conflicted curves are narrowed first by the
 * resource estimate repository and then by the travel estimate repository. Only the ids that
 * survive both filters are removed, after which the library goes to its repository's Update. Every
 * path returns an empty response.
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
    public sealed class OnCurveLibraryWithConflictedSynced : IDomainEventHandler<CurveLibraryWithConflictedSynced>
    {
        private readonly IServiceProvider provider;

        public OnCurveLibraryWithConflictedSynced(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(CurveLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var conflictedIds = @event.Library.GetConflictedCurves().Select(cd => cd.Id);
            var repository = provider.GetService<IResourceEstimateRepository>();

            // The returned unused ids replace the set, so the travel estimate check below only
            // sees curves the resource estimates already leave free.
            conflictedIds = await repository.GetUnusedCurveIdsAsync(@event.Library.Proposal, conflictedIds);
            // If no id is left, this returns early, so the second query and the library update are
            // skipped.
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();
            conflictedIds = await travelEstimateRepository.GetUnusedCurveIdsAsync(@event.Library.Proposal, conflictedIds);
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            // Only ids that both repositories reported unused for the proposal reach this call.
            @event.Library.RemoveConflictedCurves(conflictedIds);

            var target = provider.GetService<ICurveLibraryRepository>();
            target.Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
