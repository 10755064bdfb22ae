/*
 * Runs when a travel identity's conflicted resource field value changes, and removes the old value
 * from its field in the proposal's resource field library once it is reported unused. The check
 * uses the previous value rather than an Id, together with the proposal and SourceId. The field is
 * found by the previous value's Definition. After the removal the whole library, not the field,
 * goes to Update, and the response carries that library; otherwise the response is empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTravelIdentityResourceFieldConflictedChanged : IDomainEventHandler<TravelIdentityConflictedResourceFieldChanged>
    {
        private readonly IServiceProvider provider;

        public OnTravelIdentityResourceFieldConflictedChanged(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelIdentityConflictedResourceFieldChanged @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // Only the single previous value is checked; any returned value counts as unused.
            if ((await repository.GetUnusedResourceFieldValueIdsAsync(@event.Travel.Proposal, new[] { @event.Previous.Value }, @event.SourceId)).Any())
            {
                var sourceRepository = provider.GetService<IResourceFieldLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // The value's own field is looked up by Definition first, so the removal affects
                // only that field's conflicted values.
                library.GetResourceFieldBy(@event.Previous.Definition).RemoveConflictedValues(new[] { @event.Previous.Value });
                // Update receives the library, which holds the changed field.
                sourceRepository.Update(library);

                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
