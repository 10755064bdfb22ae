/*
 * Reads a whole runtime data source, starting at the top group and recursing depth-first into each
 * item's child groups. Each read creates a reader context that caches group readers and loaded
 * data and tracks the item currently being read in each group. Child readers can therefore see
 * their ancestors' items while they run. Data for a cacheable group is loaded once and filtered
 * against each parent item, and each collection is sorted after its items are added.
 */
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;
using System;
using System.Collections;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public abstract class DataReader
    {
        protected readonly DataSourceStructure structure;
        protected IDataReaderContext dataReaderContext;
        private readonly IDataGroupReaderStore groupStore;

        public DataReader(DataSourceStructure structure, IDataGroupReaderStore groupStore)
        {
            this.structure = structure ?? throw new ArgumentNullException(nameof(structure));
            this.groupStore = groupStore ?? throw new ArgumentNullException(nameof(groupStore));
        }

        public async Task<RuntimeDataSource> Read(IDataContext context)
        {
            // A new reader context per call keeps reader and data caches from carrying over
            // between reads; the data source is registered on the context before reading starts.
            dataReaderContext = CreateDataReaderContext(context);
            var dataSource = CreateDataSource(context);
            context.SetDataSource(dataSource);

            await ReadCore(context,dataSource);
            CheckEmptyDataSource(dataSource);

            return dataSource;
        }

        private void CheckEmptyDataSource(RuntimeDataSource dataSource)
        {
            var isEmpty = IsEmptyDataSource(dataSource);
            dataSource.SetEmpty(isEmpty);
        }

        protected virtual bool IsEmptyDataSource(RuntimeDataSource dataSource)
        {
            if (dataSource == null)
            {
                return true;
            }

            if (dataSource.Data.Count == 0)
            {
                return true;
            }

            return false;
        }

        protected virtual IDataReaderContext CreateDataReaderContext(IDataContext context)
        {
            return new DataReaderContext(structure);
        }

        protected virtual RuntimeDataSource CreateDataSource(IDataContext context)
        {
            return new RuntimeDataSource(structure);
        }

        protected virtual async Task ReadCore(IDataContext context,RuntimeDataSource dataSource)
        {
            var group = structure.TopGroup;
            var groupData = CreateGroupCollection(group);
            dataSource.SetData(groupData);

            await ReadGroup(context, groupData);
        }

        /// <summary>
        /// parentSource is the item of the enclosing group; it is null for the top group, and only
        /// then is the loaded data read unfiltered.
        /// </summary>
        protected async Task ReadGroup(IDataContext context, RuntimeGroupDataCollection container ,object parentSource = null)
        {
            var group = container.Group;
            var groupReader = GetGroupReader(group, context);

            if (groupReader == null)
            {
                throw new ArgumentNullException();
            }

            var sources = await GetData(groupReader, context);
            // Null data leaves the container empty; for a child group, ReadGroupItem then does not
            // attach it.
            if (sources == null)
            {
                return;
            }

            if (parentSource != null)
            {
                sources = groupReader.FilterData(sources, parentSource,context,dataReaderContext);
            }

            // A sequence yields one item per element, and the container is sorted once after all
            // are added; any other object is read as a single item.
            if (sources is IEnumerable en)
            {
                foreach (var source in en)
                {
                    dataReaderContext.SetCurrentData(group, source);
                    await ReadGroupItem(source, groupReader, context, container);
                }
                container.Sort();
            }
            else
            {
                dataReaderContext.SetCurrentData(group, sources);
                await ReadGroupItem(sources, groupReader, context, container);
            }

            // Clears the current item once the group is done, so code running afterwards does not
            // see this group's last item.
            dataReaderContext.RemoveCurrentData(group);
        }

        protected async Task ReadGroupItem(object item, DataGroupReader groupReader, IDataContext context, RuntimeGroupDataCollection container)
        {
            var group = container.Group;
            var groupData = groupReader.ReadSource(item, dataReaderContext, context);
            // Continues with the instance AddData returns, which is where the children are
            // attached.
            groupData = container.AddData(groupData);

            var childGroups = structure.GetCollections(group.Name);
            foreach (var childGroup in childGroups)
            {
                var childGroupDataCollection = CreateGroupCollection(childGroup);

                // Passing the item as parent lets the child reader filter the shared loaded data
                // down to this item's children.
                await ReadGroup(context, childGroupDataCollection, item);

                if (childGroupDataCollection.Count > 0)
                {
                    groupData.AddChild(childGroupDataCollection);
                }
            }
        }

        protected async Task<object> GetData(DataGroupReader groupReader, IDataContext context)
        {
            var group = groupReader.Group;

            // A stored null counts as cached, so its loader is not called again.
            if (dataReaderContext.HasStoredData(group))
            {
                return dataReaderContext.GetData(group);
            }
            var data = await groupReader.GetData(context);

            if (groupReader.CanCache)
            {
                dataReaderContext.StoreData(group, data);
            }
            return data;
        }

        protected DataGroupReader GetGroupReader(DataGroup group, IDataContext context)
        {
            var reader = dataReaderContext.GetGroupDataReader(group);

            if (reader == null)
            {
                reader = GetGroupReaderCore(group, context);
                // Each reader is initialized once per read, right before it is cached.
                reader.Initialize(dataReaderContext, context);
                dataReaderContext.AddGroupDataReader(group, reader);
            } 

            return reader;
        }

        protected virtual DataGroupReader GetGroupReaderCore(DataGroup group, IDataContext context)
        {
            return groupStore.GetGroupReader(group);
        }

        protected RuntimeGroupDataCollection CreateGroupCollection(DataGroupDescriptor group)
        {
            // Resolves the runtime group from the reader context by name, so all collections of a
            // group share one DataGroup instance.
            return new RuntimeGroupDataCollection(dataReaderContext.GetGroup(group.Name));
        }
    }
}
