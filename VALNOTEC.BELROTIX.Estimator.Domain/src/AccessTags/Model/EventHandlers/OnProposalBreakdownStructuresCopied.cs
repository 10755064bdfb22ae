/*
 * Creates tagged components for copied breakdown-structure elements and their tasks after a copy
 * inside a proposal that already has tags. HandleAsync checks the copy and the acting user first.
 * GetNewPBSTaggables then walks the copied element tree through the recursive
 * ResolveNewPBSTaggables, which records each new element's effective tags in a shared dictionary
 * keyed by its new id. GetNewTaskTaggables reads that dictionary, so it must run after the element
 * step. All new components are stored in one batch and returned.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructuresCopied : IDomainEventHandler<ProposalBreakdownStructuresCopied>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructuresCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructuresCopied @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            // The repository query is skipped when no breakdown-structure elements were copied, so
            // a copy of tasks alone yields an empty response.
            var hasTags = @event.CopiedResults.Any(c => c.ResultType == CopyResultType.PBS);
            if (hasTags)
            {
                hasTags = await repository.HasTagsAsync(@event.Proposal);
            }
            if (hasTags)
            {
                var registeredUser = await provider.GetService<ITaggableUserRepository>().FindBySourceAsync(context.UserId);
                // A user without tags is refused here, and the exception is thrown before any
                // component is built or stored.
                if (registeredUser.Tags.Count() == 0)
                {
                    throw new UserCantAssignTagsException();
                }
                var pbsTagsDictionary = new Dictionary<EntityId, IEnumerable<TagInfo>>();
                // The element step fills the dictionary and the task step reads it to find each
                // task's parent tags, which fixes this call order.
                var newPBSTaggables = await GetNewPBSTaggables(@event, repository, pbsTagsDictionary);
                var newTaskTaggables = await GetNewTaskTaggables(@event, newPBSTaggables, repository, pbsTagsDictionary);
                var newTaggableComponents = new List<TaggableComponent>();
                newTaggableComponents.AddRange(newPBSTaggables);
                newTaggableComponents.AddRange(newTaskTaggables);
                repository.CreateBatch(newTaggableComponents);
                return new DomainEventResponse(newTaggableComponents);
            }
            return DomainEventResponse.Empty;
        }

        private async Task<IEnumerable<TaggableComponent>> GetNewPBSTaggables(ProposalBreakdownStructuresCopied @event, ITaggableComponentRepository repository, IDictionary<EntityId, IEnumerable<TagInfo>> pbsTagsDictionary)
        {
            var pbsCopies = @event.CopiedResults.Where(c => c.ResultType == CopyResultType.PBS).ToList();
            // The top of the copied subtree is a copy with no parent on either side. Failing that,
            // it is the first copy whose new parent is not itself a new id. For example, with a1
            // under X and b1 under a1, X is not a new id, so a1 is the top.
            var topCopiedPBS = pbsCopies.FirstOrDefault(c => !c.NewParentId.HasValue || !c.OldParentId.HasValue);
            if (topCopiedPBS == null)
            {
                var copiesNewIds = pbsCopies.Select(c => c.NewId).ToList();
                topCopiedPBS = pbsCopies.FirstOrDefault(c => !copiesNewIds.Contains(c.NewParentId.Value));
            }

            // The new components go under the proposal component when the top element landed at
            // root level. Otherwise they go under the existing component of the top element's new
            // parent.
            var targetContainerComponent = topCopiedPBS.NewParentId is null
                ? await repository.FindBySourceAsync(@event.Proposal, ComponentType.Proposal)
                : await repository.FindBySourceAsync((EntityId)topCopiedPBS.NewParentId.Value, ComponentType.PBS);

            TaggableComponent newContainerComponent;
            if (targetContainerComponent.Type == ComponentType.Proposal)
            {
                newContainerComponent = targetContainerComponent;
            }
            else
            {
                newContainerComponent = await repository.FindBySourceAsync(@event.Proposal, ComponentType.Proposal);
            }

            var sourceComponents = await repository.FindManyBySourceAsync(pbsCopies.Select(c => new EntityId(c.OldId)), ComponentType.PBS);
            // The fallback tags come from the proposal component when the old top element was at
            // root level. Otherwise they come from the component GetPBSMaster returns for the old
            // top element.
            var sourceMaster = topCopiedPBS.OldParentId is null
                ? newContainerComponent
                : await repository.GetPBSMaster(@event.Proposal, (EntityId)topCopiedPBS.OldId);

            // The walk starts at the top copy's new parent, so the top copy and its siblings form
            // the first level. A null parent selects the copies placed at root level.
            var newPBSTaggables = ResolveNewPBSTaggables(newContainerComponent, topCopiedPBS.NewParentId.HasValue ? (EntityId)topCopiedPBS.NewParentId.Value : null, targetContainerComponent.Id, pbsCopies, sourceComponents, sourceMaster.Tags, pbsTagsDictionary);

            TaggableComponent containerMasterComponent;
            // These are the tags the top element meets at its new place: the target container's
            // own tags, or, when it has none, those of the component GetPBSMaster returns for it.
            if (targetContainerComponent.Tags.Any())
            {
                containerMasterComponent = targetContainerComponent;
            }
            else
            {
                containerMasterComponent = await repository.GetPBSMaster(@event.Proposal, targetContainerComponent.Source);
            }

            var mainNewPBSTaggable = newPBSTaggables.FirstOrDefault(t => (Guid)t.Source == topCopiedPBS.NewId);

            // An untagged top element first receives the source master's tags. It is then cleared
            // when those tags equal the container master's, so it keeps tags only where they
            // differ.
            if (mainNewPBSTaggable.Tags.Count() == 0)
            {
                foreach (var tag in sourceMaster.Tags)
                {
                    mainNewPBSTaggable.Add(tag.Tag);
                }
            }

            if (containerMasterComponent.HasSameTags(mainNewPBSTaggable.Tags))
            {
                mainNewPBSTaggable.Clear();
            }

            return newPBSTaggables;
        }

        private IEnumerable<TaggableComponent> ResolveNewPBSTaggables(TaggableComponent proposalTaggable, EntityId parentId, EntityId newContainer, IEnumerable<CopyResult> pbsCopies, IEnumerable<TaggableComponent> sourceComponents, IEnumerable<TagInfo> masterTags, IDictionary<EntityId, IEnumerable<TagInfo>> pbsTagsDictionary)
        {
            var newPBSTaggables = new List<TaggableComponent>();
            // Only the copies directly under parentId are taken. Deeper ones are reached through
            // the recursive call, so each reached copy is handled once.
            var copies = pbsCopies.Where(c => c.NewParentId == parentId?.Value);
            foreach (var copy in copies)
            {
                var pbsComponent = sourceComponents.FirstOrDefault(t => (Guid)t.Source == copy.OldId);
                // A copy's effective tags are the old component's own tags or, if it has none, the
                // tags passed down from the level above.
                var tags = pbsComponent.Tags.Any() ? pbsComponent.Tags : masterTags;
                // The component stores only the old component's own tags, while the creation event
                // and the dictionary get the effective ones. Add throws if a new id occurs twice.
                var taggable = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), (EntityId)copy.NewId, newContainer, proposalTaggable.Id, pbsComponent.Tags);
                taggable.OnTaggableComponentCreated(proposalTaggable.Source, tags);
                pbsTagsDictionary.Add(taggable.Source, tags);
                newPBSTaggables.Add(taggable);
                // The recursion walks children under this copy's new id and component, passing its
                // effective tags down. For a1 under X with child b1, the call for X builds a1 and
                // then recurses with a1 to build b1 inside a1's component.
                newPBSTaggables.AddRange(ResolveNewPBSTaggables(proposalTaggable, (EntityId)copy.NewId, taggable.Id, pbsCopies, sourceComponents, tags, pbsTagsDictionary));
            }
            return newPBSTaggables;
        }

        private async Task<IEnumerable<TaggableComponent>> GetNewTaskTaggables(ProposalBreakdownStructuresCopied @event, IEnumerable<TaggableComponent> newPBSTaggables, ITaggableComponentRepository repository, IDictionary<EntityId, IEnumerable<TagInfo>> pbsTagsDictionary)
        {
            var taskCopies = @event.CopiedResults.Where(c => c.ResultType == CopyResultType.Task).ToList();
            var taskComponents = await repository.FindManyBySourceAsync(taskCopies.Select(c => new EntityId(c.OldId)), ComponentType.Task);

            var newTaskTaggables = new List<TaggableComponent>();
            // Each task's new parent must be one of the elements copied in this event, because
            // both its component and its dictionary entry come from the element step.
            var taskCopiesGrouped = taskCopies.GroupBy(c => c.NewParentId);
            foreach (var copy in taskCopiesGrouped)
            {
                var pbsTaggable = newPBSTaggables.FirstOrDefault(t => (Guid?)(Guid)t.Source == copy.Key);
                var tags = pbsTagsDictionary[pbsTaggable.Source];
                foreach (var taskcopied in copy)
                {
                    var taskComponent = taskComponents.FirstOrDefault(t => (Guid)t.Source == taskcopied.OldId);
                    var taskTaggable = TaggableComponent.Factory.CreateTask(EntityId.NextId(), (EntityId)taskcopied.NewId, pbsTaggable.Id, pbsTaggable.Proposal, taskComponent.Tags);
                    // A task keeps its old own tags. When it has none, its creation event gets the
                    // parent element's effective tags instead.
                    taskTaggable.OnTaggableComponentCreated(pbsTaggable.Source, taskTaggable.Tags.Any() ? taskTaggable.Tags : tags);
                    newTaskTaggables.Add(taskTaggable);
                }
            }

            return newTaskTaggables;
        }
    }
}
