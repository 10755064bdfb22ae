/*
 * Records a system activity entry when a system comment is deleted. It mirrors
 * OnSystemCommentCreated: an id-only payload and an entry built from the comment, the feed, the
 * user's name and the event info.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemCommentDeleted
        : SystemEventHandlerBase<SystemCommentDeleted>,
            IDomainEventHandler<SystemCommentDeleted>
    {
        public OnSystemCommentDeleted (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Only the raw id value is kept, read from Comment.Id.Value.
        /// </summary>
        protected override EventData GetData (SystemCommentDeleted @event) {
            return new SystemCommentDeletedData () {
                Comment = @event.Comment.Id.Value,
            };
        }

        /// <summary>
        /// The activity argument is the feed the base class supplies, passed on unchanged.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (SystemCommentDeleted @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityCommentDeleted (
                @event.Comment, activity, user.Name, eventInfo);
        }
    }
}
