/*
 * Wraps a loaded RuntimeDataSource as a read-only, bindable list of RuntimeGroupData rows. Column
 * metadata is built per group: each field of a group becomes a RuntimeDataFieldPropertyDescriptor,
 * and each child collection registered for that group in the structure becomes a
 * RuntimeGroupPropertyDescriptor. A binder walks nested lists by passing a chain of accessors back
 * into GetItemProperties. Reading members forward to the underlying Data.Data collection. Most
 * mutating members throw NotImplementedException, but Clear forwards to the underlying collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class DataSource : ITypedList, IList, IBindingList, IEnumerable<RuntimeGroupData>
	{
		public DataSource(RuntimeDataSource data)
		{
			Data = data;
		}

		/// <summary>
		/// DataCollection and Name both dereference Data on every call, so Data must be non-null
		/// before any list member is used.
		/// </summary>
		public RuntimeDataSource Data { get; protected set; }

		public IList<RuntimeGroupData> DataCollection => Data.Data;

		/// <summary>
		/// Anything that is not a RuntimeGroupData becomes null here, and the typed overloads then
		/// receive that null.
		/// </summary>
		RuntimeGroupData Cast(object source) => source as RuntimeGroupData;

		public string Name => Data.Structure.Name;

		// Protected implementation of ITypedList.GetItemProperties
		protected virtual PropertyDescriptorCollection GetItemPropertiesCore(PropertyDescriptor[] listAccessors)
		{
			// If listAccessors are defined, lookup for the respective Group of childs and use it
			// If not, use group data for this DataSource
			DataGroup group = null;

			// Only the last accessor in the chain counts. For a chain [orders, lines], the
			// properties of the lines group are returned.
			if (listAccessors != null && listAccessors.Length > 0)
			{
				var groupAccessor = listAccessors[listAccessors.Length - 1] as RuntimeGroupPropertyDescriptor;

				if (groupAccessor != null)
				{
					group = groupAccessor.Group;
				}
				else
				{
					// If the last accessor is not a group descriptor (for example, a field
					// descriptor), no properties are returned.
					return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
				}
			}
			else
			{
				// With no accessors the request is for the top level, so the group of the root
				// data collection is used.
				group = Data.Data.Group;
			}

			return GetGroupProperties(group);
		}

		protected virtual PropertyDescriptorCollection GetGroupProperties(DataGroup group)
		{
			var collections = Data.Structure.GetCollections(group.Name);

			// Fields come first and child collections after them. A group with 3 fields and 2
			// collections yields slots 0–2 for fields and slots 3–4 for collections.
			var props = new PropertyDescriptor[group.FieldCount + collections.Count];

			for (int i = 0; i < group.FieldCount; i++)
			{
				var fieldProperty = new RuntimeDataFieldPropertyDescriptor(group.GetFieldAt(i));
				props[i] = fieldProperty;
			}

			for (int i = 0; i < collections.Count; i++)
			{
				// Each child collection is wrapped in a new DataGroup, so a later call with this
				// descriptor as the last accessor describes that collection's columns.
				var groupProperty = new RuntimeGroupPropertyDescriptor(new DataGroup(collections[i]));
				props[i + group.FieldCount] = groupProperty;
			}

			return new PropertyDescriptorCollection(props);
		}

		public override string ToString() => Name;

		#region ITypedList implementation

		// GetItemProperties
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return GetItemPropertiesCore(listAccessors);
		}

		// GetListName
		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			// The list name is the structure name whatever accessors are passed.
			return Name;
		}

		#endregion

		#region IList implementation

		// Typed enumerator over the data collection
		IEnumerator<RuntimeGroupData> IEnumerable<RuntimeGroupData>.GetEnumerator()
		{
			// The typed and untyped enumerators both iterate DataCollection directly.
			return DataCollection.GetEnumerator();
		}

		// this
		public object this[int index] { get { return DataCollection[index]; } set { throw new NotImplementedException(); } }

		// IsReadOnly
		public bool IsReadOnly => true;

		// IsFixedSize
		public bool IsFixedSize => true;

		// Count
		public int Count => DataCollection.Count;

		// SyncRoot
		public object SyncRoot => throw new NotImplementedException();

		// IsSynchronized
		public bool IsSynchronized => throw new NotImplementedException();

		// Add
		public int Add(object value) => Add(Cast(value));
		/// <summary>
		/// The list reports IsReadOnly and IsFixedSize as true, so adding rows is not supported.
		/// </summary>
		public int Add(RuntimeGroupData value) => throw new NotImplementedException();

		// Clear
		public void Clear() => DataCollection.Clear();

		// Contains
		public bool Contains(object value) => Contains(Cast(value));
		/// <summary>
		/// A wrong-typed argument reaches the underlying Contains as null.
		/// </summary>
		public bool Contains(RuntimeGroupData value) => DataCollection.Contains(value);

		// CopyTo
		public void CopyTo(Array array, int index) => CopyTo(array as RuntimeGroupData[], index);
		/// <summary>
		/// An array that is not a RuntimeGroupData[] arrives here as null through the untyped
		/// overload.
		/// </summary>
		public void CopyTo(RuntimeGroupData[] array, int index)
		{
			// In that case nothing is copied and no error is raised.
			if (array != null)
				DataCollection.CopyTo(array, index);
		}

		// GetEnumerator
		public IEnumerator GetEnumerator()
		{
			return DataCollection.GetEnumerator();
		}

		// IndexOf
		public int IndexOf(object value) => IndexOf(Cast(value));
		/// <summary>
		/// The untyped overload funnels wrong-typed values here as null.
		/// </summary>
		public int IndexOf(RuntimeGroupData value)
		{
			// Null, including a wrong-typed argument, is reported as not found rather than
			// searched for.
			if (value == null)
				return -1;

			return DataCollection.IndexOf(value);
		}

		// Insert
		public void Insert(int index, object value) => Insert(index, Cast(value));
		/// <summary>
		/// Inserting is not supported.
		/// </summary>
		public void Insert(int index, RuntimeGroupData value) => throw new NotImplementedException();

		// Remove
		public void Remove(object value) => Remove(Cast(value));
		/// <summary>
		/// Removing is not supported.
		/// </summary>
		public void Remove(RuntimeGroupData value) => throw new NotImplementedException();

		// RemoveAt
		public void RemoveAt(int index) => throw new NotImplementedException();
		#endregion

		#region IBindingList implementation

		// ListChanged
		event ListChangedEventHandler IBindingList.ListChanged { add { } remove { } }

		// AllowEdit
		bool IBindingList.AllowEdit => !IsReadOnly;

		// AllowNew
		bool IBindingList.AllowNew => !IsReadOnly;

		// AllowRemove
		bool IBindingList.AllowRemove => !IsReadOnly;

		// IsSorted
		bool IBindingList.IsSorted => true;

		// SortDirection
		ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

		// SortProperty
		PropertyDescriptor IBindingList.SortProperty => null;

		// SupportsChangeNotification
		bool IBindingList.SupportsChangeNotification => true;

		// SupportsSearching
		bool IBindingList.SupportsSearching => true;

		// SupportsSorting
		bool IBindingList.SupportsSorting => false;

		// AddIndex
		void IBindingList.AddIndex(PropertyDescriptor property) => throw new NotImplementedException();

		// AddNew
		object IBindingList.AddNew() => throw new NotImplementedException();

		// ApplySort
		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotImplementedException();

		// Find
		int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotImplementedException();

		// RemoveIndex
		void IBindingList.RemoveIndex(PropertyDescriptor property) => throw new NotImplementedException();

		// RemoveSort
		void IBindingList.RemoveSort() => throw new NotImplementedException();
		#endregion
	}
}
