/*
 * A step that rewrites a subscribe payload. Higher Priority runs first, and a later processor with
 * a matching Name is dropped by the manager.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public interface ISubscriptionPayloadProcessor
    {
        int Priority { get; }

        string Name { get; }

        SubscribePayload Process(SubscribePayload source);
    }
}
