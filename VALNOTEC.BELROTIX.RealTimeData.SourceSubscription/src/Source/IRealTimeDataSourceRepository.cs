/*
 * Stores data sources. Subscribe resolves sources with GetSourceByName and rejects the request
 * when the result is null.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source
{
    public interface IRealTimeDataSourceRepository
    {
        RealTimeDataSource GetSourceByName(string sourceName);
        RealTimeDataSource GetSourceById(Guid id);
        void Add(RealTimeDataSource item);
        bool Contains(RealTimeDataSource item);
        RealTimeDataSource Find(Func<RealTimeDataSource, bool> searchCriteria);
    }
}
