/*
 * Resolves the tags for a batch of taggable components that share one component type. It chooses
 * the resolver strategy from that type and passes the strategy the components' source ids.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class TaggableComponentTagResolverService : ITaggableComponentTagResolverService
    {
        private readonly IServiceProvider provider;
        
        public TaggableComponentTagResolverService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTagsAsync(IEnumerable<ITaggableComponent> taggables)
        {
            if (taggables == null)
            {
                throw new ArgumentNullException(nameof(taggables));
            }

            // Mixed types throw before the empty check, which is what lets the strategy picked
            // from the first element serve the whole batch. The sequence is enumerated several
            // times, so it should be repeatable.
            if (taggables.Select(t => t.Type).Distinct().Count() > 1)
            {
                throw new InvalidOperationException();
            }

            var empty = new KeyValuePair<EntityId, TagInfo[]>[] { };

            // An empty batch returns an empty array without building a strategy.
            if (!taggables.Any())
            {
                return empty;
            }

            var strategy = TaggableTagResolverStrategyFactory.GetStrategy(taggables.First().Type, provider);
            var sources = taggables.Select(t => t.Source).ToArray();

            return await strategy.ResolveAsync(sources);
        }
    }
}
