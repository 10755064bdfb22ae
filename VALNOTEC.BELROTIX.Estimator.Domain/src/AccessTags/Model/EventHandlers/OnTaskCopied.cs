/*
 * Gives a copied task its own taggable component when the target proposal uses tags. The tags come
 * from the source task, or from the source master when the task has none. The user must hold one
 * of them, and the target master must already cover all of them. An empty tag list on the new
 * component means it inherits the master's tags, so identical sets are cleared. The component is
 * saved and returned in the response as its event recorder.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnTaskCopied : IDomainEventHandler<TaskCopied>
    {
		private readonly IServiceProvider provider;
		public OnTaskCopied(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TaskCopied @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            // Target proposals without tags need no component, so the handler returns an empty
            // response.
            var hasTags = await repository.HasTagsAsync(@event.Target.Proposal);
            if (hasTags)
            {
                var userRepository = provider.GetService<ITaggableUserRepository>();
                var user = await userRepository.FindBySourceAsync(context.UserId);
                // A user with no tags can never satisfy the checks below, so this fails early.
                if (user.Tags.Count() == 0) throw new UserCantAssignTagsException();
                var taskComponent = await repository.FindBySourceAsync(@event.Source.Id, ComponentType.Task);
                var sourceTags = taskComponent.Tags.ToList();
                if (sourceTags.Count == 0)
                {
                    var masterComponent = await repository.GetTaskMaster(@event.Source.Proposal, @event.Source.ProposalBreakdownStructure);
                    sourceTags = masterComponent.Tags.ToList();
                }
                // The user needs at least one of the source tags, not all of them.
                if (!user.HasAny(sourceTags.Select(t => t.Tag))) throw new UserCantAssignTagsException();
                var targetMasterComponent = await repository.GetTaskMaster(@event.Target.Proposal, @event.Target.ProposalBreakdownStructure);
                // Example: source {A,B} with target master {A} leaves {B}, so the copy is refused.
                var notInParent = sourceTags.Except(targetMasterComponent.Tags);
                if (notInParent.Any()) throw new CopyNotSupportedByTagsException();
                // Example: source {A} with target master {A} clears the list, and the new task
                // inherits {A}.
                if (targetMasterComponent.HasSameTags(sourceTags))
                    sourceTags.Clear();
                TaggableComponent proposalComponent;
                TaggableComponent pbsComponent;
                // The master is either the proposal component or a PBS component. When it is the
                // target PBS itself it is reused; otherwise the PBS component is looked up by
                // source id.
                if (targetMasterComponent.Type == ComponentType.Proposal)
                {
                    proposalComponent = targetMasterComponent;
                    pbsComponent = await repository.FindBySourceAsync(@event.Target.ProposalBreakdownStructure, ComponentType.PBS);
                }
                else
                {
                    proposalComponent = await repository.FindBySourceAsync(@event.Target.Proposal, ComponentType.Proposal);
                    if (targetMasterComponent.Source == @event.Target.ProposalBreakdownStructure)
                    {
                        pbsComponent = targetMasterComponent;
                    }
                    else
                    {
                        pbsComponent = await repository.FindBySourceAsync(@event.Target.ProposalBreakdownStructure, ComponentType.PBS);
                    }
                }
                // The new component gets a fresh id and is linked to the copied task, its PBS
                // component and its proposal component.
                var newComponent = TaggableComponent.Factory.CreateTask(EntityId.NextId(), @event.Target.Id, pbsComponent.Id, proposalComponent.Id, sourceTags);
                // When the task inherits, the master's tags are passed instead, so the creation
                // step receives the tags that actually apply.
                newComponent.OnTaggableComponentCreated(@event.Target.ProposalBreakdownStructure, newComponent.Tags.Any() ? newComponent.Tags : targetMasterComponent.Tags);
                repository.Create(newComponent);
                return new DomainEventResponse((IDomainEventRecorder)newComponent);
            }
            return DomainEventResponse.Empty;
        }
    }
}
