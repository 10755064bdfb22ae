/*
 * Adds access-tag components for the PBS nodes and tasks of an imported proposal that lack one,
 * but only when the proposal already has tags. HandleAsync loads the existing components, fills in
 * the PBS tree first and then the tasks, and writes every new component in one batch.
 * GetPBSTaggableComponents walks the PBS tree from its roots and passes each node's effective tags
 * down to its children. It also inserts new PBS components into the shared pbsTaggables
 * dictionary, which the task step later reads through its live Values view.
 * GetTaskTaggableComponents groups tasks by PBS node and uses ResolvePBSTags, with a cache kept
 * for one call, to find each group's inherited tags.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalImportCompleted : IDomainEventHandler<ProposalImportCompleted>
    {
        private readonly IServiceProvider provider;       

        public OnProposalImportCompleted(IServiceProvider provider)
        {
            this.provider                    = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalImportCompleted @event, IDomainContext context)
        {
            var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();

            // With no tags on the proposal there is nothing to inherit, so no components are
            // created and an empty response is returned.
            if (await taggableComponentRepository.HasTagsAsync(@event.Proposal.Id))
            {
                var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
                var taskRepository = provider.GetService<ITaskRepository>();

                var taggables = await taggableComponentRepository.FindAllByProposalAsync(@event.Proposal.Id);

                var proposalTaggable = taggables.SingleOrDefault(t => t.Type == ComponentType.Proposal);
                // Keyed by Source, the id of the PBS entity each component tracks; two components
                // with the same Source would make ToDictionary throw.
                var pbsTaggables = taggables.Where(t => t.Type == ComponentType.PBS).ToDictionary(t => t.Source);


                // pbs
                var proposalPbs = await pbsRepository.FindAllAsync(@event.Proposal.Id);
                // Only the sizes are compared, so the tree walk is skipped when the proposal has
                // as many PBS nodes as PBS components. The walk starts at parent null, the roots,
                // with the proposal component as container and the proposal's tags as the
                // inherited set.
                var newPbsComponents = pbsTaggables.Count != proposalPbs.Count()
                    ? GetPBSTaggableComponents(null, proposalTaggable.Id, proposalTaggable, proposalPbs, pbsTaggables, proposalTaggable.Tags)
                    : Enumerable.Empty<TaggableComponent>();


                // task
                var taskTaggables = taggables.Where(t => t.Type == ComponentType.Task).ToDictionary(t => t.Source);

                var tasks = await taskRepository.FindAllAsync(@event.Proposal.Id);
                // Must run after the PBS step, because pbsTaggables.Values now includes the
                // components created there, and every task looks up its PBS component in it.
                var taskComponents = taskTaggables.Count != tasks.Count()
                    ? GetTaskTaggableComponents(proposalTaggable.Id, pbsTaggables.Values, tasks, taskTaggables, proposalTaggable)
                    : Enumerable.Empty<TaggableComponent>();


                var newTaggableComponents = new List<TaggableComponent>();
                newTaggableComponents.AddRange(newPbsComponents);
                newTaggableComponents.AddRange(taskComponents);

                // Both the batch and the response hold the new PBS components first, in tree
                // order, then the new task components.
                taggableComponentRepository.CreateBatch(newTaggableComponents);

                return new DomainEventResponse(newTaggableComponents);
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Depth-first over the children of parentId: each child reuses its existing component or
        /// gets a new one, then the method recurses with that child as parent and its component as
        /// container. An existing component with its own tags replaces masterTags for its subtree.
        /// For example, with proposal tags P and a child tagged Q, a grandchild without a component
        /// is created with Q.
        /// </summary>
        private IEnumerable<TaggableComponent> GetPBSTaggableComponents(
                                EntityId parentId,
                                EntityId containerId,
                                TaggableComponent proposalComponent,
                                IEnumerable<ProposalBreakdownStructure> proposalPbs,
                                IDictionary<EntityId, TaggableComponent> pbsTaggables,
                                IEnumerable<TagInfo> masterTags)
        {
            var components = new List<TaggableComponent>();

            foreach (var pbs in proposalPbs.Where(p => p.Parent == parentId))
            {
                // Starts from the inherited set and keeps it unless an existing component has tags
                // of its own.
                var newTaggables = masterTags.ToList();

                TaggableComponent taggable;
                if (pbsTaggables.TryGetValue(pbs.Id, out TaggableComponent existing))
                {
                    taggable = existing;
                    if (taggable.Tags.Any())
                    {
                        newTaggables = taggable.Tags.ToList();
                    }
                }
                else
                {
                    // create component if does not exist
                    taggable = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), pbs.Id, containerId, proposalComponent.Id);
                    // A new component gets the inherited tags and the proposal component's Source
                    // as its origin.
                    taggable.OnTaggableComponentCreated(proposalComponent.Source, newTaggables);

                    // Registering it lets the task step find this PBS component by Source and lets
                    // ResolvePBSTags climb through it.
                    pbsTaggables.Add(taggable.Source, taggable);

                    components.Add(taggable);
                }

                components.AddRange(GetPBSTaggableComponents(pbs.Id, taggable.Id, proposalComponent, proposalPbs, pbsTaggables, newTaggables));
            }

            return components;
        }

        /// <summary>
        /// Creates components only for tasks whose id is not yet in previousTaskTaggables; each new
        /// one is contained by its PBS component and gets that node's resolved tags. resolvedTags
        /// lives for one call, so a later group stops climbing as soon as it reaches a node already
        /// resolved.
        /// </summary>
        private IEnumerable<TaggableComponent> GetTaskTaggableComponents(
                                    EntityId proposalComponentId,
                                    IEnumerable<TaggableComponent> pbsTaggables,
                                    IEnumerable<Task> tasks,
                                    IDictionary<EntityId, TaggableComponent> previousTaskTaggables,
                                    TaggableComponent proposalComponent)
        {
            var taskTaggables = new List<TaggableComponent>();
            var resolvedTags = new Dictionary<EntityId, IEnumerable<TagInfo>>();

            foreach (var taskGroup in tasks.GroupBy(t => t.ProposalBreakdownStructure))
            {
                var taskPbs = pbsTaggables.SingleOrDefault(p => p.Source == taskGroup.Key);
                var pbsTags = resolvedTags.ContainsKey(taskPbs.Source)
                            ? resolvedTags[taskPbs.Source]
                            : ResolvePBSTags(taskPbs.Source, pbsTaggables, proposalComponent, resolvedTags);

                foreach (var task in taskGroup)
                {
                    if (!previousTaskTaggables.ContainsKey(task.Id))
                    {
                        var taskComponent         = TaggableComponent.Factory.CreateTask(EntityId.NextId(), task.Id, taskPbs.Id, proposalComponentId);
                        taskComponent.OnTaggableComponentCreated(taskPbs.Source, pbsTags);

                        taskTaggables.Add(taskComponent);
                    }
                }
            }

            return taskTaggables;
        }

        /// <summary>
        /// Finds the effective tags for a PBS node: its own if it has any, otherwise the first
        /// tagged ancestor's, otherwise the proposal's. The result is cached for the node and for
        /// each node passed on the way. Example: A has no tags and its container B has tags T. A is
        /// recorded as visited, the loop moves to B and B is recorded, the loop stops because B has
        /// tags, tag becomes T, and both A and B are cached as T.
        /// </summary>
        private IEnumerable<TagInfo> ResolvePBSTags(EntityId pbsId, 
                                                    IEnumerable<TaggableComponent> pbsTaggables, 
                                                    TaggableComponent proposalTaggable,
                                                    IDictionary<EntityId, IEnumerable<TagInfo>> pbsTags)
        {
            var visitedList = new List<EntityId>();

            var pbsTaggable = pbsTaggables.FirstOrDefault(p => p.Source == pbsId);

            if (pbsTaggable.Tags.Any())
            {
                var tags = pbsTaggable.Tags;
                pbsTags.Add(pbsId, tags);

                return tags;
            }

            visitedList.Add(pbsId);

            var tag = Enumerable.Empty<TagInfo>();
            // Climbs container links until it reaches a top-level node, whose container is the
            // proposal component, or a node with tags.
            while (pbsTaggable.Container != proposalTaggable.Id && !pbsTaggable.Tags.Any())
            {
                pbsTaggable = pbsTaggables.FirstOrDefault(p => p.Id == pbsTaggable.Container);

                // A cached ancestor ends the climb early with its tags; when the lookup misses,
                // TryGetValue leaves tag null, which is why tag is checked for null below.
                if (pbsTags.TryGetValue(pbsTaggable.Source, out tag))
                    break;

                visitedList.Add(pbsTaggable.Source);
            }

            if (tag == null || !tag.Any())
            {
                // pbsTaggable is now the last node reached, either a tagged ancestor or a
                // top-level node; an untagged top-level node falls back to the proposal's tags.
                if (pbsTaggable.Tags.Any())
                    tag = pbsTaggable.Tags;
                else
                    tag = proposalTaggable.Tags;
            }

            foreach (var id in visitedList)
            {
                pbsTags.Add(id, tag);
            }

            return tag;
        }
    }
}
