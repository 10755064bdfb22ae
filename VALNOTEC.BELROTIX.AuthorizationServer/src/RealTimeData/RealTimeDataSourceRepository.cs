/*
 * Keeps an in-memory list of real-time data sources, one per member name of
 * AuthorizationServerRealTimeDataSource, and looks them up by name, id or predicate. Names compare
 * case-insensitively with the current culture. Duplicate ids or names are ignored on add.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData
{
    public class RealTimeDataSourceRepository : IRealTimeDataSourceRepository
    {
        protected List<RealTimeDataSource> items;

        public RealTimeDataSourceRepository()
        {
            items = new List<RealTimeDataSource>();
            Load();
        }

        protected void Load()
        {
            var values = Enum.GetValues(typeof(AuthorizationServerRealTimeDataSource));
            foreach (var item in values)
            {
                // Each source gets a new Guid, so ids differ between repository instances and
                // across restarts; only names stay stable.
                RealTimeDataSource dataSource = new RealTimeDataSource(
                    id: Guid.NewGuid(),
                    name: Enum.GetName(typeof(AuthorizationServerRealTimeDataSource), item)
                );
                Add(dataSource);
            }
        }

        public RealTimeDataSource GetSourceByName(string sourceName)
        {
            // Returns null when no source has that name.
            return items.FirstOrDefault(i => i.Name.Equals(sourceName, StringComparison.CurrentCultureIgnoreCase));
        }

        public RealTimeDataSource GetSourceById(Guid id)
        {
            return items.FirstOrDefault(i => i.Id == id);
        }

        public void Add(RealTimeDataSource item)
        {
            // A duplicate, matched by id or by name, is dropped silently and does not replace the
            // stored entry.
            if (Contains(item))
            {
                return;
            }
            items.Add(item);
        }

        public bool Contains(RealTimeDataSource item)
        {
            return items.Any(i => i.Id == item.Id || i.Name.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase));
        }

        public RealTimeDataSource Find(Func<RealTimeDataSource, bool> searchCriteria)
        {
            return items.FirstOrDefault(searchCriteria);
        }
    }
}
