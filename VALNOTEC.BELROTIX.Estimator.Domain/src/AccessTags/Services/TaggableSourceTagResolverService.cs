/*
 * Resolves tags for taggable sources whose component type the caller passes in, since a source
 * supplies only its id here. It picks the strategy for that type and hands it the sources' ids.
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
    public sealed class TaggableSourceTagResolverService : ITaggableSourceTagResolverService
    {
        private readonly IServiceProvider provider;

        public TaggableSourceTagResolverService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTagsAsync(IEnumerable<ITaggableSource> sources, ComponentType type)
        {
            if (sources == null)
            {
                throw new ArgumentNullException(nameof(sources));
            }

            var empty = new KeyValuePair<EntityId, TagInfo[]>[] { };

            // An empty input returns an empty array before any strategy is built, so an
            // unsupported type goes unnoticed then. Otherwise the factory throws
            // NotImplementedException for such a type.
            if (!sources.Any())
            {
                return empty;
            }            

            var strategy = TaggableTagResolverStrategyFactory.GetStrategy(type, provider);
            var ids = sources.Select(t => t.Id).ToArray();

            return await strategy.ResolveAsync(ids);
        }
    }
}
