/*
 * When a full proposal import completes and the importing user has tags, this builds access-tag
 * components that mirror the imported proposal. It creates one component for the proposal, one for
 * each breakdown structure node nested under its parent node's component, and one for each task
 * attached to its node's component. All of them are saved in a single batch and returned in the
 * response. A user without tags gets an empty response and nothing is created. Repositories are
 * resolved from the service provider on every call.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnFullProposalImportCompleted : IDomainEventHandler<FullProposalImportCompleted>
    {
        readonly IServiceProvider provider;
        
        public OnFullProposalImportCompleted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(FullProposalImportCompleted @event, IDomainContext context)
        {
            var userId = context.UserId;
            var userRepository = provider.GetService<ITaggableUserRepository>();

            // Components are created only when the importing user has tags.
            if (await userRepository.HasTagsAsync(userId))
            {
                var user = await userRepository.FindBySourceAsync(userId);
                var componentRepository = provider.GetService<ITaggableComponentRepository>();
                // Only the proposal component receives the user's tags here. No tags are passed
                // when the PBS and task components are created below.
                var taggableProposal = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), @event.Proposal.Id, user.Tags);

                var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
                var taskRepository = provider.GetService<ITaskRepository>();
                var proposalPBS = await pbsRepository.FindAllAsync(@event.Proposal.Id, null);
                var tasks = await taskRepository.FindAllAsync(@event.Proposal.Id);

                // Passing null as the parent selects the root nodes, those whose Parent is null.
                // The proposal component's id serves as both the first container and the proposal
                // component for every node.
                var taggables = GetPBSTaggableComponents(null, taggableProposal.Id, taggableProposal.Id, proposalPBS);
                var tTaggables = GetTaskTaggableComponents(taggableProposal.Id, taggables, tasks);
                // The batch order is the proposal component first, then PBS components in
                // depth-first order, then task components.
                var collection = new List<TaggableComponent>();
                collection.Add(taggableProposal);
                collection.AddRange(taggables);
                collection.AddRange(tTaggables);

                componentRepository.CreateBatch(collection);

                return new DomainEventResponse(collection);
            }
            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// This is a recursive depth-first walk. For each node whose Parent equals parentId, it
        /// creates a component held by containerId, then recurses with that node's id as the parent
        /// and the new component's id as the container. For example, root A with child B yields A
        /// (container is the proposal component) and then B (container is A's component). Each call
        /// scans the whole list, and nodes whose parent chain never reaches null are never visited.
        /// </summary>
        IEnumerable<TaggableComponent> GetPBSTaggableComponents(
            EntityId parentId, 
            EntityId containerId, 
            EntityId proposalComponentId, 
            IEnumerable<ProposalBreakdownStructure> proposalPbs)
        {
            var components = new List<TaggableComponent>();
            foreach (var pbs in proposalPbs.Where(p => p.Parent == parentId))
            {
                var component = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), pbs.Id, containerId, proposalComponentId);

                components.Add(component);
                components.AddRange(GetPBSTaggableComponents(pbs.Id, component.Id, proposalComponentId, proposalPbs));
            }
            return components;
        }

        /// <summary>
        /// Tasks are grouped by their breakdown structure id, and each group is matched to the PBS
        /// component whose Source is that id. SingleOrDefault throws if two components share that
        /// Source. If none matches, pbsTaggable is null and reading its Id throws.
        /// </summary>
        IEnumerable<TaggableComponent> GetTaskTaggableComponents(
            EntityId proposalComponentId, 
            IEnumerable<TaggableComponent> pbsTaggables, 
            IEnumerable<ProposalManagement.Model.Task> tasks)
        {
            var taskTaggables = new List<TaggableComponent>();
            foreach(var taskGroup in tasks.GroupBy(t => t.ProposalBreakdownStructure))
            {
                var pbsTaggable = pbsTaggables.SingleOrDefault(p => p.Source == taskGroup.Key);
                foreach(var task in taskGroup)
                {
                    taskTaggables.Add(TaggableComponent.Factory.CreateTask(EntityId.NextId(), task.Id, pbsTaggable.Id, proposalComponentId));
                }
            }
            return taskTaggables;
        }
    }
}
