/*
 * Gives a newly created proposal template a tag component that carries the acting user's tags, but
 * only when that user has any.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalTemplateCreated : IDomainEventHandler<ProposalTemplateCreated>
    {
        private readonly IServiceProvider provider;       

        public OnProposalTemplateCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalTemplateCreated @event, IDomainContext context)
        {
            var userId = context.UserId;
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();

            // The tags come from the user, not from the template; without user tags nothing is
            // created and an empty response is returned.
            if (await taggableUserRepository.HasTagsAsync(userId))
            {
                var user = await taggableUserRepository.FindBySourceAsync(userId);

                var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();

                // create proposal tag
                var taggableComponent = TaggableComponent.Factory.CreateProposalTemplate(EntityId.NextId(), @event.Template.Id, user.Tags);
                // Persisted with a single Create and also returned, so the caller receives the new
                // component in the response.
                taggableComponentRepository.Create(taggableComponent);

                return new DomainEventResponse(taggableComponent);
            }

            return DomainEventResponse.Empty;
        }
    }
}
