/*
 * Handles a batch event whose inner events are all of one type. It records one system event info
 * per inner event and saves them together. For each inner event it gets the system activity feed,
 * asks the subclass for data, stamps the info with the inner event's timestamp in the context
 * zone, and asks the subclass for a collaboration event. The resulting events are returned in one
 * wrapped response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public abstract class SystemBatchDomainEventHandlerBase<TEvent, TInnerEvent, TData> :
        BatchDomainEventHandlerBase
        where TEvent : BatchDomainEvent
        where TInnerEvent : DomainEvent
        where TData : EventData
    {
        /// <summary>
        /// Resolved once at construction; SaveEvents uses it to write the whole batch in one call.
        /// </summary>
        private ISystemEventInfoRepository eventInfoRepository;

        public SystemBatchDomainEventHandlerBase(IServiceProvider provider) : base(provider) 
            => eventInfoRepository = Provider.GetService<ISystemEventInfoRepository>();

        public async Task<DomainEventResponse> HandleAsync(TEvent @event, IDomainContext context)
        {
            var user = GetUserInfo(context.GetDomainContext().User);
            var eventInfoList = new List<SystemEventInfo>();
            var eventList = new List<DomainEvent>();
            // Each inner event is cast to TInnerEvent as it is enumerated, so an inner event of
            // another type throws InvalidCastException partway through the loop.
            var events = @event.InnerEvents.Select(e => (TInnerEvent)e);
            // Inner events are processed one at a time, each awaited before the next begins.
            foreach (var innerEvent in events)
            {
                var activity = await GetSystemFeedAsync(innerEvent);
                var data = await GetData(innerEvent);
                var eventInfo = Create(activity, user, data, innerEvent.Timestamp.ToZoneTimestamp(context.Zone));
                var collaborationEvent = GetCollaborationEvent(new CollaborationEventArgs
                    { Event = innerEvent, User = user, EventInfo = eventInfo, Activity = activity });
                eventInfoList.Add(eventInfo);
                // For each inner event, the events raised by its event info come first, followed
                // by its collaboration event, so the order of the response follows the order of
                // the inner events.
                eventList.AddRange(eventInfo.GetEvents());
                eventList.Add(collaborationEvent);
            }
            // Saving happens once, after the loop, so an exception on any inner event means
            // nothing from the batch is written.
            SaveEvents(eventInfoList);
            return GetResponse(WrapEvents(eventList));
        }

        /// <summary>
        /// The default ignores the event and returns the single system feed; overrides may choose a
        /// feed per event.
        /// </summary>
        protected virtual async Task<SystemActivityFeed> GetSystemFeedAsync(TInnerEvent @event) 
            => await Provider.GetService<ISystemActivityRepository>().GetSystemFeedAsync();

        private SystemEventInfo Create(SystemActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
            => SystemEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);

        private void SaveEvents(IEnumerable<SystemEventInfo> eventInfoList)
            => eventInfoRepository.CreateBatch(eventInfoList);

        protected abstract Task<TData> GetData(TInnerEvent innerEvent);

        protected abstract CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args);

        /// <summary>
        /// Bundles everything a subclass needs to build its collaboration event from a single inner
        /// event.
        /// </summary>
        protected sealed class CollaborationEventArgs
        {
            public TInnerEvent Event;
            public UserInfo User;
            public SystemEventInfo EventInfo;
            public SystemActivityFeed Activity;
        }
    }
}
