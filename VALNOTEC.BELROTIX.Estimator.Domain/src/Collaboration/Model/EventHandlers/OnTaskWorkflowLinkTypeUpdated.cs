/*
 * Reacts to a change in a workflow's link type by merging the workflow's step users into the
 * follower lists of the proposal's task activity feeds. HandleAsync does nothing for any link type
 * other than Task. Otherwise GetNewFollowers gathers the distinct associated users across all
 * steps and GetFollowers resolves each into a Follower, and each feed of the proposal receives the
 * ones it lacks. Only feeds that actually changed are written back, yet the response carries every
 * feed found.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// When a workflow switches to Task, adds every step user as a follower on each existing
    /// task feed of that proposal.
    /// </summary>
    public sealed class OnTaskWorkflowLinkTypeUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowLinkTypeUpdated>
    {
        public OnTaskWorkflowLinkTypeUpdated(IServiceProvider provider) : base(provider)
        { }

        public async Task<DomainEventResponse> HandleAsync(WorkflowLinkTypeUpdated @event, IDomainContext context)
        {
            if (@event.Workflow.LinkType == WorkflowLinkType.Task)
            {
                // The follower list is built once and reused for every feed, so each user is
                // looked up a single time however many feeds the proposal has.
                var newFollowers = await GetNewFollowers(@event.Workflow.Id);
                var taskFeedRepository = Provider.GetService<ITaskActivityRepository>();
                var feeds = await taskFeedRepository.FindByProposalAsync(@event.Workflow.Proposal);
                foreach (var feed in feeds)
                {
                    // Tracks whether this feed gained anyone, so a feed that already has all step
                    // users is not rewritten.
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
                        taskFeedRepository.Update(feed);
                    }
                }
                return new DomainEventResponse(feeds);
            }
            // Non-Task link types fall through to an empty response with no repository writes.
            return DomainEventResponse.Empty;
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(EntityId workflow)
        {
            var stepRepository = Provider.GetService<IWorkflowStepRepository>();
            var steps = await stepRepository.FindAllAsync(workflow);
            var associatedUsers = (from s in steps
                                   from au in s.AssociatedUsers
                                   select au).Distinct().ToList();
            return await GetFollowers(associatedUsers);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(IEnumerable<AssociatedUser> associatedUsers)
        {
            var repository = Provider.GetService<IUserRepository>();
            var followers = new List<Follower>();
            foreach (var associatedUser in associatedUsers)
            {
                var user = await repository.FindByIdAsync(associatedUser.User);
                // Unlike the import handlers, a missing user aborts the whole handler with
                // UserNotFoundException. This runs before any feed is fetched, so in that case no
                // feed is updated.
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
