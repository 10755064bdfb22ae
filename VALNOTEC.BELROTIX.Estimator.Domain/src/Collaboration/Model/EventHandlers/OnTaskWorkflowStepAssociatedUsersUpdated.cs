/*
 * Adds the users newly attached to a workflow step as followers of the proposal's task activity
 * feeds. HandleAsync compares the step's current users with the event's previous set and loads the
 * step's workflow to check that it is linked to tasks. It then resolves the new users into
 * followers and merges them into each feed of the proposal, except feeds whose source has a Task
 * override for this step that carries its own users. Feeds that gain a follower are updated, and
 * the response lists every feed considered.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// When a workflow step gains users, adds those users as followers on the proposal's task
    /// feeds, but only for a workflow linked to tasks.
    /// </summary>
    public sealed class OnTaskWorkflowStepAssociatedUsersUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowStepAssociatedUsersUpdated>
    {
        public OnTaskWorkflowStepAssociatedUsersUpdated(IServiceProvider provider) : base(provider)
        { }

        public async Task<DomainEventResponse> HandleAsync(WorkflowStepAssociatedUsersUpdated @event, IDomainContext context)
        {
            // Except yields users present now but absent before, so removed users are ignored. The
            // deferred query is evaluated again when it is passed to GetFollowers.
            var newAssociatedUsers = @event.WorkflowStep.AssociatedUsers.Except(@event.Previous);
            if (newAssociatedUsers.Any())
            {
                var workflow = await Provider.GetService<IWorkflowRepository>().FindByIdAsync(@event.WorkflowStep.Workflow);
                if (workflow.LinkType == WorkflowLinkType.Task)
                {
                    var newFollowers = await GetFollowers(newAssociatedUsers);
                    var ssteps = await Provider.GetService<IWorkflowStepOverrideRepository>()
                        .FindAllByStepAsync(@event.WorkflowStep.Id,  WorkflowLinkType.Task);
                    // Sources of task-level overrides that define their own users for this step;
                    // an override with an empty user list does not exclude its task.
                    var taskSkipList = ssteps.Where(s => s.AssociatedUsers.Any()).Select(s => s.Source).ToList();
                    var feedRepository = Provider.GetService<ITaskActivityRepository>();
                    // Example: with feeds from tasks T1, T2 and T3 and a user-bearing override on
                    // T2, only T1 and T3 receive the new followers.
                    var feeds = (await feedRepository.FindByProposalAsync(workflow.Proposal)).Where(f => !taskSkipList.Contains(f.Source)).ToList();
                    foreach (var feed in feeds)
                    {
                        var isUpdated = false;
                        foreach (var newFollower in newFollowers)
                        {
                            if (!feed.HasFollower(newFollower))
                            {
                                feed.Add(newFollower);
                                isUpdated = true;
                            }
                        }
                        if (isUpdated)
                        {
                            feedRepository.Update(feed);
                        }
                    }
                    return new DomainEventResponse(feeds);
                }
            }
            // Reached when no users were added or the workflow is not task-linked, and nothing is
            // written.
            return DomainEventResponse.Empty;
        }

        private async Task<IEnumerable<Follower>> GetFollowers(IEnumerable<AssociatedUser> associatedUsers)
        {
            var repository = Provider.GetService<IUserRepository>();
            var followers = new List<Follower>();
            foreach (var associatedUser in associatedUsers)
            {
                var user = await repository.FindByIdAsync(associatedUser.User);
                // A missing user throws UserNotFoundException before any feed is changed, because
                // followers are resolved ahead of the feed loop.
                if (user == null)
                {
                    throw new UserNotFoundException(associatedUser.User);
                }
                followers.Add(new Follower(user.Id, user.Name));
            }
            return followers;
        }
    }
}
