/*
 * Records a system activity entry when a reply is removed from a comment. It mirrors
 * OnSystemReplyAdded: the payload holds the comment and reply ids, and the entry gets both objects
 * plus the feed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemReplyRemoved
        : SystemEventHandlerBase<SystemReplyRemoved>,
            IDomainEventHandler<SystemReplyRemoved>
    {
        public OnSystemReplyRemoved (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// The comment id is stored next to the reply id, so the payload still shows which thread
        /// the reply left.
        /// </summary>
        protected override EventData GetData (SystemReplyRemoved @event) {
            return new SystemReplyRemovedData () {
                Comment = @event.Comment.Id.Value,
                    Reply = @event.Reply.Id.Value
            };
        }

        /// <summary>
        /// The arguments follow the same order as the reply-added entry: comment, reply, feed,
        /// user's name, event info.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (SystemReplyRemoved @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityReplyRemoved (
                @event.Comment,
                @event.Reply,
                activity,
                user.Name,
                eventInfo);
        }
    }
}
