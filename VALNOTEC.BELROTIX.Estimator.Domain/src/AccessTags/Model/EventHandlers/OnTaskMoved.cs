/*
 * Re-homes a moved task's taggable component when its proposal uses tags. A task that inherited
 * its tags first receives explicit copies of its old master's tags, so the move does not change
 * them unnoticed. After checking that the user holds one of those tags, the handler compares them
 * with the target PBS's effective tags. If they are equal it clears them, so the task inherits
 * again.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnTaskMoved : IDomainEventHandler<TaskMoved>
    {
		private readonly IServiceProvider provider;
		public OnTaskMoved(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TaskMoved @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            var hasTags = await repository.HasTagsAsync(@event.Task.Proposal);
            if (hasTags)
            {
                var userRepository = provider.GetService<ITaggableUserRepository>();
                var user = await userRepository.FindBySourceAsync(context.UserId);
                if (user.Tags.Count() == 0) throw new UserCantAssignTagsException();
                var taskComponent = await repository.FindBySourceAsync(@event.Task.Id, ComponentType.Task);
                // Without this copy, an inheriting task would take on the new PBS's tags once its
                // container changes.
                if (taskComponent.Tags.Count() == 0)
                {
                    var previousMaster = await repository.GetTaskMaster(@event.Task.Proposal, @event.PreviousPBS);
                    foreach (var tag in previousMaster.Tags)
                        taskComponent.Add(tag.Tag);
                }
                if (!user.HasAny(taskComponent.Tags.Select(t => t.Tag))) throw new UserCantAssignTagsException();
                var targetPBS = await repository.FindBySourceAsync(@event.TargetPBS, ComponentType.PBS);
                // Starts from the target PBS component itself and falls back to GetPBSMaster when
                // that component has no tags of its own.
                var targetTags = targetPBS;
                if (targetTags.Tags.Count() == 0)
                    targetTags = await repository.GetPBSMaster(@event.Task.Proposal, @event.TargetPBS);
                // Example: task {A} moved to target PBS {A} is cleared and inherits; task {A}
                // moved to target {B} keeps {A}.
                if (targetTags.HasSameTags(taskComponent.Tags))
                    taskComponent.Clear();
                // The container is the target PBS component, even when the compared tags came from
                // the master fallback.
                taskComponent.UpdateContainer(targetPBS.Id);
                repository.Update(taskComponent);
                return new DomainEventResponse((IDomainEventRecorder)taskComponent);
            }
            return DomainEventResponse.Empty;
        }
    }
}
