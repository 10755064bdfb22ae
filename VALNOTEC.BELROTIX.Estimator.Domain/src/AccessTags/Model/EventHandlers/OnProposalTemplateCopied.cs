/*
 * Handles a copied proposal template: when the template has tags, it looks up the template's
 * existing ProposalTemplate component, calls OnTaggableComponentCreated on it and returns it.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalTemplateCopied : IDomainEventHandler<ProposalTemplateCopied>
    {
        private readonly IServiceProvider provider;       

        public OnProposalTemplateCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalTemplateCopied @event, IDomainContext context)
        {
            var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();

            if (await taggableComponentRepository.HasTagsAsync(@event.Template.Id))
            {
                // Map source template and new template
                var copiedTemplateTaggable = await taggableComponentRepository.FindBySourceAsync(@event.Template.Id, Data.AccessTags.ComponentType.ProposalTemplate);
                // Both arguments are null, so neither an origin source nor inherited tags are
                // passed. The component is not written through the repository here and is only
                // returned in the response.
                copiedTemplateTaggable.OnTaggableComponentCreated(null, null);

                return new DomainEventResponse(copiedTemplateTaggable);
            }

            // A template without tags yields an empty response.
            return DomainEventResponse.Empty;
        }
    }
}
