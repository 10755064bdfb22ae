/*
 * Records a system activity entry when a follower is added. Unlike most handlers here, it
 * overrides GetSystemFeedAsync so that the feed comes from the event itself. It then builds a
 * payload with the follower's user and name, and an entry that links the follower to that feed.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemFollowerAdded
        : SystemEventHandlerBase<SystemFollowerAdded>,
            IDomainEventHandler<SystemFollowerAdded>
    {
        public OnSystemFollowerAdded (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The event already carries its feed, so this returns it as a completed task without any
        /// lookup.
        /// </summary>
        protected override Task<SystemActivityFeed> GetSystemFeedAsync (SystemFollowerAdded @event) {
            return Task.FromResult (@event.ActivityFeed);
        }

        /// <summary>
        /// Both the user and the name are unwrapped to their Value before they are stored.
        /// </summary>
        protected override EventData GetData (SystemFollowerAdded @event) {
            return new SystemFollowerAddedData () {
                Follower = @event.Follower.User.Value,
                    Name = @event.Follower.Name.Value
            };
        }

        protected override CollaborationEvent GetCollaborationEvent (SystemFollowerAdded @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityFollowerAdded (@event.Follower, @event.ActivityFeed, user.Name, eventInfo);
        }
    }
}
