/*
 * When a proposal's fiscal year moves, it shifts every discrete spread value on that proposal's
 * resource estimates and then on its travel estimates by one position, keeping each value
 * unchanged. The direction comes from the event's Increment flag. Each estimate is handled the
 * same way: its discrete values are snapshotted, cleared, re-set at the shifted positions, and
 * then saved before the next estimate is read. The handler returns an empty response because it
 * only modifies existing estimates.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;

    /// <summary>
    /// Defines the <see cref="OnProposalWithDiscreteEstimatesFiscalYearUpdated" />
    /// </summary>
    public sealed class OnProposalWithDiscreteEstimatesFiscalYearUpdated : IDomainEventHandler<ProposalWithDiscreteEstimatesFiscalYearUpdated>
    {
        /// <summary>
        /// Defines the provider
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalWithDiscreteEstimatesFiscalYearUpdated"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnProposalWithDiscreteEstimatesFiscalYearUpdated(IServiceProvider provider)
        {
            // Fails at construction when no provider is given; both repositories are resolved
            // through it.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="ProposalWithDiscreteEstimatesFiscalYearUpdated"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public async Task<DomainEventResponse> HandleAsync(
            ProposalWithDiscreteEstimatesFiscalYearUpdated @event,
            IDomainContext context)
        {
            // Increment moves values one position later, otherwise one earlier. For example, a
            // value at position 3 goes to 4, or to 2. No bound is applied here, so a decrement
            // takes position 0 to -1.
            var positionChange = @event.Increment ? 1 : -1;

            // Update the resource estimates
            var estimateRepository = provider.GetService<IResourceEstimateRepository>();

            // Only estimates with discrete values for this proposal are fetched.
            var estimates = await estimateRepository.GetDiscretes(@event.Proposal.Id);

            foreach (var estimate in estimates)
            {
                // ToList takes a snapshot before ClearDiscretes runs, so the loop below re-sets
                // values from the copy, not from the collection being cleared.
                var discreteSpreadValues = estimate.GetDiscreteValues().ToList();
                // Clearing first means each value is set only at its new position; a shifted value
                // is not added on top of its old slot.
                estimate.ClearDiscretes();

                discreteSpreadValues
                    .ForEach(item =>
                    {
                        estimate
                            .SetDiscrete(new SpreadValue(
                                item.Position + positionChange,
                                item.Value));
                    });

                // Each estimate is saved and awaited in turn; a failure partway leaves the earlier
                // estimates already updated.
                await estimateRepository.UpdateAsync(estimate);
            }

            // Update the travel estimates
            var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();

            // Travel estimates are shifted exactly like resource estimates, using the same
            // positionChange.
            var travelEstimates = await travelEstimateRepository.GetDiscretes(@event.Proposal.Id);

            foreach (var estimate in travelEstimates)
            {
                // Snapshot before clearing, for the same reason as with resource estimates.
                var discreteSpreadValues = estimate.GetDiscreteValues().ToList();
                estimate.ClearDiscretes();

                discreteSpreadValues
                    .ForEach(item =>
                    {
                        estimate
                            .SetDiscrete(new SpreadValue(
                                item.Position + positionChange,
                                item.Value));
                    });

                // Saved one at a time, like the resource estimates.
                await travelEstimateRepository.UpdateAsync(estimate);
            }

            // No entities are returned, since the handler only rewrites existing estimates.
            return DomainEventResponse.Empty;
        }
    }
}
