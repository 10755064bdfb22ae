using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.Security
{
    using System;
    using VALNOTEC.ProPricer.Client.Model.Core.Features;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    /// <summary>
    /// Represents an item in the hierarchy of permission items.
    /// </summary>
    public abstract class SecurityItem : INameProvider
    {
        /// <summary>
        /// Gets the owning <see cref="SecurityItemCollection"/>.
        /// </summary>
        protected abstract SecurityItemCollection GetContainer();

        /// <summary>
        /// Gets the name of the feature controlled by this item.
        /// </summary>
        protected abstract string GetName();

        /// <summary>
        /// Gets the <see cref="FeatureId"/> corresponding to this item.
        /// </summary>
        public abstract FeatureId GetFeatureId();

        /// <summary>
        /// Gets the collection of <see cref="SecurityItem"/> objects, each of which represents a security category or an individual permission item.
        /// </summary>
        protected abstract SecurityItemCollection GetChildren();

        /// <summary>
        /// Returns whether the specified type may have permissions defined for this item.
        /// </summary>
        /// <param name="target">The type of source to test for compatibility.</param>
        /// <returns><c>true</c> if the specified type may have permissions defined for this item; otherwise, <c>false</c>.</returns>
        protected abstract bool IsDefinedFor(PermissionInfoType target);

        /// <summary>
        /// Gets the set of operations that are allowed to the component.
        /// </summary>
        /// <param name="source">The source of the permissions.</param>
        /// <returns>A structure describing the operations that are allowed to the component.</returns>
        protected abstract CompositePermissionSet GetPermissionsCore(PermissionInfo source);

        /// <summary>
        /// Sets the set of operations that are allowed or disallowed to the component.
        /// </summary>
        /// <param name="source">The source of the permissions.</param>
        /// <param name="items">The set of operations to modify.</param>
        /// <param name="value"><c>true</c> if the allow all items to the component; otherwise <c>false</c> to restrict all items.</param>
        protected abstract void SetPermissionsCore(PermissionInfo source, PermissionSet items, bool value);

        /// <summary>
        /// Because the constructor is internal, only types in this assembly can derive from this
        /// class.
        /// </summary>
        internal SecurityItem()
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
            // The flag is set before DisposeCore, so a second call does nothing.
            if (!IsDisposed)
            {
                IsDisposed = true;
                DisposeCore();
            }
        }

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        protected virtual void DisposeCore()
        {
        }

        /// <summary>
        /// Gets the owning <see cref="SecurityManager"/> instance.
        /// </summary>
        public SecurityManager Owner
        {
            get
            {
                // The owner, parent, type and level all come from the container. An item therefore
                // shares them with every sibling in the same collection.
                return Container.Owner;
            }
        }

        /// <summary>
        /// Gets the container of the current instance, which is a <see cref="SecurityItem"/>.
        /// </summary>
        public SecurityItem Parent
        {
            get
            {
                return Container.Parent;
            }
        }

        /// <summary>
        /// Gets the owning <see cref="SecurityItemCollection"/>.
        /// </summary>
        public SecurityItemCollection Container
        {
            get
            {
                return GetContainer();
            }
        }

        /// <summary>
        /// Gets the <see cref="PermissionInfoType"/> that this member defines.
        /// </summary>
        public PermissionInfoType Type
        {
            get
            {
                return Container.Type;
            }
        }

        /// <summary>
        /// Gets the current collection hierarchy level.
        /// </summary>
        public int Level
        {
            get
            {
                return Container.Level;
            }
        }

        /// <summary>
        /// Gets the name of the feature controlled by this item.
        /// </summary>
        public string Name
        {
            get
            {
                return GetName();
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="SecurityItem"/> objects, each of which represents a security category.
        /// </summary>
        public SecurityItemCollection Children
        {
            get
            {
                return GetChildren();
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this item is a container of other items.
        /// </summary>
        public bool IsContainer
        {
            get
            {
                // An item is a container exactly when it has a child collection, and a leaf
                // otherwise. The two properties are always opposite.
                return Children != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this item is a leaf in the hierarchy.
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                return Children == null;
            }
        }

        /// <summary>
        /// Gets the set of operations that are allowed to the specified component.
        /// </summary>
        /// <param name="source">The source of the permissions.</param>
        /// <returns>A structure describing the operations that are allowed to the project.</returns>
        public CompositePermissionSet GetPermissions(IPermissionInfo source)
        {
            // Null, wrongly typed and unsupported sources are rejected before the synchronization
            // scope is opened.
            PermissionInfo typedSource = new PermissionInfo(source);
            EnsureIsValid(typedSource);

            using (Owner.Parent.OpenSynchronizationScope())
            {
                // Both the item and the source component must be accessible before any permissions
                // are read.
                EnsureIsAccessible();
                source.Component.EnsureIsAccessible();

                return GetPermissionsCore(typedSource);
            }
        }

        /// <summary>
        /// Sets the set of operations that are allowed or disallowed to the specified component.
        /// </summary>
        /// <param name="source">The source of the permissions.</param>
        /// <param name="items">The set of operations to modify.</param>
        /// <param name="value"><c>true</c> if the allow all items to the project; otherwise <c>false</c> to restrict all items.</param>
        /// <exception cref="ReadOnlyException">The current instance cannot be modified.</exception>
        public void SetPermissions(IPermissionInfo source, PermissionSet items, bool value)
        {
            PermissionInfo typedSource = new PermissionInfo(source);
            EnsureIsValid(typedSource);

            using (Owner.Parent.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                // The source component must already be in edit mode. This item only has to be
                // undisposed.
                source.Component.EnsureIsEditing();

                SetPermissionsCore(typedSource, items, value);
                // Content-change notification happens inside the scope, after the permissions have
                // been written.
                source.Component.ContentChanged();
            }
        }

        private void EnsureIsAccessible()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("SecurityItem");
        }

        private void EnsureIsValid(PermissionInfo source)
        {
            // A source type that this item does not define permissions for throws
            // NotSupportedException.
            if (IsDefinedFor(source.Source.Type))
                return;

            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds a reference to the security container and is passed to the permission item methods.
        /// </summary>
        protected struct PermissionInfo
        {
            internal readonly ICorePermissionInfo Source;

            internal PermissionInfoDataBuffer DataBuffer
            {
                get
                {
                    return Source.DataBuffer;
                }
            }

            internal PermissionInfo(IPermissionInfo source)
            {
                if (source == null)
                    throw new ArgumentNullException("source");

                // A source that does not implement ICorePermissionInfo throws InvalidCastException
                // here.
                Source = (ICorePermissionInfo)source;
            }
        }
    }
}
