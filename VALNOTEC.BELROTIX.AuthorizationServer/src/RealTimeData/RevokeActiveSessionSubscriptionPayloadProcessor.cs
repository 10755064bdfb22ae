/*
 * Rewrites subscription payloads for the access-token revocation source so that their target id
 * becomes the hashed reference-token key. Payloads for every other source pass through unchanged.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services;
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData
{
    public class RevokeActiveSessionSubscriptionPayloadProcessor : ISubscriptionPayloadProcessor
    {
        private readonly IServiceProvider provider;

        public RevokeActiveSessionSubscriptionPayloadProcessor(IServiceProvider provider)
        {
            this.provider = provider;
            // Name is the type's full name, fixed at construction.
            Name = GetType().FullName;
        }

        public int Priority => int.MaxValue;

        public string Name { get; private set; }

        public SubscribePayload Process(SubscribePayload payload)
        {
            if (StringUtils.IsMatch(payload.SourceName, AuthorizationServerRealTimeDataSource.AccessTokenRevokation.ToString()))
            {
                // The payload object is changed in place and also returned.
                payload.TargetId = ReferenceTokenHashGenerator.GetHashedKey(payload.TargetId, "reference_token");
            }
            return payload;
        }
    }
}
