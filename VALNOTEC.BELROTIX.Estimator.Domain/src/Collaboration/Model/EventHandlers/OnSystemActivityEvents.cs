/*
 * Handles collaboration events on the system activity feed. The comment-created and reply-added
 * handlers share a base that chooses recipients from the full user list. The reply-removed and
 * comment-deleted handlers skip that pipeline: they look up the stored notifications tied to the
 * removed reply or comment, record deletion events for them, delete them and return a response
 * built from the recorded events. Every lookup in this file is scoped to ActivityType.System, so
 * notifications of other activity types with the same ids are not touched.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Shared base for system feed events. It fixes the feed and event-info types to
    /// SystemActivityFeed and SystemEventInfo and supplies the follower lookup. Subclasses still
    /// supply the feed itself and the notification event.
    /// </summary>
    public abstract class OnSystemActivityEventsBase<TEvent, TNotificationEvent> : OnCollaborationEvent<TEvent, SystemActivityFeed, SystemEventInfo, TNotificationEvent>
        where TEvent : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
        where TNotificationEvent : NotificationEvent<SystemEventInfo>
    {

        public OnSystemActivityEventsBase(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Builds the recipient list by loading every user from IUserRepository and testing each
        /// against the feed. The work therefore grows with the total number of users, not with the
        /// feed's size. If there are no users, or none pass the filter, the result is an empty
        /// array.
        /// </summary>
        protected override async Task<Follower[]> GetFollowers(ActivityFeed feed, IDomainContext context)
        {
            var users = await Provider.GetService<IUserRepository>().FindAllAsync().ConfigureAwait(false);

            List<Follower> result = new List<Follower>();

            foreach (var user in users)
            {
                var follower = new Follower(user.Id, user.Name);

                // A user is kept only if the feed reports them as a follower and they are not the
                // context's own user. For example, if users A, B and C all follow the feed and the
                // context user is B, the result is A and C.
                bool shouldBeAdded = feed.HasFollower(follower) && follower.User != context.UserId;
                if (!shouldBeAdded)
                {
                    continue;
                }

                result.Add(follower);
            }

            return result.ToArray();
        }

    }

    //comment created
    public sealed class OnSystemEventCommentCreated : OnSystemActivityEventsBase<SystemActivityCommentCreated, SystemCommentCreatedNotification>, IDomainEventHandler<SystemActivityCommentCreated>
    {
        public OnSystemEventCommentCreated(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// A system event already carries its feed as Source, so no repository lookup is needed;
        /// the source is wrapped in a completed task.
        /// </summary>
        protected override Task<ActivityFeed> GetActivityFeedAsync(SystemActivityCommentCreated @event)
        {
            return Task.FromResult<ActivityFeed>(@event.Source);
        }

        public async Task<DomainEventResponse> HandleAsync(SystemActivityCommentCreated @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override SystemCommentCreatedNotification CreateEvent(Notification notification, SystemActivityCommentCreated @event)
        {
            return new SystemCommentCreatedNotification(notification, @event.EventInfo);
        }
    }

    //reply added
    public sealed class OnSystemEventReplyAdded : OnSystemActivityEventsBase<SystemActivityReplyAdded, SystemReplyAddedNotification>, IDomainEventHandler<SystemActivityReplyAdded>
    {
        public OnSystemEventReplyAdded(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<ActivityFeed> GetActivityFeedAsync(SystemActivityReplyAdded @event)
        {
            return Task.FromResult<ActivityFeed>(@event.Source);
        }

        public async Task<DomainEventResponse> HandleAsync(SystemActivityReplyAdded @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override SystemReplyAddedNotification CreateEvent(Notification notification, SystemActivityReplyAdded @event)
        {
            // Unlike the comment-created notification, this one also carries the Collaborator of
            // the comment being replied to.
            return new SystemReplyAddedNotification(notification, @event.EventInfo, @event.Comment.Collaborator);
        }
    }

    //reply removed
    public sealed class OnSystemActivityReplyRemoved : DomainEventHandlerBase, IDomainEventHandler<SystemActivityReplyRemoved>
    {
        public OnSystemActivityReplyRemoved(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. It records one NotificationDeleted per
        /// matching notification, each built before the notification is deleted. If nothing
        /// matches, no events are recorded.
        /// </summary>
        public Task<DomainEventResponse> HandleAsync(SystemActivityReplyRemoved @event, IDomainContext context)
        {
            var notificationRepository = Provider.GetService<INotificationRepository>();
            var eventRecorder = new EventRecorder();
            var notifications = notificationRepository.FindByReplyAsync(@event.Comment.ActivityFeed, Estimator.Data.Collaboration.ActivityType.System, @event.Reply.Id);
            foreach (var notification in notifications)
            {
                eventRecorder.Record(new NotificationDeleted(notification));
            }
            notificationRepository.Delete(notifications);
            return Task.FromResult(GetResponse(eventRecorder));
        }
    }

    //comment removed
    public sealed class OnSystemActivityCommentDeleted : DomainEventHandlerBase, IDomainEventHandler<SystemActivityCommentDeleted>
    {
        public OnSystemActivityCommentDeleted(IServiceProvider provider) : base(provider)
        {
        }

        public Task<DomainEventResponse> HandleAsync(SystemActivityCommentDeleted @event, IDomainContext context)
        {
            var notificationRepository = Provider.GetService<INotificationRepository>();
            var eventRecorder = new EventRecorder();
            // The lookup is by comment id, so it finds the notifications tied to the comment
            // within the system activity type.
            var notifications = notificationRepository.FindByCommentAsync(@event.Comment.ActivityFeed, Estimator.Data.Collaboration.ActivityType.System, @event.Comment.Id);
            var multipleNotificationDeleted = new NotificationDeletedBatch();
            foreach (var notification in notifications)
            {
                multipleNotificationDeleted.Add(new NotificationDeleted(notification));
            }
            // Unlike the reply handler, the deletions go out as one NotificationDeletedBatch. The
            // batch is recorded even when it holds no entries.
            eventRecorder.Record(multipleNotificationDeleted);
            notificationRepository.Delete(notifications);
            return Task.FromResult(GetResponse(eventRecorder));
        }
    }
}
