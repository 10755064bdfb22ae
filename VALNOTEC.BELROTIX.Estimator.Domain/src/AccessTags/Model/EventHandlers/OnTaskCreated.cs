/*
 * Creates a taggable component for a newly created task when its proposal uses tags. The task gets
 * the tags that its master component and the user share, and the user must share at least one. If
 * that shared set equals the master's tags, the list is cleared so the task inherits them.
 * Proposal and PBS components are then resolved, and the new component is saved and returned as
 * the event recorder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnTaskCreated : IDomainEventHandler<TaskCreated>
    {
		private readonly IServiceProvider provider;
		public OnTaskCreated(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(TaskCreated @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            var hasTags = await repository.HasTagsAsync(@event.Task.Proposal);
            if (hasTags)
            {
                var userRepository = provider.GetService<ITaggableUserRepository>();
                var user = await userRepository.FindBySourceAsync(context.UserId);
                if (user.Tags.Count() == 0) throw new UserCantAssignTagsException();
                var masterComponent = await repository.GetTaskMaster(@event.Task.Proposal, @event.Task.ProposalBreakdownStructure);
                // Example: master {A,B} and user {B,C} give {B}, which is kept as the task's own
                // tags. User {A,B,C} gives {A,B}, which matches the master and is cleared at the
                // next check.
                var assignedTags = masterComponent.Tags.Intersect(user.Tags).ToList();
                if (assignedTags.Count == 0)
                    throw new UserCantAssignTagsException();
                if (masterComponent.HasSameTags(assignedTags))
                    assignedTags.Clear();
                TaggableComponent proposalComponent;
                TaggableComponent pbsComponent;
                // This follows the same resolution as for copied tasks: the master is reused for
                // whichever role it fills, and the other components are looked up by source id.
                if (masterComponent.Type == ComponentType.Proposal)
                {
                    proposalComponent = masterComponent;
                    pbsComponent = await repository.FindBySourceAsync(@event.Task.ProposalBreakdownStructure, ComponentType.PBS);
                }
                else
                {
                    proposalComponent = await repository.FindBySourceAsync(@event.Task.Proposal, ComponentType.Proposal);
                    if (masterComponent.Source == @event.Task.ProposalBreakdownStructure)
                    {
                        pbsComponent = masterComponent;
                    }
                    else
                    {
                        pbsComponent = await repository.FindBySourceAsync(@event.Task.ProposalBreakdownStructure, ComponentType.PBS);
                    }
                }
                var newComponent = TaggableComponent.Factory.CreateTask(EntityId.NextId(), @event.Task.Id, pbsComponent.Id, proposalComponent.Id, assignedTags);
                // Passes the master's tags when the task inherits, so the creation step sees the
                // tags that actually apply.
                newComponent.OnTaggableComponentCreated(@event.Task.ProposalBreakdownStructure, newComponent.Tags.Any() ? newComponent.Tags : masterComponent.Tags);
                repository.Create(newComponent);
                return new DomainEventResponse((IDomainEventRecorder)newComponent);
            }
            return DomainEventResponse.Empty;
        }
    }
}
