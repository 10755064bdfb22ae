/*
 * Applies a tag add/remove request to a proposal's existing access-tag components. It loads the
 * stored structure, builds a composite tree from it, and lets a ProposalVisitor walk that tree
 * with the user's tags and the requested changes, collecting the changed components in a
 * TaggableEditContext. Each changed component is then saved and gets OnTagsUpdated. A component
 * left with no tags of its own receives the tags inherited from its nearest tagged ancestor.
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
    public sealed class UpdateProposalTagsService : IUpdateProposalTagsService
    {
        private readonly IServiceProvider provider;

        public UpdateProposalTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<UpdateAccessTagsResponse> UpdateAsync(EntityId proposal, UpdateAccessTagsInfo info, TaggableUser taggableUser)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (taggableUser == null)
            {
                throw new ArgumentNullException(nameof(taggableUser));
            }

            var repository = provider.GetService<ITaggableComponentRepository>();
            var structure = await repository.GetProposalStructureAsync(proposal);
            var builderProvider = provider.GetService<IBuildCompositeStructureService>();
            // The cast expects the builder to return a ProposalNode root for a proposal structure;
            // any other node type throws InvalidCastException.
            var compositeTree = (ProposalNode)builderProvider.Build(structure);

            var userTags = taggableUser.Tags.Select(t => t.Tag).ToList();
            var context = new TaggableEditContext();
            var visitor = new ProposalVisitor(new UpdateInfo(structure.Target, userTags, info.Add, info.Remove), context);

            compositeTree.Accept(visitor);

            IEnumerable<TaggableComponent> updateds = context.GetUpdated();
            IDictionary<EntityId, IEnumerable<TagInfo>> resolvedTags; //key: taggableComponentId, value: tags
            // Inherited tags are computed only when some updated component ends up with no tags,
            // which avoids a full tree walk otherwise.
            if (updateds.Any(c => !c.Tags.Any()))
            {
                resolvedTags = ResolveTags(compositeTree.GetNodes(), compositeTree.Component.Tags);
            }
            else
            {
                resolvedTags = new Dictionary<EntityId, IEnumerable<TagInfo>>();
            }


            var affecteds = new List<AggregateRoot>();
            foreach (var component in updateds)
            {
                repository.Update(component);
                // A component that has its own tags keeps them, while an emptied one falls back to
                // the set computed by ResolveTags.
                var tags = component.Tags.Any() ? component.Tags : resolvedTags[component.Id];
                if (component.Type == ComponentType.Proposal)
                {
                    component.OnTagsUpdated(null, null);
                }
                else if (component.Type == ComponentType.PBS)
                {
                    component.OnTagsUpdated(proposal, tags);
                }
                else if (component.Type == ComponentType.Task)
                {
                    // The Source of the component whose Id matches the task's Container is what
                    // gets passed as the first argument here.
                    var parentProposalId = structure.Components.FirstOrDefault(c => c.Id == component.Container).Source;
                    component.OnTagsUpdated(parentProposalId, tags);
                }

                affecteds.Add(component);
            }

            return new UpdateAccessTagsResponse(affecteds);
        }

        /// <summary>
        /// Walks the tree depth-first and gives each node its own tags or, if it has none, the tags
        /// passed down from its parent. For example, with proposal {T1}, PBS A with no tags gets
        /// {T1}, A's child B with {T2} keeps {T2}, and a task under B with no tags gets {T2}. The
        /// root proposal node itself is never a key.
        /// </summary>
        private IDictionary<EntityId, IEnumerable<TagInfo>> ResolveTags(IEnumerable<Node> nodes, IEnumerable<TagInfo> masterTags)
        {
            var items = new Dictionary<EntityId, IEnumerable<TagInfo>>();
            foreach (Node node in nodes)
            {
                List<TagInfo> tags = node.Component.Tags.Any() ? node.Component.Tags.ToList() : masterTags.ToList();
                items.Add(node.Component.Id, tags);
                if (node is CompositeNode composite)
                {
                    // Merging with Concat and ToDictionary builds a new dictionary at each level
                    // and throws ArgumentException if a component id appears twice.
                    items = items.Concat(ResolveTags(composite.GetNodes(), tags)).ToDictionary(r => r.Key, r => r.Value);
                }
            }

            return items;
        }
    }
}
