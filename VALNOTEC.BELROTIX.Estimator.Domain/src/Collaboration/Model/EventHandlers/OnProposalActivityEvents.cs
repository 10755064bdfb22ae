/*
 * Handles six proposal activity events by sending notifications to the followers of the proposal's
 * activity feed: submitted, updated, renamed, period changed, duration changed and status changed.
 * OnProposalActivityEventsBase fixes how the feed is loaded. It checks that the event belongs to a
 * proposal activity, then loads the feed through the proposal activity repository, passing in a
 * feed cache and a user cache. Each sealed handler is a thin entry point: its HandleAsync forwards
 * to the inherited HandleCoreAsync, and its CreateEvent picks the matching notification event
 * type. The notification itself is built by the inherited proposal variant, so it carries the
 * event's proposal.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public abstract class OnProposalActivityEventsBase<TEvent, TNotificationEvent> 
        : OnProposalCollaborationEvent<TEvent, Proposal, ProposalEventInfo, TNotificationEvent>
        where TEvent : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
        where TNotificationEvent : NotificationEvent<ProposalEventInfo>
    {
        public OnProposalActivityEventsBase(IServiceProvider provider) 
            : base(provider)
        {}

        /// <summary>
        /// Sealed, so every handler here reads the feed the same way. An event whose activity type
        /// is not Proposal is rejected with InvalidOperationException before any lookup, so no
        /// notifications are created for it. Otherwise the feed is located by the id in
        /// EventInfo.ActivityFeed.
        /// </summary>
        protected sealed override async Task<ActivityFeed> GetActivityFeedAsync(TEvent @event)
        {
            if (@event.EventInfo.ActivityType != ActivityType.Proposal)
            {
                throw new InvalidOperationException();
            }
            var repository = Provider.GetService<IProposalActivityRepository>();

            return await repository.FindByAsync(@event.EventInfo.ActivityFeed, ProposalActivityFeedCache, UserCache);
        }

        /// <summary>
        /// Resolved from the provider on every access instead of being held in a field. It is
        /// virtual so a subclass can supply a different cache.
        /// </summary>
        protected virtual IProposalActivityFeedCache ProposalActivityFeedCache
        {
            get { return Provider.GetService<IProposalActivityFeedCache>(); }
        }

        /// <summary>
        /// Follows the same pattern as the feed cache: resolved on each access and open to
        /// override.
        /// </summary>
        protected virtual IUserCache UserCache
        {
            get { return Provider.GetService<IUserCache>(); }
        }
    }

    public sealed class OnProposalEventSubmitted : OnProposalActivityEventsBase<ProposalActivitySubmitted, ProposalSubmittedNotification>,
        IDomainEventHandler<ProposalActivitySubmitted>
    {
        public OnProposalEventSubmitted(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// Implements IDomainEventHandler by delegating to the shared HandleCoreAsync, which does
        /// all the work.
        /// </summary>
        public async Task<DomainEventResponse> HandleAsync(ProposalActivitySubmitted @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }

        /// <summary>
        /// Wraps the stored notification with the event's info and proposal. HandleCoreAsync
        /// records one of these for each follower.
        /// </summary>
        protected override ProposalSubmittedNotification CreateEvent(Notification notification, ProposalActivitySubmitted @event)
        {
            return new ProposalSubmittedNotification(
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }

    public sealed class OnProposalEventUpdated : OnProposalActivityEventsBase<ProposalActivityUpdated, ProposalUpdatedNotification>,
        IDomainEventHandler<ProposalActivityUpdated>
    {
        public OnProposalEventUpdated(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityUpdated @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }

        /// <summary>
        /// Built from the same three inputs as the submitted case; only the resulting notification
        /// event type differs.
        /// </summary>
        protected override ProposalUpdatedNotification CreateEvent(Notification notification, ProposalActivityUpdated @event)
        {
            return new ProposalUpdatedNotification(
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }

    public sealed class OnProposalEventRenamed : OnProposalActivityEventsBase<ProposalActivityRenamed, ProposalRenamedNotification>,
        IDomainEventHandler<ProposalActivityRenamed>
    {
        public OnProposalEventRenamed(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityRenamed @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }

        protected override ProposalRenamedNotification CreateEvent(Notification notification, ProposalActivityRenamed @event)
        {
            return new ProposalRenamedNotification(
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }

    public sealed class OnProposalEventPeriodChanged : OnProposalActivityEventsBase<ProposalActivityPeriodChanged, ProposalPeriodChangedNotification>,
        IDomainEventHandler<ProposalActivityPeriodChanged>
    {
        public OnProposalEventPeriodChanged(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityPeriodChanged @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }

        protected override ProposalPeriodChangedNotification CreateEvent(Notification notification, ProposalActivityPeriodChanged @event)
        {
            return new ProposalPeriodChangedNotification(
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }

    public sealed class OnProposalEventDurationChanged : OnProposalActivityEventsBase<ProposalActivityDurationChanged, ProposalDurationChangedNotification>,
        IDomainEventHandler<ProposalActivityDurationChanged>
    {
        public OnProposalEventDurationChanged(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityDurationChanged @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }

        protected override ProposalDurationChangedNotification CreateEvent(Notification notification, ProposalActivityDurationChanged @event)
        {
            return new ProposalDurationChangedNotification(
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }

    public sealed class OnProposalEventStatusChanged : OnProposalActivityEventsBase<ProposalActivityStatusChanged, ProposalStatusChangedNotification>,
        IDomainEventHandler<ProposalActivityStatusChanged>
    {
        public OnProposalEventStatusChanged(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityStatusChanged @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context);
        }
        
        /// <summary>
        /// Unlike the other five handlers, this notification event also takes the event's
        /// GeneralInfo, passed as the first argument ahead of the notification.
        /// </summary>
        protected override ProposalStatusChangedNotification CreateEvent(Notification notification, ProposalActivityStatusChanged @event)
        {
            return new ProposalStatusChangedNotification(
                @event.GeneralInfo,
                notification,
                @event.EventInfo,
                @event.Proposal);
        }
    }
}
