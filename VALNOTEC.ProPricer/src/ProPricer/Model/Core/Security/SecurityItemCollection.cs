using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.Security
{
    using System.Collections;
    using System.Collections.Generic;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;

    /// <summary>
    /// Contains a hierarchical collection of <see cref="SecurityItem"/> objects that belong to a category.
    /// </summary>
    /// <seealso cref="SecurityItem"/>
    public abstract class SecurityItemCollection : ITrackableComponent, INameProvider, ICoreObservableCollection, ICountedEnumerable<SecurityItem>, IMapper<SecurityItem, object>, IComparer<object>
    {
        /// <summary>
        /// Gets the <see cref="PermissionInfoType"/> that each member of the category defines.
        /// </summary>
        public abstract PermissionInfoType Type { get; }

        /// <summary>
        /// Gets the owning <see cref="SecurityManager"/> instance.
        /// </summary>
        protected abstract SecurityManager GetOwner();

        /// <summary>
        /// Gets the container of the current instance, which is a <see cref="SecurityItem"/>.
        /// </summary>
        protected abstract SecurityItem GetParent();

        /// <summary>
        /// Gets the name of the currently loaded security category.
        /// </summary>
        protected abstract string GetName();

        /// <summary>
        /// Gets the collection of <see cref="SecurityItem"/> objects, each of which represents a security category or an individual permission item.
        /// </summary>
        protected abstract IReadOnlyList<SecurityItem> GetItems();

        /// <summary>
        /// Gets the collection entries that may be used to retrieve the elements in the instance sorted in ascending order of key value.
        /// </summary>
        protected abstract IEnumerable<SecurityItem> GetItemsOrdered();

        /// <summary>
        /// Returns a transformation key that represents the specified item.
        /// </summary>
        /// <param name="item">The security item.</param>
        /// <returns>The transformation key representing the specified item.</returns>
        protected abstract object GetKeyCore(SecurityItem item);

        /// <summary>
        /// When implemented on an inherited class, compares two keys and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="key1">The first key to compare.</param>
        /// <param name="key2">The second key to compare.</param>
        /// <returns>A signed integer that indicates the relative values of <paramref name="key1"/> and <paramref name="key2"/>.</returns>
        /// <remarks>
        /// <paramref name="key1"/> and <paramref name="key2"/> are not equal so they need not be handled by implementations.
        /// Both parameters will be supplied by this class and will not be null.
        /// </remarks>
        protected abstract int CompareKeysCore(object key1, object key2);

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        protected abstract void DisposeCore();

        /// <summary>
        /// Because the constructor is internal, only types in this assembly can derive from this
        /// class.
        /// </summary>
        internal SecurityItemCollection()
        {
        }

        /// <summary>
        /// Gets a value indicating whether or not the instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }

        internal void Dispose()
        {
            // Setting the flag before DisposeCore makes repeated calls do nothing, even if
            // DisposeCore calls back into Dispose.
            if (!IsDisposed)
            {
                IsDisposed = true;
                DisposeCore();
            }
        }

        /// <summary>
        /// Gets the owning <see cref="SecurityManager"/> instance.
        /// </summary>
        public SecurityManager Owner
        {
            get
            {
                return GetOwner();
            }
        }

        /// <summary>
        /// Gets the container of the current instance, which is a <see cref="SecurityItem"/>.
        /// </summary>
        public SecurityItem Parent
        {
            get
            {
                return GetParent();
            }
        }

        /// <summary>
        /// Gets the name of the currently loaded security category.
        /// </summary>
        public string Name
        {
            get
            {
                return GetName();
            }
        }

        /// <summary>
        /// Gets the current collection hierarchy level.
        /// </summary>
        public int Level
        {
            get
            {
                return GetLevel();
            }
        }

        /// <summary>
        /// Opens the collection.
        /// </summary>
        public virtual void Open()
        {
        }

        /// <summary>
        /// Closes the collection.
        /// </summary>
        public virtual void Close()
        {
        }

        private IReadOnlyList<SecurityItem> Items
        {
            get
            {
                return GetItems();
            }
        }

        /// <summary>
        /// Gets the number of items in the category.
        /// </summary>
        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// Gets the element at the specified index in the category.
        /// </summary>
        /// <param name="index">The index of the element to get.</param>
        /// <returns>The element at the specified index in the category.</returns>
        public SecurityItem this[int index]
        {
            get
            {
                return Items[index];
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<SecurityItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns a transformation key that represents the specified item.
        /// </summary>
        /// <param name="item">The security item.</param>
        /// <returns>The transformation key representing the specified item.</returns>
        public object GetKey(SecurityItem item)
        {
            return GetKeyCore(item);
        }

        object IMapper<SecurityItem, object>.Map(SecurityItem source)
        {
            return GetKey(source);
        }

        /// <summary>
        /// Compares two keys and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="key1">The first key to compare, or <c>null</c>.</param>
        /// <param name="key2">The second key to compare, or <c>null</c>.</param>
        /// <returns>A signed integer that indicates the relative values of <paramref name="key1"/> and <paramref name="key2"/>.</returns>
        public int CompareKeys(object key1, object key2)
        {
            // Identical references, including two nulls, return 0 without reaching
            // CompareKeysCore. That is why implementations never see two equal references.
            if (key1 == key2)
                return 0;

            // A null key sorts before any non-null key, so CompareKeysCore never sees null.
            if (key1 == null)
                return -1;

            if (key2 == null)
                return 1;

            return CompareKeysCore(key1, key2);
        }

        int IComparer<object>.Compare(object x, object y)
        {
            return CompareKeys(x, y);
        }

        /// <summary>
        /// Occurs when the collection has been changed.
        /// </summary>
        public event CoreCollectionChangedEventHandler Changed;

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        /// <param name="reason">The event reason.</param>
        /// <param name="item">The changed item.</param>
        protected void RaiseChanged(CoreCollectionChangeReason reason, SecurityItem item)
        {
            // Handlers are called through SafeInvoke, and only when at least one is attached.
            if (Changed != null)
                Model.General.Extensions.SafeInvoke(Changed, this, new CoreCollectionChangedEventArgs(reason, item));
        }

        /// <summary>
        /// Gets the collection entries that may be used to retrieve the elements in the instance sorted in ascending order of key value.
        /// </summary>
        public IEnumerable<SecurityItem> Ordered()
        {
            return GetItemsOrdered();
        }

        /// <summary>
        /// Level counts the ancestor items, so a top-level collection with no parent is level 0.
        /// For example, a grandchild collection is level 2.
        /// </summary>
        private int GetLevel()
        {
            int level = 0;
            for (SecurityItem item = Parent; item != null; item = item.Parent)
                level++;

            return level;
        }
    }
}
