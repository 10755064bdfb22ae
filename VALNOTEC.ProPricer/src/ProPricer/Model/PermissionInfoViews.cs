using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The proposal permissions of users seen from one proposal or one user. A view opened on its manager keeps the entries it
    /// covers loaded until it is closed.
    /// </summary>
    public abstract class ProposalPermissionInfoView : IDisposable
    {
        internal ProposalPermissionInfoManager manager;

        private protected ProposalPermissionInfoView(BusinessEntity parent)
        {
            Parent = parent;
        }

        public BusinessEntity Parent { get; }

        public bool IsOpen => manager != null;

        public event EventHandler<ProposalPermissionInfo> Changed;

        /// <summary>
        /// A view covers the entries keyed by its parent.
        /// </summary>
        internal bool Include(EntityId proposalId, EntityId userId)
        {
            return GetKey(proposalId, userId).Item1 == Parent.Id;
        }

        protected abstract (EntityId proposalId, EntityId UserId) GetKey(EntityId proposalId, EntityId userId);

        internal virtual void OnChanged(ProposalPermissionInfo item)
        {
            Changed?.Invoke(this, item);
        }

        public void Open()
        {
            if (manager == null)
                Parent.ParentWorkspace.SubEntityManager.ProposalPermissionInfo.Open(this);
        }

        public void Close()
        {
            manager?.Close(this);
        }

        public void Dispose()
        {
            Close();
        }

        protected void EnsureIsOpen()
        {
            if (manager == null)
                throw new InvalidOperationException();
        }
    }

    public abstract class ProposalPermissionInfoView<TParent, TTarget> : ProposalPermissionInfoView
        where TParent : BusinessEntity
        where TTarget : BusinessEntity
    {
        private protected ProposalPermissionInfoView(TParent parent) : base(parent)
        {
        }

        public new TParent Parent => (TParent)base.Parent;

        protected abstract ProposalPermissionInfo GetPermissionInfoCore(TTarget target);

        internal abstract ProposalPermissionSet GetActualPermissions(TTarget target);

        /// <summary>
        /// The entry for the target, or null when the view does not cover it.
        /// </summary>
        public ProposalPermissionInfo GetPermissionInfo(TTarget target)
        {
            using (Parent.OpenSynchronizationScope())
            {
                EnsureIsOpen();
                return GetPermissionInfoCore(target);
            }
        }
    }

    /// <summary>
    /// The locked proposal permissions of users seen from one proposal or one user. A view opened on its manager keeps the entries it
    /// covers loaded until it is closed.
    /// </summary>
    public abstract class LockedProposalPermissionInfoView : IDisposable
    {
        internal LockedProposalPermissionInfoManager manager;

        private protected LockedProposalPermissionInfoView(BusinessEntity parent)
        {
            Parent = parent;
        }

        public BusinessEntity Parent { get; }

        public bool IsOpen => manager != null;

        public event EventHandler<LockedProposalPermissionInfo> Changed;

        /// <summary>
        /// A view covers the entries keyed by its parent.
        /// </summary>
        internal bool Include(EntityId proposalId, EntityId userId)
        {
            return GetKey(proposalId, userId).Item1 == Parent.Id;
        }

        protected abstract (EntityId, EntityId) GetKey(EntityId proposalId, EntityId userId);

        internal virtual void OnChanged(LockedProposalPermissionInfo item)
        {
            Changed?.Invoke(this, item);
        }

        public void Open()
        {
            if (manager == null)
                Parent.ParentWorkspace.SubEntityManager.LockedProposalPermissionInfo.Open(this);
        }

        public void Close()
        {
            manager?.Close(this);
        }

        public void Dispose()
        {
            Close();
        }

        protected void EnsureIsOpen()
        {
            if (manager == null)
                throw new InvalidOperationException();
        }
    }

    public abstract class LockedProposalPermissionInfoView<TParent, TTarget> : LockedProposalPermissionInfoView
        where TParent : BusinessEntity
        where TTarget : BusinessEntity
    {
        private protected LockedProposalPermissionInfoView(TParent parent) : base(parent)
        {
        }

        public new TParent Parent => (TParent)base.Parent;

        protected abstract LockedProposalPermissionInfo GetPermissionInfoCore(TTarget target, bool overriddenOnly);

        /// <summary>
        /// The entry for the target; with overriddenOnly, null unless it overrides a permission.
        /// </summary>
        public LockedProposalPermissionInfo GetPermissionInfo(TTarget target, bool overriddenOnly)
        {
            using (Parent.OpenSynchronizationScope())
            {
                EnsureIsOpen();
                return GetPermissionInfoCore(target, overriddenOnly);
            }
        }
    }

    /// <summary>
    /// The project permissions of users seen from one project or one user. A view opened on its manager keeps the entries it
    /// covers loaded until it is closed.
    /// </summary>
    public abstract class ProjectPermissionInfoView : IDisposable
    {
        internal ProjectPermissionInfoManager manager;

        private protected ProjectPermissionInfoView(BusinessEntity parent)
        {
            Parent = parent;
        }

        public BusinessEntity Parent { get; }

        public bool IsOpen => manager != null;

        public event EventHandler<ProjectPermissionInfo> Changed;

        /// <summary>
        /// A view covers the entries keyed by its parent.
        /// </summary>
        internal bool Include(EntityId projectId, EntityId userId)
        {
            return GetKey(projectId, userId).Item1 == Parent.Id;
        }

        protected abstract (EntityId, EntityId) GetKey(EntityId projectId, EntityId userId);

        internal virtual void OnChanged(ProjectPermissionInfo item)
        {
            Changed?.Invoke(this, item);
        }

        public void Open()
        {
            if (manager == null)
                Parent.ParentWorkspace.SubEntityManager.ProjectPermissionInfo.Open(this);
        }

        public void Close()
        {
            manager?.Close(this);
        }

        public void Dispose()
        {
            Close();
        }

        protected void EnsureIsOpen()
        {
            if (manager == null)
                throw new InvalidOperationException();
        }
    }

    public abstract class ProjectPermissionInfoView<TParent, TTarget> : ProjectPermissionInfoView
        where TParent : BusinessEntity
        where TTarget : BusinessEntity
    {
        private protected ProjectPermissionInfoView(TParent parent) : base(parent)
        {
        }

        public new TParent Parent => (TParent)base.Parent;

        protected abstract ProjectPermissionInfo GetPermissionInfoCore(TTarget target);

        internal abstract bool GetAllowView(TTarget target);

        public ProjectPermissionInfo GetPermissionInfo(TTarget target)
        {
            using (Parent.OpenSynchronizationScope())
            {
                EnsureIsOpen();
                return GetPermissionInfoCore(target);
            }
        }
    }
}
