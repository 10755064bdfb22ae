/*
 * Supplies sessions as a new random Guid on each call.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public class DefaultSessionProvider : ISessionProvider
    {
        public Guid GetSession()
            => Guid.NewGuid();
    }
}
