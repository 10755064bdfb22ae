using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core
{
    using System;
    using VALNOTEC.Core;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Model.Core.Security;

    /// <summary>
    /// Exposes operations governing access to the data objects.
    /// </summary>
    public sealed class SecurityManager : ISecurityController
    {
        /// <summary>
        /// This array is created on first use, with one collection per PermissionInfoType, indexed
        /// by the enum's integer value.
        /// </summary>
        private SecurityCategoryItemCollection[] itemSets;

        internal SecurityManager(Workspace parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public Workspace Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the currently allowed operations.
        /// </summary>
        /// <param name="target">The target whose permissions should be returned.</param>
        /// <param name="context">The component context.</param>
        /// <returns>The currently allowed operations on the target.</returns>
        internal PermissionSet GetPermissions(SecurityTarget target, IComponentContext context)
        {
            using (Parent.OpenSynchronizationScope())
            {
                SecurityTargetInfo info = SecurityDescriptor.GetInfo(target);
                // Only item targets are accepted here. Targets with entity info or a container
                // type throw InvalidOperationException, and container targets belong to
                // GetCollectionPermissions.
                if (info.EntityInfo != null || info.ContainerType != null)
                    throw new InvalidOperationException();

                // The creator or owner of the proposal always gets the full item set for proposal
                // permission targets, whatever is stored. Anyone else falls through to the stored
                // permissions.
                if (target == SecurityTarget.Proposal_PermissionInfo
                    || target == SecurityTarget.Proposal_TaskPermissionInfo)
                {
                    if (CurrentUser != null && CurrentUser.IsCreatorOrOwnerOf(context.Proposal))
                        return info.ItemSet;
                }
                else
                {
                    // For project permission info, only the project's creator gets the full set.
                    if (target == SecurityTarget.ProjectPermissionInfo)
                    {
                        if (CurrentUser != null && CurrentUser.IsCreatorOf(context.Project))
                            return info.ItemSet;
                    }
                }

                ICorePermissionInfo source = GetCurrentUserPermissionInfo(context);
                // Without an accessible current user or a permission source, nothing is allowed.
                return source != null ? source.DataBuffer.GetItemPermissions(info) : PermissionSet.Empty;
            }
        }

        /// <summary>
        /// Returns the currently allowed operations.
        /// </summary>
        /// <param name="target">The target whose permissions should be returned.</param>
        /// <param name="context">The component context.</param>
        /// <returns>The currently allowed operations on the target.</returns>
        internal PermissionSet GetCollectionPermissions(SecurityTarget target, IComponentContext context)
        {
            using (Parent.OpenSynchronizationScope())
            {
                SecurityTargetInfo info = SecurityDescriptor.GetInfo(target);
                // Only container targets are accepted. Item targets and entity targets throw
                // InvalidOperationException.
                if (info.EntityInfo != null || info.ContainerType == null)
                    throw new InvalidOperationException();

                ICorePermissionInfo source = GetCurrentUserPermissionInfo(context);
                return source != null ? source.DataBuffer.GetContainerPermissions(info) : PermissionSet.Empty;
            }
        }

        /// <summary>
        /// Verifies that the current user can access the specified permissions for the target.
        /// </summary>
        /// <param name="target">The target whose permissions should be returned.</param>
        /// <param name="items">The operations for which to return permission information.</param>
        /// <param name="context">The component context.</param>
        /// <exception cref="TargetSecurityException">The current operation is prohibited.</exception>
        internal void DemandPermissions(SecurityTarget target, PermissionSet items, IComponentContext context)
        {
            // AllowAll requires every requested operation. Missing even one raises the exception,
            // carrying the whole requested set.
            if (!GetPermissions(target, context).AllowAll(items))
                throw new TargetSecurityException(items, target);
        }

        /// <summary>
        /// Verifies that the current user can access the specified permissions for the target collection.
        /// </summary>
        /// <param name="target">The target whose permissions should be returned.</param>
        /// <param name="items">The operations for which to return permission information.</param>
        /// <param name="context">The component context.</param>
        /// <exception cref="TargetSecurityException">The current operation is prohibited.</exception>
        internal void DemandCollectionPermissions(SecurityTarget target, PermissionSet items, IComponentContext context)
        {
            if (!GetCollectionPermissions(target, context).AllowAll(items))
                throw new TargetSecurityException(items, target);
        }

        /// <summary>
        /// Returns the currently allowed operations.
        /// </summary>
        /// <param name="component">The component whose permissions should be returned.</param>
        /// <returns>The currently allowed operations on the component.</returns>
        internal PermissionSet GetPermissions(CoreComponent component)
        {
            // This overload takes no synchronization scope of its own.
            return SecurityDescriptor.GetPermissions(component, GetCurrentUserPermissionInfo(component.GetSecurityContext()));
        }

        void ISecurityController.DemandPermissions(CoreComponent component, PermissionSet items)
        {
            component.DemandPermissions(items);
        }

        private User CurrentUser
        {
            get
            {
                User user = Parent.CurrentUser;
                // A user who is no longer accessible is treated the same as having no user.
                return user != null && user.IsAccessible() ? user : null;
            }
        }

        private ICorePermissionInfo GetCurrentUserPermissionInfo(IComponentContext context)
        {
            User user = CurrentUser;
            if (user == null)
                return null;

            Proposal proposal = context.Proposal;
            // When the context has a proposal, the proposal-specific permission info is used.
            // Otherwise the user's general permission info applies.
            return proposal != null ? user.LockedProposalPermissionInfo.GetPermissionInfo(proposal, false) : user.PermissionInfo;
        }

        /// <summary>
        /// Returns a list of permission items of the specified type.
        /// </summary>
        /// <param name="type">The type of permissions to return.</param>
        /// <param name="open">Indicates whether the items should be expanded by default.</param>
        /// <returns>A list of permission items of the specified type.</returns>
        public SecurityItemCollection GetItems(PermissionInfoType type, bool open = false)
        {
            using (Parent.OpenSynchronizationScope())
            {
                if (itemSets == null)
                    itemSets = new SecurityCategoryItemCollection[EnumDescriptor.GetValues<PermissionInfoType>().Length];

                int index = (int)type;
                SecurityCategoryItemCollection items = itemSets[index];
                // Each type's collection is built once and then reused on later calls.
                if (items == null)
                    itemSets[index] = items = new SecurityCategoryItemCollection(this, type);

                // Open is called on every request made with open set to true, including for a
                // collection that already exists.
                if (open)
                    items.Open();

                return items;
            }
        }

        private void DisposeItems()
        {
            if (itemSets == null)
                return;

            // Slots that were never requested are still null and are skipped.
            for (int i = 0; i < itemSets.Length; i++)
            {
                if (itemSets[i] != null)
                    itemSets[i].Dispose();
            }

            // Clearing the array makes the next GetItems call build fresh collections.
            itemSets = null;
        }
    }
}
