/*
 * Carries a task's duration change through to every resource and travel estimate of that task. The
 * handler loads the task's proposal first and throws ProposalNotFoundException before any estimate
 * is touched if the proposal is missing. It then loads both estimate sets for the task. Each
 * estimate is adjusted through OnConstraintChanged with the proposal, the task and the event's
 * adjustment, persisted on its own through the matching persistence service, and collected. The
 * response carries every collected estimate as an event recorder. All resource estimates are
 * handled before any travel estimate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTaskDurationChanged : IDomainEventHandler<TaskDurationChanged>
    {
        private readonly IServiceProvider provider;

        public OnTaskDurationChanged(IServiceProvider provider)
        {
            // A missing provider fails at construction instead of inside HandleAsync.
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            this.provider = provider;
        }

        public async Task<DomainEventResponse> HandleAsync(TaskDurationChanged @event, IDomainContext context)
        {
            IResourceEstimateRepository resourceEstimateRepository = this.provider.GetService<IResourceEstimateRepository>();
            ITravelEstimateRepository travelEstimateRepository = this.provider.GetService<ITravelEstimateRepository>();
            Proposal proposal = await this.provider.GetService<IProposalRepository>().FindByAsync(@event.Task.Proposal);
            if (proposal == null)
            {
                throw new ProposalNotFoundException(@event.Task.Proposal);
            }

            // This list holds each adjusted estimate so that the response can carry them all.
            List<IDomainEventRecorder> recorders = new List<IDomainEventRecorder>();
            IEnumerable<ResourceEstimate> resourceEstimates = await resourceEstimateRepository.FindByTaskAsync(@event.Task.Id);
            IEnumerable<TravelEstimate> travelEstimates = await travelEstimateRepository.FindByTaskAsync(@event.Task.Id);
            IEstimateConstraintChangePersistenceService estimatePersistenceService = this.provider.GetService<IEstimateConstraintChangePersistenceService>();
            ITravelEstimateConstraintChangePersistenceService travelEstimatePersistenceService = this.provider.GetService<ITravelEstimateConstraintChangePersistenceService>();
            foreach (ResourceEstimate estimate in resourceEstimates)
            {
                // The constraint change is applied before persisting, so the saved estimate
                // includes the adjustment.
                estimate.OnConstraintChanged(new TaskConstraintInfo(proposal, @event.Task), @event.Adjustment);
                // Estimates are persisted one at a time, so if a later call fails, earlier
                // estimates have already been passed to the service.
                await estimatePersistenceService.PersistAsync(new[] { estimate });
                recorders.Add(estimate);
            }

            foreach (TravelEstimate estimate in travelEstimates)
            {
                estimate.OnConstraintChanged(new TaskConstraintInfo(proposal, @event.Task), @event.Adjustment);
                await travelEstimatePersistenceService.PersistAsync(new[] { estimate });
                recorders.Add(estimate);
            }

            // When the task has no estimates, the response is built from an empty list.
            return new DomainEventResponse(recorders);
        }
    }
}
