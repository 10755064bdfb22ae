/*
 * Adds followers to a proposal breakdown structure activity feed when a workflow step override for
 * that structure gets new associated users. Only users present in the new override but absent from
 * the previous list count as added. These are resolved to users and added to the feed found by the
 * override's source, skipping anyone who already follows. The feed is written back only if at
 * least one follower was actually added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnWorkflowStepPBSOverrideUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowStepPBSOverrideUpdated>
    {
        public OnWorkflowStepPBSOverrideUpdated(IServiceProvider provider)
            : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(WorkflowStepPBSOverrideUpdated @event, IDomainContext context)
        {
            // Except gives the set difference. For example, a previous list of [A, B] and a new
            // list of [B, C] yields [C]. Removed users are ignored, so B and A keep following.
            // With no previous list, nobody counts as added and the handler returns an empty
            // response.
            var addedUsers = @event.Previous != null ? @event.StepOverride.AssociatedUsers.Except(@event.Previous).ToList() : new List<AssociatedUser>();

            if(addedUsers.Any())
            {
                var feedRepository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
                var feed = await feedRepository.FindBySourceAsync(@event.StepOverride.Source);
                var followers = await GetFollowers(addedUsers);
                var changed = false;

                // GetFollowers resolves every added user before this loop runs. Because of that, a
                // missing user throws before the feed is touched.
                foreach(var follower in followers)
                {
                    if(!feed.HasFollower(follower))
                    {
                        feed.Add(follower);
                        changed = true;
                    }
                }

                // The changed flag skips the repository write when every added user already
                // followed the feed.
                if(changed)
                {
                    feedRepository.Update(feed);
                }

                // The feed is returned even when unchanged, which is different from the empty
                // response used when nobody was added.
                return new DomainEventResponse(feed);
            }
            else
            {
                return DomainEventResponse.Empty;
            }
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
                    // Here a missing user is an error, unlike the task handlers, which skip
                    // unknown users.
                    throw new UserNotFoundException(associatedUser.User);
                }

                followers.Add(new Follower(user.Id, user.Name));
            }

            return followers;
        }
    }
}
