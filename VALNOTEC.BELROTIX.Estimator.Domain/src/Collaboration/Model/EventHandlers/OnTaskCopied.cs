/*
 * Builds the activity feed for a task copied from another task and stores it through the task
 * activity repository. The workflow of the target's proposal decides who follows the feed. For a
 * task-linked workflow, each workflow step contributes its assigned users. Those users come from
 * the source task's override for that step when one exists, or otherwise from the step itself.
 * They are looked up as users, and the current user is then added. For any other link type, the
 * current user is the only follower.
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
    public sealed class OnTaskCopied : DomainEventHandlerBase, IDomainEventHandler<TaskCopied>
    {
        public OnTaskCopied(IServiceProvider provider)
            : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskCopied @event, IDomainContext context)
        {
            var currentUser = context.GetDomainContext().User;
            var followers = new List<Follower>();

            var workflow = await Provider
                        .GetService<IWorkflowRepository>()
                        .FindByProposalAsync(@event.Target.Proposal);

            // Step assignments decide the followers only for workflows linked to tasks. Any other link
            // type gets just the current user.
            if(workflow.LinkType == WorkflowLinkType.Task)
            {
                // Overrides are read for the source task's id, not the target's, so the copy
                // starts with the source task's per-step assignments.
                followers.AddRange(await GetFollowers(@event.Source.Id, workflow.Id, currentUser));
            }
            else
            {
                 followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            var repository = Provider.GetService<ITaskActivityRepository>();

            // CopyFrom receives both the source and the target task, along with the follower list
            // built above.
            var activityFeed = TaskActivityFeed.Factory.CopyFrom(
                EntityId.NextId(),
                @event.Source,
                @event.Target,
                followers
            );

            repository.Create(activityFeed);

            return GetResponse(activityFeed);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(EntityId sourceTaskId, EntityId workflowId, User currentUser)
        {
            var steps = await Provider
                        .GetService<IWorkflowStepRepository>()
                        .FindAllAsync(workflowId);

            // Keying the overrides by step makes ToDictionary throw ArgumentException if two
            // overrides for this source name the same step.
            var stepsOverrides = (await Provider
                        .GetService<IWorkflowStepOverrideRepository>()
                        .FindAllBySourceAsync(sourceTaskId, WorkflowLinkType.Task)).ToDictionary(s => s.Step);

            return await GetNewFollowers(steps, stepsOverrides, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, IDictionary<EntityId, WorkflowStepOverride> stepsOverrides, User currentUser)
        {
            var associatedUsers = new List<AssociatedUser>();

            foreach(var step in steps)
            {
                // An override whose AssociatedUsers is null falls back to the step's own users. A
                // non-null empty list replaces them, so that step contributes nobody. For example,
                // if step S1 lists [A, B] and its override lists [], S1 adds no users.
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

            // Distinct removes repeated entries using AssociatedUser's own equality, which decides
            // whether a user listed on two steps is looked up once or twice.
            foreach (var associatedUser in associatedUsers.Distinct())
            {
                // A user that cannot be found is skipped.
                var user = await userRepository.FindByIdAsync(associatedUser.User);

                if (user == null)
                {
                    continue;
                }

                followers.Add(new Follower(user.Id, user.Name));
            }

            // The current user is always a follower but never appears twice. If the steps give A
            // and B and the current user is C, the result is [A, B, C]. If the current user is A,
            // it stays [A, B].
            if(!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            return followers;
        }
    }
}
