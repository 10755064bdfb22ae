/*
 * Runs when a travel estimate's conflicted curve changes, and drops the curve it used before from
 * the proposal's curve library once nothing else needs it. The estimate has no proposal of its own
 * here, so the proposal is found through the estimate's task. The travel estimate repository is
 * then asked whether the previous curve id is unused. If so, that curve is removed and the library
 * is updated. The response carries that library; otherwise it is empty.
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
    public sealed class OnTravelEstimateConflictedCurveChanged : IDomainEventHandler<TravelEstimateConflictedCurveChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelEstimateConflictedCurveChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelEstimateConflictedCurveChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelEstimateRepository>();
            // Resolves the proposal through the task repository, because only the task record
            // holds the proposal id.
            EntityId proposal = await GetProposalIdAsync(@event.Estimate.Task, provider);

            // Only the previous curve id is checked, with the estimate's own id passed along; any
            // returned id means the curve is reported unused.
            if ((await repository.GetUnusedCurveIdsAsync(proposal, new EntityId[] { @event.Previous.Id.Value }, @event.Estimate.Id)).Any())
            {
                var sourceRepository = provider.GetService<ICurveLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(proposal);

                // Removes just that one curve from the library.
                library.RemoveConflictedCurves(new EntityId[] { @event.Previous.Id.Value });
                sourceRepository.Update(library);

                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Loads the task by id and returns its Proposal; a missing task is not handled here.
        /// </summary>
        private static async Task<EntityId> GetProposalIdAsync(EntityId taskId, IServiceProvider provider)
        {
            var repository = provider.GetService<ITaskRepository>();
            var task = await repository.FindByAsync(taskId);

            return task.Proposal;
        }
    }
}
