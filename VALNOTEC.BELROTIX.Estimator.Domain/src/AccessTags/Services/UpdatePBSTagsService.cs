/*
 * Applies a requested set of tag additions and removals to a PBS and the components beneath it,
 * then saves each component the edit changed. It loads the stored structure for the PBS, builds a
 * composite tree from it, and runs a PBSVisitor from the tree root. The visitor records changed
 * components in a TaggableEditContext that is read once the visit ends. Components left without
 * tags of their own are reported with tags inherited down the tree from the root component.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Update a pbs tags
    /// </summary>
    public sealed class UpdatePBSTagsService : IUpdatePBSTagsService
    {
        private readonly IServiceProvider provider;

        public UpdatePBSTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <inheritdoc/>
        public async Task<UpdateAccessTagsResponse> UpdateAsync(ProposalBreakdownStructure pbs, 
            UpdateAccessTagsInfo info, TaggableUser taggableUser)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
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
            var structure = await repository.GetPBSStructureAsync(pbs.Proposal, pbs.Id);
            var builder = provider.GetService<IBuildCompositeStructureService>();
            var composite = builder.Build(structure);

            var editContext = new TaggableEditContext();
            var taggableUserTags = taggableUser.Tags.Select(t => t.Tag).ToList();
            UpdateInfo taggableUpdateInfo;

            // A target with no tags of its own is first given the master's tags, and the request
            // becomes a difference against them. With master tags {A,B} and info.Add {B,C}, remove
            // becomes {A} and add becomes {C}. On this path info.Remove is not read.
            if (structure.Target.Tags.Count() == 0)
            {
                /* The target pbs doesn't has tags but The proposal available to access it's so the source proposal
                 * doesn't has tags
                 */
                var proposalTags = structure.Master.Tags.Select(t => t.Tag).ToList();

                foreach (var tag in proposalTags)
                {
                    structure.Target.Add(tag);
                }

                var remove = proposalTags.Except(info.Add).ToList();
                var add = info.Add.Except(proposalTags).ToList();

                taggableUpdateInfo = new UpdateInfo(structure.Target, taggableUserTags, add, remove);
            }
            else
            {
                taggableUpdateInfo = new UpdateInfo(structure.Target, taggableUserTags, info.Add, info.Remove);
            }

            var visitor = new PBSVisitor(taggableUpdateInfo, editContext);

            // Only a PBS or proposal node is accepted at the root; any other composite type stops
            // the update before anything is saved.
            if (composite is PBSNode pbsNode)
            {
                pbsNode.Accept(visitor);
            }
            else if (composite is ProposalNode proposalNode)
            {
                proposalNode.Accept(visitor);
            }
            else
            {
                throw new InvalidOperationException();
            }

            var updated = editContext.GetUpdated();

            // The inherited-tag map is built only when some updated component has no tags.
            // Otherwise it stays empty, and the lookup below never reads it because every
            // component then has tags of its own.
            var compositeTags = updated.Any(c => c.Tags.Any() == false)
                ? ResolveTags(((CompositeNode)composite).GetNodes(), composite.Component.Tags.ToList())
                : new Dictionary<EntityId, IEnumerable<TagInfo>>();

            var responses = new List<AggregateRoot>();

            foreach (var component in updated)
            {
                repository.Update(component);

                // An untagged component takes the tags resolved for its place in the tree.
                // ResolveTags fills the map from the nodes below the root and uses the root
                // component's tags as the starting inheritance.
                var tags = component.Tags.Any() ? component.Tags : compositeTags[component.Id];

                if (component.Type == ComponentType.PBS)
                {
                    component.OnTagsUpdated(pbs.Proposal, tags);
                }
                else
                {
                    // A component that is not a PBS reports against the source of its container.
                    // When the container is not among the loaded components, it falls back to the
                    // target's source.
                    var sourceId = structure.Components.FirstOrDefault(c => c.Id == component.Container)?.Source ?? structure.Target.Source;
                    component.OnTagsUpdated(sourceId, tags);
                }

                responses.Add(component);
            }

            return new UpdateAccessTagsResponse(responses);
        }

        /// <summary>
        /// Walks the tree depth first. Each node gets its own tags if it has any, otherwise the
        /// tags its parent resolved to. An untagged node under an untagged child of a root tagged
        /// {A} therefore resolves to {A}. Adding the same component Id twice makes Add or
        /// ToDictionary throw.
        /// </summary>
        private IDictionary<EntityId, IEnumerable<TagInfo>> ResolveTags(IEnumerable<Node> nodes, IEnumerable<TagInfo> masterTags)
        {
            var result = new Dictionary<EntityId, IEnumerable<TagInfo>>();

            foreach (var node in nodes)
            {
                var tags = node.Component.Tags.Any() ? node.Component.Tags.ToList() : masterTags.ToList();
                result.Add(node.Component.Id, tags);

                if (node is CompositeNode composite)
                {
                    result = result.Concat(ResolveTags(composite.GetNodes(), tags)).ToDictionary(r => r.Key, r => r.Value);
                }
            }

            return result;
        }
    }
}
