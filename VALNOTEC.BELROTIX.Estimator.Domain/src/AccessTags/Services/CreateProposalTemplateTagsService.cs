/*
 * Creates the first access-tag record for a proposal template. After checking the arguments and
 * the user's tags, it makes sure the template has no taggable component yet and confirms through
 * the tag repository that the requested tags exist. It then builds a new proposal-template
 * component with a fresh id holding those tags, stores it as a one-item batch and returns that
 * batch in the response.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class CreateProposalTemplateTagsService
    : ICreateProposalTemplateTagsService
    {
        private readonly IServiceProvider provider;

        public CreateProposalTemplateTagsService(
            IServiceProvider provider
        )
        {
            this.provider = provider;
        }

        public async Task<UpdateAccessTagsResponse> CreateAsync(EntityId template, 
            IEnumerable<EntityId> tags, TaggableUser taggableUser)
        {
            if(template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            if(tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }
            if(taggableUser == null)
            {
                throw new ArgumentNullException(nameof(taggableUser));
            }
            // When taggableUser.HasAny is false for the requested tags, the request fails with
            // AssignNotSupportedByUserTagsException before any repository is touched.
            if(!taggableUser.HasAny(tags))
            {
                throw new AssignNotSupportedByUserTagsException();
            }

            var repository = provider.GetService<
                ITaggableComponentRepository
            >();
            var taggable = await repository.FindBySourceAsync(
                template,
                ComponentType.ProposalTemplate
            );
            // A template can be tagged here only once; an existing component makes the call fail
            // with InvalidOperationException instead of being updated.
            if(taggable != null)
            {
                throw new InvalidOperationException();
            }
            var t = await ResolveAsync(tags);
            taggable = TaggableComponent.Factory.CreateProposalTemplate(
                EntityId.NextId(), template, t
            );
            // Called with null for both arguments here, while the task update path passes a
            // breakdown structure and a tag set.
            taggable.OnTagsUpdated(null, null);
            var collection = new System.Collections.Generic.List<TaggableComponent>();
            collection.Add(taggable);
            // CreateBatch takes a collection, so the single new component goes into a one-element
            // list, and the response wraps that same list.
            repository.CreateBatch(
                collection
            );
            return new UpdateAccessTagsResponse(
                collection
            );
        }

        private async Task<IEnumerable<TagInfo>> ResolveAsync(IEnumerable<EntityId> tags)
        {
            var tagRepository = provider.GetService<
                IAccessTagRepository
            >();
            // Both a missing tag repository and a failed existence check for the ids end in
            // InvalidOperationException; only after both checks are the ids wrapped as TagInfo
            // values.
            if(tagRepository == null)
            {
                throw new InvalidOperationException();
            }
            if(!await tagRepository.ExistsAsync(tags))
            {
                throw new InvalidOperationException();
            }
            return tags.Select(
                t => new TagInfo(t)
            ).ToArray();
        }
    }
}
