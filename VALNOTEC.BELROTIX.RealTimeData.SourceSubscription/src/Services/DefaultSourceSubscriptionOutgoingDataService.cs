/*
 * Sends data to the sockets subscribed to one source and target. It looks up the subscription in
 * the shared SubscriptionManager without creating one.
 */
using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public class DefaultSourceSubscriptionOutgoingDataService : ISourceSubscriptionOutgoingDataService
    {
        private readonly SubscriptionManager subscriptionManager;
        private readonly ISocketMessageService messageService;

        public DefaultSourceSubscriptionOutgoingDataService(
            SubscriptionManager subscriptionManager,
            ISocketMessageService messageService)
        {
            this.subscriptionManager = subscriptionManager;
            this.messageService = messageService;
        }

        public async Task Push(RealTimeDataSource source, string sourceId, object data, Guid? excludeSessionId = null)
        {
            var subscription = subscriptionManager.GetSubscription(source, sourceId);
            // No subscription for the pair means no one to notify, so nothing is sent.
            if (subscription == null)
                return;

            // Leaving out the excluded session is left to GetSubscribers; a null value is passed
            // through as is.
            var subscribers = subscription.GetSubscribers(excludeSessionId);
            var sockets = subscribers.Select(s => s.Socket);
            // Sends go one at a time, each awaited before the next, so a send that throws stops
            // delivery to the sockets after it.
            foreach (var item in sockets)
            {
                await messageService.SendMessageAsync(item, data);
            }
        }
    }
}
