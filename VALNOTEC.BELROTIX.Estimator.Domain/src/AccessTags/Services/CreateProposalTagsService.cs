/*
 * Creates the access-tag components for a proposal that has none yet. It first checks that the
 * user may assign the requested tags and that those tags exist. It then builds one proposal
 * component, one PBS component per breakdown-structure entry following its parent/child hierarchy,
 * and one task component per task, each with a new id from EntityId.NextId(). All of them go to
 * the repository in a single batch and are returned in the response, and every service is fetched
 * from the injected provider on each call.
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
    public sealed class CreateProposalTagsService : ICreateProposalTagsService
    {
        private readonly IServiceProvider provider;

        public CreateProposalTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<UpdateAccessTagsResponse> CreateAsync(EntityId proposal, IEnumerable<EntityId> tags, TaggableUser taggableUser)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            if (taggableUser == null)
            {
                throw new ArgumentNullException(nameof(taggableUser));
            }

            // This runs before any repository access, so a user holding none of the requested tags
            // fails early with a domain exception.
            if (!taggableUser.HasAny(tags))
            {
                throw new AssignNotSupportedByUserTagsException();
            }

            var repository = provider.GetService<ITaggableComponentRepository>();
            var component = await repository.FindBySourceAsync(proposal, ComponentType.Proposal);
            // A proposal may own at most one proposal component, so asking to create a second one
            // throws.
            if (component != null)
            {
                throw new InvalidOperationException();
            }

            var resolvedTags = await this.ResolveAsync(tags);

            component = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), proposal, resolvedTags);
            component.OnTagsUpdated(null, null);

            var r = provider.GetService<IProposalBreakdownStructureRepository>();
            var taskRepository = provider.GetService<ITaskRepository>();
            var proposalPBS = await r.FindAllAsync(proposal, null);
            var tasks = await taskRepository.FindAllAsync(proposal);

            // Passing null as the parent selects the root PBS entries, and the proposal component
            // serves both as their container and as the shared proposal reference.
            IEnumerable<TaggableComponent> pbsTaggables = GetPBSTaggableComponents(null, component.Id, component.Id, proposalPBS);

            // This must run after the PBS pass because each task component points at the PBS
            // component created for its structure entry.
            IEnumerable<TaggableComponent> taskTaggables = GetTaskTaggableComponents(component.Id, pbsTaggables, tasks);

            var components = new List<TaggableComponent>();

            components.Add(component);
            components.AddRange(pbsTaggables);
            components.AddRange(taskTaggables);

            // The batch is ordered as the proposal component, then the PBS components depth-first,
            // then the task components.
            repository.CreateBatch(components);

            return new UpdateAccessTagsResponse(components);
        }

        private async Task<IEnumerable<TagInfo>> ResolveAsync(IEnumerable<EntityId> tags)
        {
            IAccessTagRepository repository = provider.GetService<IAccessTagRepository>();
            // Throws InvalidOperationException when the provider has no access-tag repository, and
            // again when ExistsAsync returns false for the requested ids.
            if (repository == null)
            {
                throw new InvalidOperationException();
            }

            var exists = await repository.ExistsAsync(tags);
            if (!exists)
            {
                throw new InvalidOperationException();
            }

            // ToArray materializes the tags so the caller's sequence is not enumerated again
            // later.
            return tags.Select(t => new TagInfo(t)).ToArray();
        }

        private IEnumerable<TaggableComponent> GetPBSTaggableComponents(EntityId parentId, EntityId containerId, EntityId proposalComponentId, IEnumerable<ProposalBreakdownStructure> proposalPbs)
        {
            var components = new List<TaggableComponent>();
            // This is a recursive depth-first walk. For example, root A with child B yields A
            // (container = proposal component) and then B (container = A's new component id), so
            // containment mirrors the PBS tree.
            var children = proposalPbs.Where(p => p.Parent == parentId);
            foreach (var child in children)
            {
                var pbs = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), child.Id, containerId, proposalComponentId, null);
                components.Add(pbs);

                var grandchildren = GetPBSTaggableComponents(child.Id, pbs.Id, proposalComponentId, proposalPbs);
                components.AddRange(grandchildren);
            }

            return components;
        }

        private IEnumerable<TaggableComponent> GetTaskTaggableComponents(EntityId proposalComponentId, IEnumerable<TaggableComponent> pbsTaggables, IEnumerable<ProposalManagement.Model.Task> tasks)
        {
            var taskTaggables = new List<TaggableComponent>();
            // Tasks are grouped by their PBS entry so that each group is matched once against the
            // PBS components by Source; SingleOrDefault throws if two PBS components share that
            // source.
            foreach (var taskGroup in tasks.GroupBy(t => t.ProposalBreakdownStructure))
            {
                var pbsTaggable = pbsTaggables.SingleOrDefault(p => p.Source == taskGroup.Key);
                foreach (var task in taskGroup)
                {
                    taskTaggables.Add(TaggableComponent.Factory.CreateTask(EntityId.NextId(), task.Id, pbsTaggable.Id, proposalComponentId, null));
                }
            }

            return taskTaggables;
        }
    }
}
