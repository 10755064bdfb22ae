/*
 * Records a system activity entry when a system comment is created. The payload stores only the
 * comment's id, while the collaboration event receives the comment object and the activity feed
 * that the base class passes in.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public sealed class OnSystemCommentCreated
        : SystemEventHandlerBase<SystemCommentCreated>,
            IDomainEventHandler<SystemCommentCreated>
    {
        public OnSystemCommentCreated (IServiceProvider provider)
            : base (provider) {
        }

        /// <summary>
        /// Only the raw id value is stored, taken from Comment.Id.Value.
        /// </summary>
        protected override EventData GetData (SystemCommentCreated @event) {
            return new SystemCommentCreatedData () {
                Comment = @event.Comment.Id.Value
            };
        }

        /// <summary>
        /// This entry uses the activity parameter, the feed the comment belongs to, as supplied by
        /// the base class.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent (SystemCommentCreated @event, UserInfo user, SystemEventInfo eventInfo, SystemActivityFeed activity) {
            return new SystemActivityCommentCreated (
                @event.Comment, activity, user.Name, eventInfo);
        }
    }
}
