/*
 * Removes the access-tag record of a proposal template. It looks up the template's taggable
 * component through a repository resolved from the service provider, clears the component's tags,
 * deletes the component and returns it in an update response.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class ClearProposalTemplateTagsService
    : IClearProposalTemplateTagsService
    {
        private readonly IServiceProvider provider;
        

        public ClearProposalTemplateTagsService(
            IServiceProvider provider
        )
        {
            this.provider = provider;
        }

        public async Task<UpdateAccessTagsResponse> ClearAsync(EntityId template)
        {
            var repository = provider.GetService<
                ITaggableComponentRepository
            >();
            var taggable = await repository.FindBySourceAsync(
                template, ComponentType.ProposalTemplate
            );
            // A template with no taggable component is an error, not a no-op:
            // TaggableComponentNotFoundException is thrown before anything is changed.
            if(null == taggable)
            {
                throw new TaggableComponentNotFoundException(
                    template, ComponentType.ProposalTemplate
                );
            }
            taggable.Clear();
            // The component is emptied first and then deleted; the repository removal is passed to
            // TaggableComponent.Delete as a callback instead of being called here.
            TaggableComponent.Delete(
                taggable, (component) => {
                    repository.Delete(component);
                }
            );
            return await Task.FromResult(
                new UpdateAccessTagsResponse(
                    taggable
                )
            );
        }
    }
}
