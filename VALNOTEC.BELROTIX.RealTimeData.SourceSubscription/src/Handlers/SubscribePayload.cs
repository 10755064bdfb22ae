/*
 * Request body for subscribe and unsubscribe; Subscribe's own check requires only SourceName.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers
{
    public class SubscribePayload
    {
        public string SourceName { get; set; }
        public string TargetId { get; set; }
        public Guid? SessionId { get; set; }
    }
}
