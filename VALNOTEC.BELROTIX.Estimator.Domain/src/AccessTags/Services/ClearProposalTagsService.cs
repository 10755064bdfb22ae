/*
 * Looks up the taggable component that tracks a proposal's access tags, empties its tags, deletes
 * it through the repository and returns it wrapped in a response. The repository is taken from the
 * service provider on each call. A proposal with no such component raises
 * TaggableComponentNotFoundException instead of producing an empty response.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace  VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Clear proposal tags
    /// </summary>
    public sealed class ClearProposalTagsService : IClearProposalTagsService
    {
        private readonly IServiceProvider provider;

        public ClearProposalTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <inheritdoc/>
        public async Task<UpdateAccessTagsResponse> ClearAsync(EntityId proposal)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();

            var component = await repository.FindBySourceAsync(proposal, ComponentType.Proposal);

            if(component == null)
            {
                throw new TaggableComponentNotFoundException(proposal, ComponentType.Proposal);
            }

            // Clearing runs before the delete, so the response is built from the component in its
            // emptied state.
            component.Clear();

            TaggableComponent.Delete(component, c =>
            {
                repository.Delete(c);
            });

            return new UpdateAccessTagsResponse((AggregateRoot)component);
        }
    }
}
