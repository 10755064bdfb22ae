/*
 * Resolver strategy for PBS components that asks the repository for the tags of each source id,
 * one id at a time.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class TaggablePBSTagResolverStrategy : ITaggableTagResolverStrategy
    {
        private readonly IServiceProvider provider;

        public TaggablePBSTagResolverStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveAsync(IEnumerable<EntityId> sources)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            var results = new List<KeyValuePair<EntityId, TagInfo[]>>();

            // Each call is awaited before the next starts, so the results keep the order of the
            // sources and n ids cost n repository round trips.
            foreach (var id in sources)
            {
                var pair = await repository.ResolvePBSTagsAsync(id);
                results.Add(new KeyValuePair<EntityId, TagInfo[]>(pair.Key, pair.Value));
            }

            return results;
        }
    }
}
