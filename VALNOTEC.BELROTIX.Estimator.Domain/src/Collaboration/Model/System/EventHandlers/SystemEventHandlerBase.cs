/*
 * Handles one domain event as a system activity. It looks up the activity feed, builds a system
 * event info from the subclass's data and the event's timestamp in the context zone, and saves it
 * at once. It then returns that info together with the subclass's wrapped collaboration event.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.System.EventHandlers
{
    public abstract class SystemEventHandlerBase<TEvent> : DomainEventHandlerBase
        where TEvent : DomainEvent
    {
        protected SystemEventHandlerBase(IServiceProvider provider) : base(provider) { }

        public async Task<DomainEventResponse> HandleAsync(TEvent @event, IDomainContext context)
        {
            var user = GetUserInfo(context.GetDomainContext().User);
            var activity = await GetSystemFeedAsync(@event);
            // GetData is synchronous here, unlike the batch handler's asynchronous version.
            var eventInfo = SystemEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, 
                GetData(@event), @event.Timestamp.ToZoneTimestamp(context.Zone));
            // The info is created through the repository before the response is built, so the
            // record exists even if wrapping the event fails later.
            Provider.GetService<ISystemEventInfoRepository>().Create(eventInfo);
            return GetResponse(eventInfo, WrapEvent(GetCollaborationEvent(@event, user, eventInfo, activity)));
        }

        protected abstract EventData GetData(TEvent @event);

        /// <summary>
        /// The default does not use the event; subclasses may override it to choose a different
        /// feed.
        /// </summary>
        protected virtual async Task<SystemActivityFeed> GetSystemFeedAsync(TEvent @event)
        {
            return await Provider.GetService<ISystemActivityRepository>().GetSystemFeedAsync();
        }

        protected abstract CollaborationEvent GetCollaborationEvent(TEvent @event, UserInfo user, 
            SystemEventInfo eventInfo, SystemActivityFeed activity);
    }
}
