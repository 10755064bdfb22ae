/*
 * Reuses Subscribe's validation, processing and lookup but removes the socket instead; because the
 * lookup goes through GetOrAddSubscription, a missing subscription is created before the removal.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers
{
    public class Unsubscribe : Subscribe
    {
        public Unsubscribe(string name)
            : base(name)
        {

        }
        protected override void HandleCore(Socket source, SubscribePayload command)
        {
            var subscription = GetSubscription(command);
            subscription.RemoveSubscriber(source);
        }
    }
}
