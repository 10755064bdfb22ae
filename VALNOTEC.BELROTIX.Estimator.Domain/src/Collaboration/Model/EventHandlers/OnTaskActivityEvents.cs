/*
 * Handles collaboration events on proposal tasks: renames, period and duration changes, comments,
 * replies and locking. A shared base checks that each event belongs to the Task activity type and
 * loads the task's activity feed through ITaskActivityRepository. Each notifying handler passes
 * its event to HandleCoreAsync and builds its notification from the event's EventInfo and
 * Proposal. The comment and reply notifications also carry the event's Source, and the reply
 * notification additionally carries the comment's Collaborator. The reply-removed and
 * comment-deleted handlers mirror the system ones, scoped to ActivityType.Task.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{

    /// <summary>
    /// Shared base for task events. It binds the source type to the domain Task and the event info
    /// to TaskEventInfo. Followers come from the proposal-level base, not from a user scan as on
    /// the system feed.
    /// </summary>
    public abstract class OnTaskActivityEventsBase<TEvent, TNotificationEvent> : OnProposalCollaborationEvent<TEvent, Domain.ProposalManagement.Model.Task, TaskEventInfo, TNotificationEvent>
        where TEvent : ProposalCollaborationEvent<Domain.ProposalManagement.Model.Task, TaskEventInfo>
        where TNotificationEvent : NotificationEvent<TaskEventInfo>
    {
        public OnTaskActivityEventsBase(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Sealed so that every task handler loads its feed the same way. The feed is found by the
        /// id in EventInfo.ActivityFeed instead of being taken from the event.
        /// </summary>
        protected sealed override async Task<ActivityFeed> GetActivityFeedAsync(TEvent @event)
        {
            // Guards against an event whose info is tagged with another activity type. Such an
            // event throws InvalidOperationException before any repository access.
            if (@event.EventInfo.ActivityType != Estimator.Data.Collaboration.ActivityType.Task)
            {
                throw new InvalidOperationException();
            }

            var repository = Provider.GetService<ITaskActivityRepository>();

            return await repository.FindByAsync(@event.EventInfo.ActivityFeed).ConfigureAwait(false);
        }

    }

    //task renamed
    public sealed class OnTaskEventRenamed : OnTaskActivityEventsBase<TaskActivityRenamed, TaskRenamedNotification>, IDomainEventHandler<TaskActivityRenamed>
    {
        public OnTaskEventRenamed(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityRenamed @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override TaskRenamedNotification CreateEvent(Notification notification, TaskActivityRenamed @event)
        {
            // The renamed, period-changed, duration-changed and locked notifications all carry
            // just the Notification, EventInfo and Proposal.
            return new TaskRenamedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }

    //Period Changed
    public sealed class OnTaskEventPeriodChanged : OnTaskActivityEventsBase<TaskActivityPeriodChanged, TaskPeriodChangedNotification>, IDomainEventHandler<TaskActivityPeriodChanged>
    {
        public OnTaskEventPeriodChanged(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityPeriodChanged @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override TaskPeriodChangedNotification CreateEvent(Notification notification, TaskActivityPeriodChanged @event)
        {
            return new TaskPeriodChangedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }

    //DurationTimeChanged
    public sealed class OnTaskEventDurationChanged : OnTaskActivityEventsBase<TaskActivityDurationChanged, TaskDurationChangedNotification>, IDomainEventHandler<TaskActivityDurationChanged>
    {
        public OnTaskEventDurationChanged(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityDurationChanged @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override TaskDurationChangedNotification CreateEvent(Notification notification, TaskActivityDurationChanged @event)
        {
            return new TaskDurationChangedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }

    //comment created
    public sealed class OnTaskEventCommentCreated : OnTaskActivityEventsBase<TaskActivityCommentCreated, TaskCommentCreatedNotification>, IDomainEventHandler<TaskActivityCommentCreated>
    {
        public OnTaskEventCommentCreated(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityCommentCreated @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override TaskCommentCreatedNotification CreateEvent(Notification notification, TaskActivityCommentCreated @event)
        {
            // Comment notifications also carry the event's Source alongside the proposal.
            return new TaskCommentCreatedNotification(notification, @event.EventInfo, @event.Proposal, @event.Source);
        }
    }

    //reply added
    public sealed class OnTaskEventReplyAdded : OnTaskActivityEventsBase<TaskActivityReplyAdded, TaskReplyAddedNotification>, IDomainEventHandler<TaskActivityReplyAdded>
    {
        public OnTaskEventReplyAdded(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityReplyAdded @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        protected override TaskReplyAddedNotification CreateEvent(Notification notification, TaskActivityReplyAdded @event)
        {
            // Reply notifications add the Collaborator of the comment being replied to, on top of
            // the comment notification's inputs.
            return new TaskReplyAddedNotification(notification, @event.EventInfo, @event.Proposal, @event.Source, @event.Comment.Collaborator);
        }
    }

    //reply removed
    public sealed class OnTaskActivityReplyRemoved : DomainEventHandlerBase, IDomainEventHandler<TaskActivityReplyRemoved>
    {
        public OnTaskActivityReplyRemoved(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Deletes the notifications tied to the removed reply within the Task activity type. It
        /// records one NotificationDeleted per notification before deleting, then returns a
        /// completed task holding the response.
        /// </summary>
        public Task<DomainEventResponse> HandleAsync(TaskActivityReplyRemoved @event, IDomainContext context)
        {
            var notificationRepository = Provider.GetService<INotificationRepository>();
            var eventRecorder = new EventRecorder();
            var notifications = notificationRepository.FindByReplyAsync(@event.Comment.ActivityFeed, Estimator.Data.Collaboration.ActivityType.Task, @event.Reply.Id);
            foreach (var notification in notifications)
            {
                eventRecorder.Record(new NotificationDeleted(notification));
            }
            notificationRepository.Delete(notifications);
            return Task.FromResult(GetResponse(eventRecorder));
        }
    }

    //comment removed
    public sealed class OnTaskActivityCommentDeleted : DomainEventHandlerBase, IDomainEventHandler<TaskActivityCommentDeleted>
    {
        public OnTaskActivityCommentDeleted(IServiceProvider provider) : base(provider)
        {
        }

        public Task<DomainEventResponse> HandleAsync(TaskActivityCommentDeleted @event, IDomainContext context)
        {
            var notificationRepository = Provider.GetService<INotificationRepository>();
            var eventRecorder = new EventRecorder();
            var notifications = notificationRepository.FindByCommentAsync(@event.Comment.ActivityFeed, Estimator.Data.Collaboration.ActivityType.Task, @event.Comment.Id);
            var multipleNotificationDeleted = new NotificationDeletedBatch();
            foreach (var notification in notifications)
            {
                multipleNotificationDeleted.Add(new NotificationDeleted(notification));
            }
            // Comment deletion records one NotificationDeletedBatch covering every matching
            // notification, even when there are none, instead of separate events.
            eventRecorder.Record(multipleNotificationDeleted);
            notificationRepository.Delete(notifications);
            return Task.FromResult(GetResponse(eventRecorder));
        }
    }

    //task locked
    public sealed class OnTaskEventLocked : OnTaskActivityEventsBase<TaskActivityLocked, TaskLockedNotification>, IDomainEventHandler<TaskActivityLocked>
    {
        public OnTaskEventLocked(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(TaskActivityLocked @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }
        /// <summary>
        /// The lock notification is built from the same three inputs as the rename notification;
        /// only the generic types differ.
        /// </summary>
        protected override TaskLockedNotification CreateEvent(Notification notification, TaskActivityLocked @event)
        {
            return new TaskLockedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }
}
