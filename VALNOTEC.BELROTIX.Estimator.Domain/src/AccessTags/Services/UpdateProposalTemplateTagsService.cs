/*
 * Loads the stored structure of a proposal template, builds it into a composite node tree and lets
 * a ProposalVisitor apply the requested tag additions and removals, along with the current user's
 * own tag ids. The shared TaggableEditContext collects every component the visitor changed. Each
 * of those components is then passed to the repository, and the result is wrapped in an
 * UpdateAccessTagsResponse. Components left with no tags of their own are checked against an
 * inherited-tag map built from the root down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Represents the service used to update the template's access tags
    /// </summary>
    public sealed class UpdateProposalTemplateTagsService : IUpdateProposalTemplateTagsService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the service
        /// </summary>
        /// <param name="provider">Service's provider</param>
        public UpdateProposalTemplateTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }        

        /// <summary>
        /// Updates the proposal template's tags
        /// </summary>
        /// <param name="template">Template's identifier</param>
        /// <param name="info">Update information</param>
        /// <param name="taggableUser">Current user</param>
        /// <returns>Updated aggregates</returns>
        public async Task<UpdateAccessTagsResponse> UpdateAsync(EntityId template, UpdateAccessTagsInfo info, TaggableUser taggableUser)
        {
            if (template == null) throw new ArgumentNullException(nameof(template));
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (taggableUser == null) throw new ArgumentNullException(nameof(taggableUser));

            var repository = provider.GetService<ITaggableComponentRepository>();
            var storageStructure = await repository.GetProposalStructureAsync(template);
            // The cast throws InvalidCastException if the built root is not a ProposalNode.
            var structure = (ProposalNode)provider.GetService<IBuildCompositeStructureService>().Build(storageStructure);
            var tags = taggableUser.Tags.Select(t => t.Tag).ToList();
            var context = new TaggableEditContext();
            var visitor = new ProposalVisitor(new UpdateInfo(storageStructure.Target, tags, info.Add, info.Remove), context);
            structure.Accept(visitor);
            var updated = context.GetUpdated();
            // The inherited-tag map is built only when some updated component ended up with no
            // tags. Otherwise an empty dictionary is enough, since the lookup below runs only for
            // tagless components.
            var resolution = updated.Any(c => !c.Tags.Any()) ? ResolveTags(structure.GetNodes(), structure.Component.Tags) : new Dictionary<EntityId, IEnumerable<TagInfo>>();
            var result = new List<AggregateRoot>();
            foreach (var component in updated)
            {
                repository.Update(component);
                if (!component.Tags.Any())
                {
                    _ = resolution[component.Id];
                }
                // Only template components raise the tags-updated event here. Other updated
                // components are still persisted and returned.
                if (component.Type == Data.AccessTags.ComponentType.ProposalTemplate)
                {
                    component.OnTagsUpdated(null, null);
                }
                result.Add(component);
            }
            return new UpdateAccessTagsResponse(result);
        }

        /// <summary>
        /// Resolves the tags of all the nodes that are orphans (their own tags are empty)
        /// </summary>
        /// <param name="nodes">Nodes</param>
        /// <param name="masterTags">Master tags</param>
        /// <returns>Resolved tags</returns>
        private IDictionary<EntityId, IEnumerable<TagInfo>> ResolveTags(IEnumerable<Node> nodes, IEnumerable<TagInfo> masterTags)
        {
            var result = new Dictionary<EntityId, IEnumerable<TagInfo>>();
            foreach (var node in nodes)
            {
                // An untagged node inherits the effective tags of its parent. For example, with
                // root tags [A], a tagless child gets [A], its child tagged [B] keeps [B], and a
                // tagless grandchild gets [B].
                var tags = node.Component.Tags.Any() ? node.Component.Tags.ToList() : masterTags.ToList();
                result.Add(node.Component.Id, tags);
                var listNode = node as CompositeNode;
                if (listNode != null)
                {
                    // Merges the subtree's results into the map. ToDictionary throws
                    // ArgumentException if a component id appears twice in the tree.
                    result = result.Concat(ResolveTags(listNode.GetNodes(), tags)).ToDictionary(kv => kv.Key, kv => kv.Value);
                }
            }
            return result;
        }
    }
}
