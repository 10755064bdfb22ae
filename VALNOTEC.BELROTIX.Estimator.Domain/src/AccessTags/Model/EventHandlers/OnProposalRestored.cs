/*
 * Rebuilds the access-tag components of a restored proposal from scratch when the acting user has
 * tags. HandleAsync creates a proposal component carrying the user's tags, then one PBS component
 * per PBS node and one task component per task. It writes them all in one batch, with the proposal
 * component first. It does not read any existing components and calls OnTaggableComponentCreated
 * on none of the new ones.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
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
    public sealed class OnProposalRestored : IDomainEventHandler<ProposalRestored>
    {
        private readonly IServiceProvider provider;       

        public OnProposalRestored(IServiceProvider provider)
        {
            this.provider                    = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalRestored @event, IDomainContext context)
        {
            var userId = context.UserId;
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();

            // The check is made on the user, not the proposal: a user without tags gets no
            // components at all.
            if (await taggableUserRepository.HasTagsAsync(userId))
            {
                var user = await taggableUserRepository.FindBySourceAsync(userId);

                var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();

                // create proposal tag
                var taggableProposal = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), @event.Proposal.Id, user.Tags);

                // create tag for pbs
                var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
                var taskRepository = provider.GetService<ITaskRepository>();

                var proposalPBS     = await pbsRepository.FindAllAsync(@event.Proposal.Id);
                var proposalTasks   = await taskRepository.FindAllAsync(@event.Proposal.Id);

                // Roots are PBS nodes with a null parent. Top-level PBS components get the
                // proposal component as container, and the proposal component id is passed
                // unchanged to every level.
                var pbsComponents   = GetPBSTaggableComponents(null, taggableProposal.Id, taggableProposal.Id, proposalPBS);
                // Needs the finished PBS component list, because each task's container is looked
                // up in it by the PBS entity id.
                var taskComponents  = GetTaskTaggableComponents(taggableProposal.Id, pbsComponents, proposalTasks);

                var newTaggableComponents = new List<TaggableComponent>();
                newTaggableComponents.Add(taggableProposal);
                newTaggableComponents.AddRange(pbsComponents);
                newTaggableComponents.AddRange(taskComponents);

                taggableComponentRepository.CreateBatch(newTaggableComponents);

                return new DomainEventResponse(newTaggableComponents);

            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Depth-first: each node's component is added before its children's, so a parent always
        /// comes before its descendants in the result. Each level of recursion scans the whole PBS
        /// list for children of the current node.
        /// </summary>
        private IEnumerable<TaggableComponent> GetPBSTaggableComponents(
                        EntityId                                parentId, 
                        EntityId                                containerId,
                        EntityId                                proposalComponentId,
                        IEnumerable<ProposalBreakdownStructure> proposalPbs)
        {
            var components = new List<TaggableComponent>();

            foreach (var pbs in proposalPbs.Where(p => p.Parent == parentId))
            {
                var taggablePBS = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), pbs.Id, containerId, proposalComponentId);
                components.Add(taggablePBS);

                components.AddRange(GetPBSTaggableComponents(pbs.Id, taggablePBS.Id, proposalComponentId, proposalPbs));
            }

            return components;
        }

        /// <summary>
        /// Groups tasks by PBS id so that the PBS component is looked up once per group; each task
        /// component is contained by that PBS component.
        /// </summary>
        private IEnumerable<TaggableComponent> GetTaskTaggableComponents(
                        EntityId                                proposalComponentId,
                        IEnumerable<TaggableComponent>          pbsTaggables,
                        IEnumerable<Task>                       tasks)
        {
            var taskTaggables = new List<TaggableComponent>();

            foreach (var taskGroup in tasks.GroupBy(t => t.ProposalBreakdownStructure))
            {
                var taskPbs = pbsTaggables.SingleOrDefault(p => p.Source == taskGroup.Key);

                foreach (var task in taskGroup)
                {
                    taskTaggables.Add(TaggableComponent.Factory.CreateTask(EntityId.NextId(), task.Id, taskPbs.Id, proposalComponentId));
                }
            }

            return taskTaggables;
        }
    }
}
