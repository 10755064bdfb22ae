/*
 * Defines how one data group is loaded and turned into runtime rows. The base class fixes the
 * order for each item: Prepare, then the key, then an empty RuntimeGroupData, then one DataValue
 * per group field. Loading, permission to cache and filtering against a parent item are
 * overridable hooks. The generic layer seals the object-typed hooks, casts each item to TData
 * before calling typed overloads, and checks loaded data. The child layers cut a loaded collection
 * down to the items of one parent item; the last one does this by grouping the whole collection by
 * parent key once, right after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public abstract class DataGroupReader
    {
        protected abstract GroupKey CreateKey(object source, IDataContext context);

        protected abstract DataValue ReadValue(DataField field, object source, IDataReaderContext dataReaderContext, IDataContext context);

        protected abstract IDataLoader GetDataLoader(IDataContext context);

        public DataGroupReader(DataGroup group)
        {
            Group = group ?? throw new ArgumentNullException(nameof(group));
        }

        public DataGroup Group { get; }
        public string Name => Group.Name;

        public void Initialize(IDataReaderContext dataReaderContext, IDataContext context)
        {
            InitializeCore(dataReaderContext, context);
        }

        protected virtual void InitializeCore(IDataReaderContext dataReaderContext, IDataContext context)
        {
        }

        /// <summary>
        /// Turns one loaded item into group data; Prepare runs before the key and values are read,
        /// so a derived reader can set up per-item state that CreateKey and ReadValue then use.
        /// </summary>
        public RuntimeGroupData ReadSource(object source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            Prepare(source, dataReaderContext, context);
            var key = GetKey(source, context);
            var groupData = CreateGroupData(key, context);

            var values = Read(source, dataReaderContext, context);
            groupData.SetValues(values);

            return groupData;
        }

        protected virtual RuntimeGroupData CreateGroupData(GroupKey key, IDataContext context)
        {
            return new RuntimeGroupData(Group, key);
        }

        public DataGroupValues Read(object source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var groupValue = CreateGroupValue(context);

            Read(source, groupValue, dataReaderContext, context);
            return groupValue;
        }

        protected virtual void Prepare(object source, IDataReaderContext dataReaderContext, IDataContext context) { }

        public GroupKey GetKey(object source, IDataContext context)
        {
            return CreateKey(source, context);
        }

        protected virtual DataGroupValues CreateGroupValue(IDataContext context)
        {
            return new DataGroupValues(Group);
        }

        /// <summary>
        /// Fills slot i with the value for the group's field at index i, so values line up with
        /// DataGroup.GetFieldAt; ReadValue is called once per field, appended key fields included.
        /// </summary>
        protected virtual void Read(object source, DataGroupValues groupValues, IDataReaderContext dataReaderContext, IDataContext context)
        {
            for (int i = 0; i < Group.FieldCount; i++)
            {
                var groupField = Group.GetFieldAt(i);
                var value = ReadValue(groupField, source, dataReaderContext, context);

                groupValues[i] = value;
            }
        }

        public async Task<object> GetData(IDataContext context)
        {
            return await GetDataCore(context);
        }

        protected virtual async Task<object> GetDataCore(IDataContext context)
        {
            return await GetDataLoader(context).GetData(context);
        }

        /// <summary>
        /// Lets DataReader keep the loaded data for the rest of a read and reuse it for every
        /// parent item; a reader returning false is loaded again each time its group is read.
        /// </summary>
        public bool CanCache => CanCacheCore();
        protected virtual bool CanCacheCore()
        {
            return true;
        }

        public object FilterData(object data, object parent, IDataContext context,IDataReaderContext readerContext)
        {
            return FilterDataCore(data, parent, context,readerContext);
        }

        protected virtual object FilterDataCore(object data, object parent, IDataContext context, IDataReaderContext readerContext)
        {
            return data;
        }

        /// <summary>
        /// Drops as many trailing characters as the name DataGroupReader has, without checking for
        /// that suffix: OrderDataGroupReader, 20 characters, gives its first 5, Order. A type name
        /// shorter than 15 characters makes Substring throw.
        /// </summary>
        public static string GetName(Type type)
        {
            return type.Name.Substring(0, type.Name.Length - nameof(DataGroupReader).Length);
        }
    }

    public abstract class DataGroupReader<TData>: DataGroupReader
    {
        protected abstract DataValue ReadValue(DataField field, TData source, IDataReaderContext dataReaderContext, IDataContext context);
        protected abstract GroupKey CreateKey(TData source, IDataContext context);

        public DataGroupReader(DataGroup group) : base(group) { }

        /// <summary>
        /// Any source that is not a TData, null included, throws InvalidCastException, so the typed
        /// hooks below receive a non-null TData.
        /// </summary>
        protected TData Cast(object source)
        {
            if (source is TData data)
            {
                return data;
            }
            throw new InvalidCastException();
        }

        /// <summary>
        /// Null data, which means there is nothing to read, passes validation. Other loaded data
        /// must be a TData, a collection of TData, or whatever a derived class accepts.
        /// </summary>
        protected sealed override async Task<object> GetDataCore(IDataContext context)
        {
            var data = await GetDataFromSource(context);

            // Throws InvalidCastException for non-null data that IsSourceDataValidCore rejects,
            // before anything is returned or cached.
            IsSourceDataValid(data);

            if (data == null)
            {
                // For a reference TData this is null again, which DataReader treats as nothing to
                // read; for a value type it is the boxed default, read as one item.
                return default(TData);
            }

            return data;
        }

        protected virtual async Task<object> GetDataFromSource(IDataContext context)
        {
            return await base.GetDataCore(context);
        }

        protected void IsSourceDataValid(object data)
        {
            if (data != null && !IsSourceDataValidCore(data))
            {
                throw new InvalidCastException();
            }
        }

        protected virtual bool IsSourceDataValidCore(object data)
        {
            if (data is TData)
            {
                return true;
            }

            if (data is IEnumerable<TData>)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only collections of TData go through FilterCollectionData; a single item or other data
        /// is returned unchanged.
        /// </summary>
        protected override object FilterDataCore(object data, object parent, IDataContext context, IDataReaderContext readerContext)
        {
            if (data is IEnumerable<TData> en)
            {
                return FilterCollectionData(en, parent, context);
            }

            return base.FilterDataCore(data, parent, context, readerContext);
        }

        protected virtual IEnumerable<TData> FilterCollectionData(IEnumerable<TData> data, object parent, IDataContext context)
        {
            return data;
        }

        protected sealed override void Read(object source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, IDataContext context)
        {
            Read(Cast(source), groupValue, dataReaderContext, context);
        }

        /// <summary>
        /// The base call is not virtual, so it runs the field loop of DataGroupReader, whose
        /// ReadValue calls come back through the sealed override and Cast to the typed ReadValue.
        /// </summary>
        protected virtual void Read(TData source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, IDataContext context)
        {
            base.Read(source, groupValue, dataReaderContext, context);
        }

        protected sealed override void Prepare(object source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            Prepare(Cast(source), dataReaderContext, context);
        }

        protected virtual void Prepare(TData source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            base.Prepare(source, dataReaderContext, context);
        }

        protected sealed override DataValue ReadValue(DataField field, object source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            return ReadValue(field, Cast(source), dataReaderContext, context);
        }

        protected sealed override GroupKey CreateKey(object source, IDataContext context)
        {
            return CreateKey(Cast(source), context);
        }
    }

    public abstract class ChildDataGroupReader<TData, TParentData> : DataGroupReader<TData>
    {
        public ChildDataGroupReader(DataGroup group) : base(group)
        {
        }

        protected override bool IsSourceDataValidCore(object data)
        {
            if (base.IsSourceDataValidCore(data))
            {
                return true;
            }

            if (data is IEnumerable<TData>)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sealed so derived readers filter against a typed parent; a parent that is not a
        /// TParentData, null included, leaves the collection unfiltered.
        /// </summary>
        protected sealed override IEnumerable<TData> FilterCollectionData(IEnumerable<TData> data, object parent, IDataContext context)
        {
            if (parent is TParentData parentData)
            {
                return FilterCollectionData(data, parentData, context);
            }

            return base.FilterCollectionData(data, parent, context);
        }

        protected virtual IEnumerable<TData> FilterCollectionData(IEnumerable<TData> data, TParentData parent, IDataContext context)
        {
            return data;
        }
    }

    /// <summary>
    /// Items are grouped by GetParentKey(TData) right after loading, and each parent then gets its
    /// slice through GetParentKey(TParentData, ...). Because the lookup is what DataReader caches,
    /// the grouping is built once per read and not once per parent.
    /// </summary>
    public abstract class ChildKeyCollectionDataGroupReader<TData, TParentData, TParentDataKey> : ChildDataGroupReader<TData, TParentData>
    {
        public ChildKeyCollectionDataGroupReader(DataGroup group) : base(group)
        {
        }

        /// <summary>
        /// The lookup built in GetDataFromSource passes through this cast check when the base
        /// checks do not accept it.
        /// </summary>
        protected override bool IsSourceDataValidCore(object data)
        {
            if (base.IsSourceDataValidCore(data))
            {
                return true;
            }

            if (CastData(data) != null)
            {
                return true;
            }

            return false;
        }

        protected ILookup<TParentDataKey, TData> CastData(object data)
        {
            return data as ILookup<TParentDataKey, TData>;
        }

        protected override object FilterDataCore(object data, object parent, IDataContext context, IDataReaderContext readerContext)
        {
            // Only a lookup paired with a typed parent is filtered, by the parent's key; ILookup
            // returns an empty sequence for a key with no items. Any other data comes back
            // unchanged, without the collection filtering of the base classes.
            if (data is ILookup<TParentDataKey, TData> lo && parent is TParentData parentData)
            {
                var key = GetParentKey(parentData, readerContext);
                return lo[key];
            }

            return data;
        }

        protected abstract TParentDataKey GetParentKey(TData data);
        protected abstract TParentDataKey GetParentKey(TParentData data, IDataReaderContext dataReaderContext);

        /// <summary>
        /// Collections are grouped by the single-argument GetParentKey; a lone item or other data
        /// is returned as loaded.
        /// </summary>
        protected override async Task<object> GetDataFromSource(IDataContext context)
        {
            var source = await base.GetDataFromSource(context);
            if (source is IEnumerable<TData> collection)
            {
                return collection.ToLookup(GetParentKey);
            }

            return source;
        }
    }
}
