/*
 * Holds built DataSource objects in a thread-safe dictionary keyed by report and data source name.
 * Retrieve removes the entry it returns, so each stored item is handed out once.
 */
using System;
using System.Collections.Concurrent;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class DefaultReportRuntimeDataSourceCache : IReportRuntimeDataSourceCache
	{
		ConcurrentDictionary<ReportRuntimeDataSourceCacheKey, DataSource> cache;

		public DefaultReportRuntimeDataSourceCache()
		{
			cache = new ConcurrentDictionary<ReportRuntimeDataSourceCacheKey, DataSource>();
		}

		public bool Contains(ReportRuntimeDataSourceCacheKey key)
		{
			return cache.ContainsKey(key);
		}

		public DataSource Retrieve(ReportRuntimeDataSourceCacheKey key)
		{
			// If the key is absent this throws InvalidOperationException, so callers check
			// Contains first.
			if (cache.TryRemove(key, out DataSource item))
			{
				return item;
			}
			else
				throw new InvalidOperationException();
		}

		public void Store(ReportRuntimeDataSourceCacheKey key, DataSource item)
		{
			// If the key is already present, the stored item is kept and the new one is dropped
			// without error.
			cache.TryAdd(key, item);
		}
	}
}
