/*
 * Turns a collaboration domain event into one notification for each follower of the related
 * activity feed, leaving out the user who caused the event. HandleCoreAsync drives the flow. A
 * subclass supplies the feed and GetFollowers filters it. For each remaining follower,
 * CreateNotification builds a notification, and CreateEvent wraps it in a notification event that
 * is recorded. The notification is then handed to the repository. The two intermediate classes fix
 * CreateNotification: one builds it from the event info alone, while the proposal variant also
 * attaches the event's proposal.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public abstract class OnCollaborationEventBase<TEvent, TSource, TEventInfo, TNotificationEvent> 
        : DomainEventHandlerBase
        where TEvent : DomainEvent
        where TSource : AggregateRoot
        where TEventInfo : EventInfo
        where TNotificationEvent : NotificationEvent<TEventInfo>
    {
        public OnCollaborationEventBase(IServiceProvider provider) 
            : base(provider)
        { }

        /// <summary>
        /// The array, the recorder and the repository stay in step: slot i of the array, the i-th
        /// recorded event and the i-th Create call all belong to the i-th follower. With no
        /// followers the loop never runs, and the response is built from an empty recorder.
        /// </summary>
        protected virtual async Task<DomainEventResponse> HandleCoreAsync(TEvent @event, IDomainContext context)
        {
            var repository   = Provider.GetService<INotificationRepository>();
            var activityFeed = await GetActivityFeedAsync(@event);
            var followers    = await GetFollowers(activityFeed, context);
            var notification = new Notification[followers.Length];
            var recorder     = new EventRecorder();
            var index        = 0;

            foreach (var follower in followers)
            {
                // The notification must exist before CreateEvent, because the recorded event wraps
                // it.
                notification[index] = CreateNotification(follower, @event);
                recorder.Record(CreateEvent(notification[index], @event));

                repository.Create(notification[index]);

                ++index;
            }
            return GetResponse(recorder);
        }

        protected abstract Task<ActivityFeed> GetActivityFeedAsync(TEvent @event);

        /// <summary>
        /// Example: a feed followed by users A, B and C, with context.UserId equal to B, yields A
        /// and C, so two notifications are created. The method is virtual so a subclass can choose
        /// followers another way.
        /// </summary>
        protected virtual Task<Follower[]> GetFollowers(ActivityFeed feed, IDomainContext context)
        {
            return Task.FromResult(
                feed.GetFollowers()
                    .Where(f => f.User != context.UserId).ToArray());
        }

        protected abstract TNotificationEvent CreateEvent(Notification notification, TEvent @event);

        protected abstract Notification CreateNotification(Follower follower, TEvent @event);
    }

    public abstract class OnCollaborationEvent<TEvent, TSource, TEventInfo, TNotificationEvent> 
        : OnCollaborationEventBase<TEvent, TSource, TEventInfo, TNotificationEvent>
        where TEvent : CollaborationEvent<TSource, TEventInfo>
        where TSource : AggregateRoot
        where TEventInfo : EventInfo
        where TNotificationEvent : NotificationEvent<TEventInfo>
    {
        public OnCollaborationEvent(IServiceProvider provider)
            : base(provider)
        { }

        protected override Notification CreateNotification(Follower follower, TEvent @event)
        {
            // Each notification gets a new id from EntityId.NextId and is addressed to the
            // follower's user, with the event info attached.
            return Notification.Factory.Create(
                EntityId.NextId(),
                follower.User,
                @event.EventInfo);
        }
    }

    public abstract class OnProposalCollaborationEvent<TEvent, TSource, TEventInfo, TNotificationEvent> 
        : OnCollaborationEventBase<TEvent, TSource, TEventInfo, TNotificationEvent>
        where TEvent : ProposalCollaborationEvent<TSource, TEventInfo>
        where TSource : AggregateRoot
        where TEventInfo : EventInfo
        where TNotificationEvent : NotificationEvent<TEventInfo>
    {
        public OnProposalCollaborationEvent(IServiceProvider provider)
            : base(provider)
        { }

        protected override Notification CreateNotification(Follower follower, TEvent @event)
        {
            // Same as the general variant, but the event's proposal is also passed, so the
            // notification is tied to that proposal.
            return Notification.Factory.Create(
                EntityId.NextId(),
                follower.User,
                @event.EventInfo,
                @event.Proposal);
        }
    }
}
