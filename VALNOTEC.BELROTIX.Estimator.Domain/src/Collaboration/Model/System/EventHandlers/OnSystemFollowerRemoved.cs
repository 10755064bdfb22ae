/*
 * Records a system activity entry when a follower is removed. Like OnSystemFollowerAdded, it takes
 * the feed from the event itself by overriding GetSystemFeedAsync. The payload stores the
 * follower's user and name, and the entry links the follower to the feed.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemFollowerRemoved
        : SystemEventHandlerBase<SystemFollowerRemoved>,
            IDomainEventHandler<SystemFollowerRemoved>
    {
        public OnSystemFollowerRemoved (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The feed is returned from the event as a completed task, so no lookup takes place.
        /// </summary>
        protected override Task<SystemActivityFeed> GetSystemFeedAsync (SystemFollowerRemoved @event) {
            return Task.FromResult (@event.ActivityFeed);
        }

        /// <summary>
        /// Follower.User and Follower.Name are stored as their Value, the same shape as the
        /// added-follower payload.
        /// </summary>
        protected override EventData GetData (SystemFollowerRemoved @event) {
            return new SystemFollowerRemovedData () {
                Follower = @event.Follower.User.Value,
                    Name = @event.Follower.Name.Value
            };
        }

        protected override CollaborationEvent GetCollaborationEvent (SystemFollowerRemoved @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityFollowerRemoved (
                @event.Follower,
                @event.ActivityFeed,
                user.Name,
                eventInfo);
        }
    }
}
