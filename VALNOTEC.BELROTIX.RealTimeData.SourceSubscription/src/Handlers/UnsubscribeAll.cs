/*
 * Handler, marked with OnDisconnectHandler, that detaches a socket from every item the
 * SubscriptionManager holds. InitializeServices must run before Handle, because it resolves the
 * manager from the service provider. Handle ignores the payload and calls RemoveSubscriber with
 * the source socket on each item.
 */
using System;
using VALNOTEC.BELROTIX.RealTimeData.Incoming;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers
{
    [OnDisconnectHandler]
    public class UnsubscribeAll : IIncomingDataHandler
    {
        public Type DataType => null;

        public UnsubscribeAll(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        private SubscriptionManager subscriptionManager;

        public void InitializeServices(IServiceProvider serviceProvider)
        {
            subscriptionManager = serviceProvider.GetRequiredService<SubscriptionManager>();
        }

        public void Handle(Socket source, object payload)
        {
            // Items the socket never joined are visited too, and the result of each
            // RemoveSubscriber call is discarded.
            foreach (var item in subscriptionManager.Items)
            {
                item.RemoveSubscriber(source);
            }
        }
    }
}
