using System;
using System.Collections;
using System.ComponentModel;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    /// <summary>
    /// The rest of the binding list members: rows can be searched by a property value; sorting,
    /// indexes and new rows are not supported, as the list is read-only.
    /// </summary>
    public partial class RuntimeGroupDataCollection
    {
        public object SyncRoot => ((ICollection)items).SyncRoot;

        public bool IsSynchronized => false;

        void IBindingList.AddIndex(PropertyDescriptor property) => throw new NotImplementedException();

        object IBindingList.AddNew() => throw new NotImplementedException();

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotImplementedException();

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (Equals(property.GetValue(items[i]), key))
                    return i;
            }

            return -1;
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property) => throw new NotImplementedException();

        void IBindingList.RemoveSort() => throw new NotImplementedException();
    }
}
