/*
 * Reacts to a workflow step's associated users changing by adding only the newly associated users
 * as followers on the PBS activity feeds of that step's proposal. It compares the step's current
 * users against the previous list, loads the step's workflow, and acts only when that workflow is
 * linked to PBS. Feeds whose Source has a PBS override of this step with its own associated users
 * are left out. Users removed from the step stay on every feed, because this code only adds
 * followers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnPBSWorkflowStepAssociatedUsersUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowStepAssociatedUsersUpdated>
    {
        public OnPBSWorkflowStepAssociatedUsersUpdated(IServiceProvider provider) : base(provider) { }

        public async Task<DomainEventResponse> HandleAsync(WorkflowStepAssociatedUsersUpdated @event, IDomainContext context)
        {
            // Except yields users present now but absent before. For example, a previous list of
            // {A,B} and a current list of {B,C} gives {C}. The query is deferred, so Any and
            // GetFollowers each enumerate it again.
            var newAssociatedUsers = @event.WorkflowStep.AssociatedUsers.Except(@event.Previous);

            // When there are no new users, no repository is touched, whatever the workflow's link
            // type.
            if (!newAssociatedUsers.Any()) return DomainEventResponse.Empty;

            var workflow = await Provider.GetService<IWorkflowRepository>().FindByIdAsync(@event.WorkflowStep.Workflow);

            // Workflows that are not linked to PBS fall through to an empty response.
            if (workflow.LinkType == WorkflowLinkType.PBS)
            {
                var newFollowers = await GetFollowers(newAssociatedUsers);

                var overrides = await Provider.GetService<Workflow.Model.IWorkflowStepOverrideRepository>().FindAllByStepAsync(@event.WorkflowStep.Id, WorkflowLinkType.PBS);

                // Only overrides that define associated users of their own enter the skip list. An
                // override with an empty user list leaves its feed eligible for new followers.
                var pbsSkipList = overrides.Where(s => s.AssociatedUsers.Any()).Select(s => s.Source).ToList();

                var pbsFeedRepository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();

                // Feeds are matched to the skip list by Source, and ToList fixes the filtered set
                // that the loop and the response share.
                var pbsFeeds = (await pbsFeedRepository.FindByProposalAsync(workflow.Proposal)).Where(f => !pbsSkipList.Contains(f.Source)).ToList();

                foreach (var feed in pbsFeeds)
                {
                    var hasNewFollowers = false;

                    foreach (var follower in newFollowers)
                    {
                        // Users who already follow the feed are skipped, so the same follower is
                        // never added twice and unchanged feeds stay unflagged.
                        if (feed.HasFollower(follower)) continue;

                        feed.Add(follower);

                        hasNewFollowers = true;
                    }

                    // A feed that gained no follower is not passed to Update.
                    if (hasNewFollowers)
                    {
                        pbsFeedRepository.Update(feed);
                    }
                }

                // The response lists every eligible feed, including those that received no new
                // follower.
                return new DomainEventResponse(pbsFeeds);
            }

            return DomainEventResponse.Empty;            
        }

        private async Task<IEnumerable<Follower>> GetFollowers(IEnumerable<AssociatedUser> associatedUsers)
        {
            var userRepository = Provider.GetService<IUserRepository>();

            var followers = new List<Follower>();

            foreach (var associatedUser in associatedUsers)
            {
                var user = await userRepository.FindByIdAsync(associatedUser.User);

                if (user == null)
                {
                    // A missing user throws before any feed is loaded, so no feed has been
                    // modified when this exception is raised.
                    throw new UserNotFoundException(associatedUser.User);
                }

                followers.Add(new Follower(user.Id, user.Name));
            }

            return followers;
        }
    }
}
