/*
 * Source of session ids; the default gives a new Guid on each call.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public interface ISessionProvider
    {
        Guid GetSession();
    }
}
