/*
 * When a proposal is created by a user who holds tags, creates a proposal tag component that
 * carries those tags. The component is registered in the repository and returned in the response.
 * If the user has no tags, nothing is stored and an empty response is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalCreated : IDomainEventHandler<ProposalCreated>
    {
        private readonly IServiceProvider provider;

        public OnProposalCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalCreated @event, IDomainContext context)
        {
            var userSource = context.UserId;
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();
            // The user is identified by the context's UserId, so tags come from whoever created
            // the proposal.
            if (await taggableUserRepository.HasTagsAsync(userSource))
            {
                var registeredUser = await taggableUserRepository.FindBySourceAsync(userSource);
                var repository = provider.GetService<ITaggableComponentRepository>();
                // The new component gets a fresh id, has the proposal as its source, and copies
                // the registered user's tags.
                var taggableComponent = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), @event.Proposal.Id, registeredUser.Tags);

                // Create registers only this single component, unlike the batch used for copied
                // structures.
                repository.Create(taggableComponent);

                return new DomainEventResponse(taggableComponent);
            }

            return DomainEventResponse.Empty;
        }
    }
}
