/*
 * Runs when a travel identity's conflicted resource field value is removed, and drops that value
 * from its field in the proposal's resource field library once the travel repository reports it
 * unused. The check passes the previous value, the proposal and SourceId. The field is then found
 * by the previous value's Definition, and the value is removed there. The library is updated and
 * carried in the response; otherwise the response is empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTravelIdentityResourceFieldConflictedRemoved : IDomainEventHandler<TravelIdentityConflictedResourceFieldRemoved>
    {
        private readonly IServiceProvider provider;

        public OnTravelIdentityResourceFieldConflictedRemoved(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TravelIdentityConflictedResourceFieldRemoved @event, IDomainContext context)
        {
            var repository = provider.GetService<ITravelRepository>();

            // A non-empty result means the single previous value is reported unused for the
            // travel's proposal.
            if ((await repository.GetUnusedResourceFieldValueIdsAsync(@event.Travel.Proposal, new[] { @event.Previous.Value }, @event.SourceId)).Any())
            {
                var sourceRepository = provider.GetService<IResourceFieldLibraryRepository>();
                var library = await sourceRepository.FindByProposalAsync(@event.Travel.Proposal);

                // Finds the field by the value's Definition, then removes only that value from its
                // conflicted values.
                library.GetResourceFieldBy(@event.Previous.Definition).RemoveConflictedValues(new[] { @event.Previous.Value });
                sourceRepository.Update(library);

                // Returns the library containing the changed field; the no-change path returns an
                // empty response.
                return new DomainEventResponse(library);
            }

            return DomainEventResponse.Empty;
        }
    }
}
