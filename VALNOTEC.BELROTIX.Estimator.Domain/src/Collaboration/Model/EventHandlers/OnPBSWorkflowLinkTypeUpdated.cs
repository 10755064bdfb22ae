/*
 * Reacts to a workflow's link type changing. When the new type is PBS, it gathers every user
 * associated with any step of that workflow and adds each one as a follower to every PBS activity
 * feed of the workflow's proposal. Followers are resolved through IUserRepository before any feed
 * is loaded, so a missing user throws UserNotFoundException and leaves all feeds untouched. Update
 * is called only for feeds that gained a follower, but the response carries every loaded feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnPBSWorkflowLinkTypeUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowLinkTypeUpdated>
    {
        public OnPBSWorkflowLinkTypeUpdated(IServiceProvider provider) : base(provider) { }

        public async Task<DomainEventResponse> HandleAsync(WorkflowLinkTypeUpdated @event, IDomainContext context)
        {
            // Any link type other than PBS is ignored, and the handler returns
            // DomainEventResponse.Empty.
            if (@event.Workflow.LinkType == WorkflowLinkType.PBS)
            {
                var newFollowers = await GetNewFollowers(@event.Workflow.Id);

                var pbsFeedRepository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();

                var pbsFeeds = await pbsFeedRepository.FindByProposalAsync(@event.Workflow.Proposal);

                foreach (var feed in pbsFeeds)
                {
                    var hasNewFollowers = false;

                    foreach (var follower in newFollowers)
                    {
                        // Skipping users who already follow the feed prevents duplicates and keeps
                        // an unchanged feed from being flagged for update.
                        if (feed.HasFollower(follower)) continue;

                        feed.Add(follower);

                        hasNewFollowers = true;
                    }

                    // A feed whose followers were all present already is not passed to Update.
                    if (hasNewFollowers)
                    {
                        pbsFeedRepository.Update(feed);
                    }
                }

                // The response includes feeds that received no new follower as well as those that
                // were changed.
                return new DomainEventResponse(pbsFeeds);
            }

            return DomainEventResponse.Empty;
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(EntityId workflow)
        {
            // Distinct drops repeated AssociatedUser values according to their equality, so a user
            // listed on two steps is looked up once when those entries compare equal.
            var associatedUsersPerStep = (await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflow)).SelectMany(s => s.AssociatedUsers).Distinct().ToList();

            return await GetFollowers(associatedUsersPerStep);            
        }

        private async Task<IEnumerable<Follower>> GetFollowers(IEnumerable<AssociatedUser> associatedUsers)
        {
            var userRepository = Provider.GetService<IUserRepository>();

            var followers = new List<Follower>();

            foreach (var associatedUser in associatedUsers)
            {
                var user = await userRepository.FindByIdAsync(associatedUser.User);

                // A missing user aborts the handler. Because followers are resolved before any
                // feed is loaded, no feed has been modified at this point.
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
