/*
 * Manages the one DefaultLockedProposalPermissionInfo on a Workspace, stored as
 * PermissionInfoData. Besides locating and initializing the item, it makes unloading dispose the
 * content and makes refreshing call the item's RefreshContent.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class DefaultLockedProposalPermissionInfoManager : BOParentContentManager<Workspace, DefaultLockedProposalPermissionInfo, PermissionInfoData>
    {
        private DefaultLockedProposalPermissionInfoManager() { }

        protected override ref DefaultLockedProposalPermissionInfo GetItemRef(Workspace parent)
        { return ref parent.defaultLockedProposalPermissionInfo; }

        protected override void InitializeItem(DefaultLockedProposalPermissionInfo target, Workspace parent)
        { target.Initialize(parent); }

        protected override void UnloadContent(Workspace parent)
        { DisposeContent(parent); }

        /// <summary>
        /// Refresh is delegated wholly to the item itself.
        /// </summary>
        protected override void RefreshItem(DefaultLockedProposalPermissionInfo item)
        { item.RefreshContent(); }
    }
}
