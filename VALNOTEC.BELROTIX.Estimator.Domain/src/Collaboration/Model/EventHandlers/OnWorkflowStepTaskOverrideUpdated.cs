/*
 * When a workflow step's task override changes, users newly associated with it become followers of
 * the matching task activity feed. The handler diffs the current associated users against the
 * previous list. It loads each added user to build a Follower, adds those not already on the feed,
 * and saves the feed only if something changed. Any missing user throws before the feed is
 * modified.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnWorkflowStepTaskOverrideUpdated : DomainEventHandlerBase, IDomainEventHandler<WorkflowStepTaskOverrideUpdated>
    {
        public OnWorkflowStepTaskOverrideUpdated(IServiceProvider provider)
            : base(provider)
        {            
        }


        public async Task<DomainEventResponse> HandleAsync(WorkflowStepTaskOverrideUpdated @event, IDomainContext context)
        {
            // With no previous list the added set is empty, so a first override adds no followers.
            // Except also drops duplicates: previous {A,B}, current {B,C,C} gives {C}.
            var addedUsers = @event.Previous != null
                ? @event.StepOverride.AssociatedUsers.Except(@event.Previous).ToList()
                : new List<AssociatedUser>();

            if (addedUsers.Any())
            {
                var feedRepository = Provider.GetService<ITaskActivityRepository>();
                // The feed is keyed by the override's Source, the same source the task activity
                // feed was registered under.
                var feed = await feedRepository.FindBySourceAsync(@event.StepOverride.Source);

                // Every added user is resolved before the feed is touched, so a
                // UserNotFoundException leaves the feed unchanged.
                var followers = await GetFollowers(addedUsers);

                var updated = false;

                foreach (var follower in followers)
                {
                    // The HasFollower check keeps a user who already follows the feed from being
                    // added twice.
                    if (!feed.HasFollower(follower))
                    {
                        feed.Add(follower);
                        updated = true;
                    }
                }

                // Update runs only when at least one follower was added; the feed is returned
                // either way.
                if (updated)
                {
                    feedRepository.Update(feed);
                }

                return new DomainEventResponse(feed);
            }

            // Reached when the override added no users, including the case where Previous is null.
            return DomainEventResponse.Empty;
        }


        private async Task<IEnumerable<Follower>> GetFollowers(IEnumerable<AssociatedUser> associatedUsers)
        {
            var userRepository = Provider.GetService<IUserRepository>();
            var followers = new List<Follower>();

            foreach (var associatedUser in associatedUsers)
            {
                // Users are fetched one at a time in the order of the added list.
                var user = await userRepository.FindByIdAsync(associatedUser.User);

                if (user == null)
                {
                    // One unknown user aborts the whole batch rather than being skipped.
                    throw new UserNotFoundException(associatedUser.User);
                }

                followers.Add(new Follower(user.Id, user.Name));
            }

            return followers;
        }
    }
}
