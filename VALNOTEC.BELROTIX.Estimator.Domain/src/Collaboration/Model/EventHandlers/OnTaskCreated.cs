/*
 * Creates the activity feed for a newly created task and stores it through the task activity
 * repository. The workflow attached to the task's proposal decides the followers. For a
 * task-linked workflow, followers come from each workflow step's assigned users, taken from the
 * new task's override for that step when present. These are resolved to existing users, and the
 * current user is added. For any other link type, only the current user follows. The same follower
 * logic appears in the task-copy handler, so a change to one usually belongs in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnTaskCreated : DomainEventHandlerBase, IDomainEventHandler<TaskCreated>
    {
        public OnTaskCreated(IServiceProvider provider)
            : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskCreated @event, IDomainContext context)
        {
            var currentUser = context.GetDomainContext().User;
            var followers = new List<Follower>();

            var workflow = await Provider
                        .GetService<IWorkflowRepository>()
                        .FindByProposalAsync(@event.Task.Proposal);

            // Step assignments decide the followers only for workflows linked to tasks. Any other link
            // type gets just the current user.
            if(workflow.LinkType == WorkflowLinkType.Task)
            {
                // Overrides are looked up by the new task's own id. A task that is just being
                // created may have none yet, in which case every step's default users apply.
                followers.AddRange(await GetFollowers(@event.Task.Id, workflow.Id, currentUser));
            }
            else
            {
                 followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            var repository = Provider.GetService<ITaskActivityRepository>();

            // The feed receives a newly generated id and is tied to the created task.
            var activityFeed = TaskActivityFeed.Factory.Create(
                EntityId.NextId(),
                @event.Task,
                followers
            );

            repository.Create(activityFeed);

            return GetResponse(activityFeed);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(EntityId taskId, EntityId workflowId, User currentUser)
        {
            var steps = await Provider
                        .GetService<IWorkflowStepRepository>()
                        .FindAllAsync(workflowId);

            var stepsOverrides = (await Provider
                        .GetService<IWorkflowStepOverrideRepository>()
                        .FindAllBySourceAsync(taskId, WorkflowLinkType.Task)).ToDictionary(s => s.Step);

            return await GetNewFollowers(steps, stepsOverrides, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, IDictionary<EntityId, WorkflowStepOverride> stepsOverrides, User currentUser)
        {
            var associatedUsers = new List<AssociatedUser>();

            foreach(var step in steps)
            {
                // A null override user list means the step's users are used instead. An empty,
                // non-null list is taken as is and adds no one for that step.
                if(stepsOverrides.TryGetValue(step.Id, out var stepOverride) && stepOverride.AssociatedUsers != null)
                {
                    associatedUsers.AddRange(stepOverride.AssociatedUsers);
                }
                else
                {
                    associatedUsers.AddRange(step.AssociatedUsers);
                }
            }

            var userRepository = Provider.GetService<IUserRepository>();

            var followers = new List<Follower>();

            // Repeats are dropped according to AssociatedUser's equality before any lookup
            // happens.
            foreach (var associatedUser in associatedUsers.Distinct())
            {
                // Users who no longer exist are skipped.
                var user = await userRepository.FindByIdAsync(associatedUser.User);

                if(user == null)
                {
                    continue;
                }

                followers.Add(new Follower(user.Id, user.Name));
            }

            // This guarantees at least one follower, the current user, even when no step names
            // anyone or every named user is missing. For example, steps naming only deleted users
            // give [current user].
            if(!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            return followers;
        }
    }
}
