/*
 * Resolver strategy for task components that passes all source ids to the repository in one call
 * and returns its pairs as they come.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class TaggableTaskTagResolverStrategy : ITaggableTagResolverStrategy
    {
        private readonly IServiceProvider provider;

        public TaggableTaskTagResolverStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveAsync(IEnumerable<EntityId> sources)
        {
            // Sources are not checked here. When this is reached through the resolver services,
            // they have already returned early for empty input, so at least one id is present.
            var repository = provider.GetService<ITaggableComponentRepository>();
            return await repository.ResolveTasksTagsAsync(sources);
        }
    }
}
