/*
 * Answers with one boolean whether the current context user may access every given taggable source
 * of one component type. Tags are resolved per source id through the strategy for that type.
 * Access requires each source to share at least one tag with the user.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class ContextUserCanAccessTaggableSourceService : IContextUserCanAccessTaggableSourceService
    {
        private readonly IServiceProvider provider;

        public ContextUserCanAccessTaggableSourceService(IServiceProvider provider)
        {
            this.provider = provider;
        }        

        public async Task<bool> CanAccessAsync(IEnumerable<ITaggableSource> entities, ComponentType type)
        {
            var resolver = provider.GetService<ITaggableSourceTagResolverService>();
            var context = GetCurrentContext(provider);
            var targetTags = await resolver.ResolveTagsAsync(entities, type);
            
            return CanAccessCore(context.Taggable, targetTags);
        }

        /// <summary>
        /// Example: with user tags {A, B}, targets [B, C] and [A] give true, but adding a target
        /// with [D] or with no tags gives false. An empty target list gives true because All holds
        /// vacuously.
        /// </summary>
        private bool CanAccessCore(ITagProvider source, IEnumerable<KeyValuePair<EntityId, TagInfo[]>> targets)
            => targets.All(kv => kv.Value.Any(t => source.Tags.Contains(t)));

        private static DomainContext GetCurrentContext(IServiceProvider provider)
            => provider.GetService<IDomainDispatcher>().Context.GetContextAs<DomainContext>();
    }
}
