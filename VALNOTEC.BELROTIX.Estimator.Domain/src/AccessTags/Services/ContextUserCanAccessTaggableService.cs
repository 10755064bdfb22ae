/*
 * Decides, for each taggable component, whether the user of the current domain context may access
 * it. The tag resolver returns the tags attached to each component's source. A component is
 * allowed when at least one of those tags is among the context user's tags, and the results are
 * bundled with that user.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class ContextUserCanAccessTaggableService : IContextUserCanAccessTaggableService
    {
        private readonly IServiceProvider provider;

        public ContextUserCanAccessTaggableService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<CanAccessTaggablesResults> CanAccessAsync(params ITaggableComponent[] entities)
        {
            var resolver = provider.GetService<ITaggableComponentTagResolverService>();
            var context = GetCurrentContext(provider);
            // The resolver throws when the entities are of more than one component type, and
            // returns nothing for an empty array.
            var allowedTags = await resolver.ResolveTagsAsync(entities);

            var results = new List<CanAccessTaggableResult>();
            foreach (var info in allowedTags)
            {
                // Example: with user tags {A, B}, a source tagged [B, C] is allowed, while one
                // tagged [D] or [] is not.
                bool isAllowed = info.Value.Any(t => context.Taggable.Tags.Contains(t));
                // First throws InvalidOperationException if no entity has the returned source id;
                // when several share it, only the first gets the result.
                results.Add(new CanAccessTaggableResult(
                    entities.First(e => e.Source == info.Key),
                    isAllowed));
            }

            return new CanAccessTaggablesResults(context.User, results);
        }

        private static DomainContext GetCurrentContext(IServiceProvider provider)
            => provider.GetService<IDomainDispatcher>().Context.GetContextAs<DomainContext>();
    }
}
