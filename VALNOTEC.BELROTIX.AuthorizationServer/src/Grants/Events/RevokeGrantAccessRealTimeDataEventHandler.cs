/*
 * On a grant removal, pushes a real-time delete under the AccessTokenRevokation source. It handles
 * the same event type as GrantsRealTimeDataEventHandler but sends only the grant key, not a mapped
 * session record.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData;
using VALNOTEC.BELROTIX.RealTimeData.Events;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events
{
    public class RevokeGrantAccessRealTimeDataEventHandler : IEventHandler<PersistedGrantRemovedEvent>
    {
        private readonly IServiceProvider serviceProvider;

        public RevokeGrantAccessRealTimeDataEventHandler(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public async Task Handle(PersistedGrantRemovedEvent @event)
        {
            var realTimeDataPushEventsService = serviceProvider.GetRequiredService<RealTimeDataPushEventsService>();
            // @event.Grant must be non-null; its Key goes in as the first argument and again as
            // the data.
            await realTimeDataPushEventsService.
                OnDeleteAsync(new RealTimeDataEventInfo(@event.Grant.Key,
                source: AuthorizationServerRealTimeDataSource.AccessTokenRevokation.ToString(),
                data: @event.Grant.Key));
        }
    }
}
