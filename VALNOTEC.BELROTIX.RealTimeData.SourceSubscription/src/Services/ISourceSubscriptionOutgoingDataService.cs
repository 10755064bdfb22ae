/*
 * Pushes data to a source and target's subscribers, optionally skipping the session given in
 * excludeSessionId.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public interface ISourceSubscriptionOutgoingDataService
    {
        Task Push(RealTimeDataSource source, string sourceId, object data, Guid? excludeSessionId = null);
    }
}
