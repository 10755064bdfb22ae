/*
 * Records a system activity entry when a reply is added to a comment. The payload keeps the ids of
 * both the comment and the reply. The entry receives the comment object, the reply object and the
 * feed that the base class supplies.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemReplyAdded
        : SystemEventHandlerBase<SystemReplyAdded>,
            IDomainEventHandler<SystemReplyAdded>
    {
        public OnSystemReplyAdded (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Both ids are unwrapped to their Value. The comment id is what ties the reply to its
        /// thread in the stored payload.
        /// </summary>
        protected override EventData GetData (SystemReplyAdded @event) {
            return new SystemReplyAddedData () {
                Comment = @event.Comment.Id.Value,
                    Reply = @event.Reply.Id.Value
            };
        }

        /// <summary>
        /// The comment comes before the reply, followed by the supplied activity feed, the user's
        /// name and the event info.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (SystemReplyAdded @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityReplyAdded (
                @event.Comment,
                @event.Reply,
                activity,
                user.Name,
                eventInfo);
        }
    }
}
