/*
 * Handles a subscribe request from a socket. The payload is checked for a source name, copied, and
 * passed through every registered payload processor. Its source is then looked up by name, and the
 * socket is added to the shared subscription for that source and target. The three services are
 * resolved once in InitializeServicesCore and kept in fields, so they must be set before any
 * payload is handled.
 */
using VALNOTEC.BELROTIX.RealTimeData.Incoming;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers
{
    public class Subscribe : IncomingDataHandler<SubscribePayload>
    {
        private SubscriptionManager subscriptionManager;
        private IRealTimeDataSourceRepository sourceRepository;
        private ISubscriptionPayloadProcessorManager payloadProcessors;

        public Subscribe(string name)
            : base(name)
        {
        }

        protected override void InitializeServicesCore(IServiceProvider serviceProvider)
        {
            subscriptionManager = serviceProvider.GetRequiredService<SubscriptionManager>();
            sourceRepository = serviceProvider.GetRequiredService<IRealTimeDataSourceRepository>();
            payloadProcessors = serviceProvider.GetRequiredService<ISubscriptionPayloadProcessorManager>();
        }

        protected override void ValidatePayload(SubscribePayload payload)
        {
            base.ValidatePayload(payload);

            if (string.IsNullOrEmpty(payload.SourceName))
                throw new IncomingDataException(Name, "Source required.");
        }

        protected override SubscribePayload PreProcessPayload(SubscribePayload payload)
        {
            // A fresh copy is built, so the first processor receives an object other than the
            // caller's payload.
            SubscribePayload result = new SubscribePayload()
            {
                SessionId = payload.SessionId,
                SourceName = payload.SourceName,
                TargetId = payload.TargetId
            };
            // Processors run in descending Priority order, each taking the previous one's output;
            // with no processors the copy is returned unchanged.
            foreach (var item in payloadProcessors.GetProcessors())
            {
                result = item.Process(result);
            }
            return result;
        }

        /// <summary>
        /// Shared with Unsubscribe. An unknown source name throws, while a known source with no
        /// subscription yet for TargetId gets one created and stored.
        /// </summary>
        protected Subscription.Subscription GetSubscription(SubscribePayload payload)
        {
            RealTimeDataSource source = sourceRepository.GetSourceByName(payload.SourceName);
            if (source == null)
                throw new IncomingDataException(Name, $"Source does not exist.");
            return subscriptionManager.GetOrAddSubscription(source, payload.TargetId);
        }

        protected override void HandleCore(Socket source, SubscribePayload payload)
        {
            var subscription = GetSubscription(payload);
            subscription.AddSubscriber(source, payload.SessionId);
        }
    }
}
