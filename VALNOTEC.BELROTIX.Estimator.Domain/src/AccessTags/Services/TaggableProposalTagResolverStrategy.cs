/*
 * Resolver strategy used for proposals and proposal templates. It hands the whole set of source
 * ids to the repository in a single call and returns its pairs unchanged.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class TaggableProposalTagResolverStrategy : ITaggableTagResolverStrategy
    {
        private readonly IServiceProvider provider;

        public TaggableProposalTagResolverStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveAsync(IEnumerable<EntityId> sources)
        {
            // The repository is fetched from the provider on every call, not at construction.
            var repository = provider.GetService<ITaggableComponentRepository>();
            return await repository.ResolveProposalTagsAsync(sources);
        }
    }
}
