/*
 * Holds the per-read state of DataReader. It keeps runtime groups built once from the structure's
 * group descriptors and looked up by name, the reader and loaded data cached for each group, and
 * the item currently being read in each group. Since DataGroup equality compares only Name, groups
 * key the dictionaries by name in effect.
 */
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public class DataReaderContext : IDataReaderContext
    {
        private Dictionary<DataGroup, DataGroupReader> readerCache;
        private Dictionary<DataGroup, object> dataCache;
        private Dictionary<DataGroup, object> currentData;
        private Dictionary<string, DataGroup> groups;

        public DataReaderContext(DataSourceStructure structure)
        {
            readerCache = new Dictionary<DataGroup, DataGroupReader>();
            dataCache = new Dictionary<DataGroup, object>();
            currentData = new Dictionary<DataGroup, object>();
            DataStructure = structure;
            groups = new Dictionary<string, DataGroup>();
            // Adding by name throws ArgumentException when two descriptors share a name.
            foreach (var group in structure.Structure.Keys)
            {
                groups.Add(group.Name, new DataGroup(@group));
            }
        }

        public DataSourceStructure DataStructure { get; }

        public DataGroup GetGroup(string name)
        {
            if (groups.ContainsKey(name))
            {
                return groups[name];
            }
            return null;
        }

        public DataGroupReader GetGroupDataReader(DataGroup group)
        {
            if (readerCache.ContainsKey(group))
            {
                return readerCache[group];
            }
            return null;
        }

        /// <summary>
        /// Keeps one entry per group, overwritten by each item, so only the item being read is
        /// visible.
        /// </summary>
        public void SetCurrentData(DataGroup group, object data)
        {
            currentData[group] = data;
        }

        public void RemoveCurrentData(DataGroup group)
        {
            if (currentData.ContainsKey(group))
            {
                currentData.Remove(group);
            }
        }

        public object GetCurrentData(DataGroup group)
        {
            if (currentData.ContainsKey(group))
            {
                return currentData[group];
            }
            return null;
        }

        /// <summary>
        /// Replaces any reader already stored for the group.
        /// </summary>
        public void AddGroupDataReader(DataGroup group, DataGroupReader reader)
        {
            readerCache[group] = reader;
        }

        /// <summary>
        /// Checks the key and not the value, so a stored null still counts as stored data.
        /// </summary>
        public bool HasStoredData(DataGroup @group)
        {
            return dataCache.ContainsKey(@group);
        }

        public object GetData(DataGroup @group)
        {
            if (HasStoredData(@group))
            {
                return dataCache[@group];
            }
            return null;
        }

        public void StoreData(DataGroup @group, object data)
        {
            dataCache[@group] = data;
        }
    }
}
