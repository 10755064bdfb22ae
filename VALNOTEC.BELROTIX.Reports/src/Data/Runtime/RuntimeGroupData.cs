/*
 * Builds the tree of grouped report data. Each RuntimeGroupData is one item of a DataGroup,
 * identified by a GroupKey, holding its field values and one child collection per sub-group.
 * RuntimeGroupDataCollection holds the items of one group and exposes them to data binding through
 * IBindingList and ITypedList. Items enter a collection through AddData, which rejects other
 * groups and duplicates and sets the item's Container. Field calculation starts at a collection,
 * descends into each item's children, then fills the item's own calculatable fields. Sorting
 * orders items of one group by their keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    /// <summary>
    /// One item of a data group. Equality needs the same DataGroup instance and equal keys, and the
    /// hash combines both, so collections find items with Contains and IndexOf through this.
    /// </summary>
    public class RuntimeGroupData : IComparable<RuntimeGroupData>, IComparable, IEquatable<RuntimeGroupData> {

        /// <summary>
        /// One child collection per sub-group; AddChild keeps an existing entry, SetChild replaces
        /// it.
        /// </summary>
        private readonly Dictionary<DataGroup, RuntimeGroupDataCollection> children;

        /// <summary>
        /// Group and key are required; Values and Container stay null until SetValues and
        /// AssignContainer are called.
        /// </summary>
        public RuntimeGroupData(DataGroup group, GroupKey key) {
            Group = group ?? throw new ArgumentNullException(nameof(group));
            Key = key ?? throw new ArgumentNullException(nameof(key));
            children = new Dictionary<DataGroup, RuntimeGroupDataCollection>();
        }

        public DataGroup Group { get; }

        public GroupKey Key { get; }

        public void SetValues(DataGroupValues groupValues) {
            Values = groupValues;
        }

        public DataGroupValues Values { get; private set; }

        /// <summary>
        /// Reads Values[field], so SetValues must have been called first.
        /// </summary>
        public bool HasValue(DataField field, DataValue value) => DataUtils.IsEquals(Values[field], value);

        /// <summary>
        /// A null group gives null. A group with no stored collection gets a new empty collection
        /// that is not kept in children, so adding items to it does not attach them here.
        /// </summary>
        public RuntimeGroupDataCollection GetChildren(DataGroup group) {
            if (group == null) {
                return null;
            }
            if (children.ContainsKey(group)) {
                return children[group];
            }
            return new RuntimeGroupDataCollection(group);
        }

        /// <summary>
        /// Walks depth-first and lazily. A matching child collection is yielded, and then the
        /// matches below it, so one call can return nested collections.
        /// </summary>
        public IEnumerable<RuntimeGroupDataCollection> SearchInnerChildren(string groupName) {
            foreach (var child in children) {
                if (StringUtils.IsMatch(child.Key.Name, groupName)) {
                    yield return child.Value;
                }
                var innerMatches = child.Value.SearchInnerChildren(groupName);
                foreach (var matches in innerMatches) {
                    yield return matches;
                }
            }
        }

        /// <summary>
        /// Matches the name exactly with ==. When no child group has it, the null key makes
        /// GetChildren return null rather than an empty collection.
        /// </summary>
        public RuntimeGroupDataCollection GetChildren(string name) {
            var key = children.Keys.FirstOrDefault(i => i.Name == name);
            return GetChildren(key);
        }

        public void AssignContainer(RuntimeGroupDataCollection container) {
            Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public RuntimeGroupDataCollection Container { get; private set; }

        /// <summary>
        /// Merges the other item's values into this one's; Values must be set on both items.
        /// </summary>
        public void Aggregate(RuntimeGroupData other) {
            Values.Aggregate(other.Values);
        }

        public void AddChild(RuntimeGroupDataCollection child) {
            if (!children.ContainsKey(child.Group)) {
                children.Add(child.Group, child);
            }
        }

        public void SetChild(RuntimeGroupDataCollection child) {
            children[child.Group] = child;
        }

        /// <summary>
        /// Children are calculated first, so their values are final when this level's calculators
        /// run. Fields whose calculation info yields no calculator keep their current value, and
        /// the container passed in is the collection holding this item.
        /// </summary>
        internal void CalculateFieldData(IDataContext dataContext, RuntimeGroupDataCollection container) {
            foreach (var childCollection in children.Values) {
                childCollection.CalculateFieldData(dataContext);
            }
            var fields = Group.GetCalculatableFields();
            foreach (var field in fields) {
                var calculator = DataUtils.GetCalculator(field.CalculationInfo);
                if (calculator != null) {
                    var calculatedValue = calculator.Calculate(field, this, container);
                    Values[field] = calculatedValue;
                }
            }
        }

        #region IComparable<RuntimeGroupData> Members

        /// <summary>
        /// A null other, or an item of a different group, compares as -1. Items of one group are
        /// ordered by their keys, so default keys 3 and 5 give a negative result.
        /// </summary>
        public int CompareTo(RuntimeGroupData other) {
            if (other == null) {
                return -1;
            }
            if (Group != other.Group) {
                return -1;
            }
            return Key.CompareTo(other.Key);
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Objects that are not RuntimeGroupData become null here and so compare as -1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo(obj as RuntimeGroupData);

        #endregion

        #region IEquatable<RuntimeGroupData> Members

        public bool Equals(RuntimeGroupData other) {
            return other != null && ReferenceEquals(Group, other.Group) && Key.Equals(other.Key);
        }

        public override bool Equals(object obj) => Equals(obj as RuntimeGroupData);

        public override int GetHashCode() => HashHelper.Combine(Group.GetHashCode(), Key.GetHashCode());

        #endregion

        /// <summary>
        /// Gives text such as "Region: North".
        /// </summary>
        public override string ToString() => Group.Name + ": " + Key.ToString();

    }

    public class RuntimeGroupDataGroupKeyComparer : IComparer, IComparer<RuntimeGroupData> {

        #region IComparer Members

        public int Compare(object x, object y) => Compare(x as RuntimeGroupData, y as RuntimeGroupData);

        #endregion

        #region IComparer<RuntimeGroupData> Members

        /// <summary>
        /// Both null give 0. A null x gives 1, and a null y gives -1 through CompareTo, so nulls
        /// sort after items.
        /// </summary>
        public int Compare(RuntimeGroupData x, RuntimeGroupData y) {
            if (x == null && y == null) {
                return 0;
            }
            else if (x != null) {
                return x.CompareTo(y);
            }
            return 1;
        }

        #endregion

        /// <summary>
        /// Shared instance that every new collection uses as its default Comparer.
        /// </summary>
        public static RuntimeGroupDataGroupKeyComparer Instance = new RuntimeGroupDataGroupKeyComparer();

    }

    public partial class RuntimeGroupDataCollection : IList<RuntimeGroupData>, IBindingList, ITypedList {

        /// <summary>
        /// The list passed to the constructor is used as is, not copied, so FilterBy results hold
        /// the same item instances.
        /// </summary>
        private List<RuntimeGroupData> items;

        public RuntimeGroupDataCollection(DataGroup group) : this(group, new List<RuntimeGroupData>()) { }

        public RuntimeGroupDataCollection(DataGroup group, List<RuntimeGroupData> items) {
            Group = group ?? throw new ArgumentNullException(nameof(group));
            this.items = items;
            Comparer = RuntimeGroupDataGroupKeyComparer.Instance;
        }

        public DataGroup Group { get; }

        /// <summary>
        /// Items are accepted only when they belong to this collection's own group.
        /// </summary>
        public bool IsCompatibleData(RuntimeGroupData item) => Group == item.Group;

        /// <summary>
        /// Settable, and Sort uses whatever comparer is set at call time.
        /// </summary>
        public IComparer<RuntimeGroupData> Comparer { get; set; }

        public void Sort() {
            items.Sort(Comparer);
        }

        /// <summary>
        /// The item must already be present, found by Equals; its values are merged into the stored
        /// instance, which is returned. If it is absent, IndexOf gives -1 and the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RuntimeGroupData Aggregate(RuntimeGroupData item) {
            var index = IndexOf(item);
            var current = this[index];
            current.Aggregate(item);
            return current;
        }

        /// <summary>
        /// Returns null for an item of another group or one equal to an item already present. On
        /// success it sets the item's Container to this collection and raises ItemAdded at its
        /// index.
        /// </summary>
        public RuntimeGroupData AddData(RuntimeGroupData item) {
            if (IsCompatibleData(item) && !Contains(item)) {
                items.Add(item);
                item.AssignContainer(this);
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, IndexOf(item)));
                return item;
            }
            return null;
        }

        /// <summary>
        /// Returns a new collection of the same group holding the items that pass HasValue. Those
        /// items keep this collection as their Container, since that constructor does not assign
        /// one.
        /// </summary>
        public RuntimeGroupDataCollection FilterBy(DataField field, DataValue value) {
            var filteredList = items.Where(i => i.HasValue(field, value)).ToList();
            return new RuntimeGroupDataCollection(Group, filteredList);
        }

        /// <summary>
        /// Gives the first matching item, or null when none matches.
        /// </summary>
        public RuntimeGroupData GetBy(DataField field, DataValue value) => items.FirstOrDefault(i => i.HasValue(field, value));

        public IEnumerable<RuntimeGroupDataCollection> SearchInnerChildren(string groupName) {
            foreach (var item in items) {
                var innerMatches = item.SearchInnerChildren(groupName);
                foreach (var innerMatch in innerMatches) {
                    yield return innerMatch;
                }
            }
        }

        /// <summary>
        /// Each item is calculated with this collection passed as its container.
        /// </summary>
        public void CalculateFieldData(IDataContext dataContext) {
            foreach (var item in items) {
                item.CalculateFieldData(dataContext, this);
            }
        }

        #region IList<RuntimeGroupData> Members

        public RuntimeGroupData this[int index] {
            get => items[index];
            // The setter replaces the item without a group check and raises no event.
            set => items[index] = value;
        }

        public int Count => items.Count;

        /// <summary>
        /// Reported as read-only, which makes the IBindingList Allow flags false; the mutating
        /// methods here do not check it.
        /// </summary>
        public bool IsReadOnly => true;

        /// <summary>
        /// The AddData result is discarded, so a rejected item is simply not added.
        /// </summary>
        public void Add(RuntimeGroupData item) => AddData(item);

        public void Clear() {
            items.Clear();
            // Raises Reset with index -1 after the list is emptied.
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public bool Contains(RuntimeGroupData item) => items.Contains(item);

        public void CopyTo(RuntimeGroupData[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public IEnumerator<RuntimeGroupData> GetEnumerator() => items.GetEnumerator();

        public int IndexOf(RuntimeGroupData item) => items.IndexOf(item);

        /// <summary>
        /// Checks only the group, not duplicates, and does not set the item's Container.
        /// </summary>
        public void Insert(int index, RuntimeGroupData item) {
            if (IsCompatibleData(item)) {
                items.Insert(index, item);
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        /// <summary>
        /// The index is read before removal so the ItemDeleted event reports where the item was.
        /// </summary>
        public bool Remove(RuntimeGroupData item) {
            var index = IndexOf(item);
            if (index < 0) {
                return false;
            }
            if (items.Remove(item)) {
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises no ListChanged event, unlike Remove.
        /// </summary>
        public void RemoveAt(int index) {
            items.RemoveAt(index);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        #endregion

        public override string ToString() => $"{Group.Name}: {items.Count}";

        #region ITypedList Members

        /// <summary>
        /// Builds one descriptor per group field in field order and ignores listAccessors; for
        /// example a group with 3 fields yields 3 properties.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
            var properties = new PropertyDescriptor[Group.FieldCount];
            for (int index = 0; index < Group.FieldCount; index++) {
                var field = Group.GetFieldAt(index);
                var descriptor = new RuntimeDataFieldPropertyDescriptor(field);
                properties[index] = descriptor;
            }
            return new PropertyDescriptorCollection(properties);
        }

        public string GetListName(PropertyDescriptor[] listAccessors) => Group.Name;

        #endregion

        #region IList Members

        public bool IsFixedSize => true;

        #endregion

        #region IList Members

        /// <summary>
        /// Values that are not RuntimeGroupData are stored as null.
        /// </summary>
        object IList.this[int index] { get => this[index]; set => this[index] = value as RuntimeGroupData; }

        #endregion

        #region IBindingList Members

        bool IBindingList.AllowEdit => !IsReadOnly;

        bool IBindingList.AllowNew => !IsReadOnly;

        bool IBindingList.AllowRemove => !IsReadOnly;

        bool IBindingList.IsSorted => true;

        public event ListChangedEventHandler ListChanged;

        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

        PropertyDescriptor IBindingList.SortProperty => null;

        bool IBindingList.SupportsChangeNotification => true;

        bool IBindingList.SupportsSearching => true;

        bool IBindingList.SupportsSorting => false;

        /// <summary>
        /// Returns -1 when the value was rejected or is not a RuntimeGroupData.
        /// </summary>
        public int Add(object value) {
            var data = value as RuntimeGroupData;
            Add(data);
            return IndexOf(data);
        }

        public bool Contains(object value) => Contains(value as RuntimeGroupData);

        public int IndexOf(object value) => IndexOf(value as RuntimeGroupData);

        public void Insert(int index, object value) => Insert(index, value as RuntimeGroupData);

        public void Remove(object value) => Remove(value as RuntimeGroupData);

        public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        #endregion

    }

}
