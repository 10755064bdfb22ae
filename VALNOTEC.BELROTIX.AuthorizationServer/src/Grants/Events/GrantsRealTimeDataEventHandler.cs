/*
 * Turns persisted-grant add and remove events into real-time push notifications. Both handlers map
 * the grant to an active-session record through GrantsViewModelService and send it under the
 * ActiveSessions source, as an add or as a delete. Services are resolved from the injected
 * provider on each call, not held as fields.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData;
using VALNOTEC.BELROTIX.RealTimeData.Events;
using IdentityServer4.Models;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events
{
    public class GrantsRealTimeDataEventHandler : IEventHandler<PersistedGrantAddedEvent>, IEventHandler<PersistedGrantRemovedEvent>
    {
        private readonly IServiceProvider serviceProvider;

        public GrantsRealTimeDataEventHandler(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public async Task Handle(PersistedGrantAddedEvent @event)
        {
            // The push service is resolved before the mapping runs, so a missing registration
            // fails before any store lookups.
            var realTimeDataPushEventsService = serviceProvider.GetRequiredService<RealTimeDataPushEventsService>();
            var realTimeDataInfo = await GetRealTimeDataInfo(@event.Grant);
            await realTimeDataPushEventsService.OnAddAsync(realTimeDataInfo);
        }

        public async Task Handle(PersistedGrantRemovedEvent @event)
        {
            var realTimeDataPushEventsService = serviceProvider.GetRequiredService<RealTimeDataPushEventsService>();
            // The removed grant is still mapped in full; a client no longer in the store leaves
            // its client name null.
            var realTimeDataInfo = await GetRealTimeDataInfo(@event.Grant);
            await realTimeDataPushEventsService.OnDeleteAsync(realTimeDataInfo);
        }

        /// <summary>
        /// The mapping reads the current session and looks up the user and the client, so this
        /// await covers several store calls per event.
        /// </summary>
        private async Task<RealTimeDataEventInfo> GetRealTimeDataInfo(PersistedGrant grant)
        {
            GrantsViewModelService grantsViewModelService = serviceProvider.GetRequiredService<GrantsViewModelService>();
            ActiveSessionDTO data = await grantsViewModelService.BuildGrantActiveSessionDTOFrom(grant);
            // The source is the enum member's name as text, here "ActiveSessions", and the mapped
            // record is the payload.
            return new RealTimeDataEventInfo(AuthorizationServerRealTimeDataSource.ActiveSessions.ToString(), data);
        }
    }
}
