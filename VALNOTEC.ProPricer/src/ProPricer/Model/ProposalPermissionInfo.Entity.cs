using System;
using VALNOTEC.Core;

using T = VALNOTEC.ProPricer.Data.Core.DTO.ProposalPermissionInfoData;

namespace VALNOTEC.ProPricer.Model
{
    using Data;
    using Data.Core;
    using General;
    using Core;
    using Core.EntityModels;
    using Core.Managers;
    using Core.DataBuffers;

    /// <summary>
    /// The permissions one user has on one proposal. An entry without permissions has no stored
    /// row: it is new until permissions are given, and saving it empty deletes its row.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ProposalPermissionInfo: BusinessEntity<T>,
        IKeyProvider<(EntityId proposalId, EntityId userId)>,
        INotifyChanged
    {
        private ProposalPermissionInfoManager manager;
        private Proposal proposal;
        private User user;
        private ProposalPermissionInfoDataBuffer dataBuffer;
        private BOEditContext<ProposalPermissionInfoDataBuffer> editContext;

        /// <summary>
        /// With no stored record the entry starts as new and persistent, with an empty buffer;
        /// otherwise it is loaded from the record.
        /// </summary>
        internal ProposalPermissionInfo(ProposalPermissionInfoManager manager, Proposal proposal, User user, DataRecord<T> content = default)
        {
            this.manager = manager;
            this.proposal = proposal;
            this.user = user;

            OnPreInitialize();
            if (content.Data != null)
                Initialize(content);
            else
            {
                BeginInitialize();
                dataBuffer.DataFlags = CoreDataFlags.Master | CoreDataFlags.Detail;
                dataBuffer.Reset();
                SetStateFlags(StateFlags.New | StateFlags.Persistent, true);
                EndInitialize();
            }
        }

        internal override CoreDataFlags SupportedDataFlags => CoreDataFlags.Master | CoreDataFlags.Detail;

        #region Descriptor

        public static BODescriptor GetDescriptor() => BODescriptor.GetDescriptor<ProposalPermissionInfo>();

        protected sealed override BODescriptor GetComponentDescriptor() => GetDescriptor();

        sealed class Descriptor: BODescriptor
        {
        }

        protected override BOValidationRule[] GetValidationRules() => Array<BOValidationRule>.Empty;

        #endregion

        #region Permissions

        public ProposalPermissionSet Permissions
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return dataBuffer.Permissions;
                }
            }
        }

        public bool CanSetPermissions()
        {
            using (this.OpenSynchronizationScope())
               return IsAccessible() && CanSetPermissionsInternal();
        }

        /// <summary>
        /// Users cannot change their own permissions.
        /// </summary>
        internal bool CanSetPermissionsInternal() => !user.IsCurrentUser();

        public void SetPermissions(ProposalPermissionSet items, bool value)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                EnsureStateCondition(CanSetPermissionsInternal());

                if (dataBuffer.SetPermissions(items, value))
                    ContentChanged();
            }
        }

        protected override PermissionSet GetPermissionsCore() => SecurityManager.GetPermissions(SecurityTarget.Proposal_PermissionInfo, Proposal);

        #endregion

        internal ProposalPermissionInfoDataBuffer DataBuffer => dataBuffer;

        protected override BODataBuffer CreateDataBuffer() => new ProposalPermissionInfoDataBuffer();
        protected sealed override BODataBuffer GetDataBuffer() => dataBuffer;
        protected sealed override void SetDataBuffer(BODataBuffer value) => dataBuffer = (ProposalPermissionInfoDataBuffer)value;

        internal BOEditContext<ProposalPermissionInfoDataBuffer> EditContext => editContext;

        protected sealed override BOEditContext CreateEditContext() => new BOEditContext<ProposalPermissionInfoDataBuffer>();
        protected sealed override BOEditContext GetEditContext() => editContext;
        protected override void SetEditContext(BOEditContext value) => editContext = (BOEditContext<ProposalPermissionInfoDataBuffer>)value;

        public Null ParentCollection => null;
        protected override CoreCollection GetParentCollection() => null;

        public Workspace Parent => manager.ParentManager.Item;
        internal Workspace ParentEntity => Parent;
        protected override CoreObject GetParentObject() => Parent;

        protected override bool CoreIsAccessible()
        {
            return base.CoreIsAccessible() && Proposal.IsAccessible() && User.IsAccessible();
        }

        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            var result = base.GetStateFlags(flags);

            // A new entry never reports Modified, even when its buffer differs from the original.
            if ((flags & StateFlags.New) != 0)
                result &= ~StateFlags.Modified;

            return result;
        }

        internal bool IsNew() => (state & StateFlags.New) != 0;

        protected override LockKey GetLockKey() => LockKey.Create<ProposalPermissionInfo>(ProposalId, UserId);

        #region Locking

        protected override void PutLock(ref LockRequest request, LockType type)
        {
            // Nothing is locked until both proposal and user exist in storage.
            if (!proposal.IsPersistent() || !user.IsPersistent()) return;

            request.Add(GetLockKey(), type);
            CoreComponent.PutComponentLocks(proposal, ref request, LockType.Read);
            CoreComponent.PutComponentLocks(user, ref request, LockType.Read);
        }

        #endregion

        internal ProposalPermissionInfoManager Manager => manager;
        internal EntityId UserId => user.Id;
        internal EntityId ProposalId => proposal.Id;
        public Proposal Proposal => proposal;
        public User User => user;

        public (EntityId proposalId, EntityId userId) Key => (ProposalId, UserId);

        #region UndoManagement

        private sealed class UndoEditCommand: BOUndoCommand
        {
            private EntityId targetId;
            private bool targetIsNew;
            private ProposalPermissionInfoDataBuffer targetData;

            internal UndoEditCommand(ProposalPermissionInfo target): base(target)
            {
                targetId = target.id;
                targetIsNew = target.IsNew();
                targetData = target.editContext.OriginalDataBuffer;
            }

            internal ProposalPermissionInfo Target => (ProposalPermissionInfo)target;

            protected override void OnExecute()
            {
                var target = Target;
                // A disposed target cannot be restored, so the captured buffer is only released.
                if (target.IsDisposed())
                {
                    targetData.Dispose();
                }
                else
                {
                    target.id = targetId;
                    target.SetStateFlags(StateFlags.New, targetIsNew);
                    target.RestoreDataBuffer(targetData);
                    target.ContentChanged();
                }
            }

            protected override void OnDispose()
            {
                targetData.Dispose();
            }

            protected override void OnRelease()
            {
                targetData = null;
                base.OnRelease();
            }
        }

        #endregion

        #region Changed

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            // The manager is told first, then the base, then outside subscribers.
            manager.OnChanged(this);
            base.OnChanged();
            Changed?.SafeInvoke(this);
        }

        #endregion

        protected override void OnInitializeNew()
        {
        }

        protected override void InitializeEditContext()
        {
            base.InitializeEditContext();

            // A new entry gets its id when editing begins, so the create command has an id to use.
            if (IsNew())
                id = EntityId.NewId();
        }

        protected override void DisposeEditContext(BOEditOperationResult editResult)
        {
            base.DisposeEditContext(editResult);

            if (editResult != BOEditOperationResult.Commit)
            {
                if (IsNew()) id = EntityId.Null;
            }
            else
            {
                if (IsNew() && !dataBuffer.IsEmpty())
                    SetStateFlags(StateFlags.New, false);

                else if (dataBuffer.IsEmpty())
                {
                    SetStateFlags(StateFlags.New, true);
                    id = EntityId.Null;
                }
            }
        }

        protected override BOEditContext GetParentTransactionContext()
        {
            // Joins the proposal's transaction while the proposal is being edited.
            return proposal.EditContext ?? base.GetParentTransactionContext();
        }

        internal override BOUndoCommand GetUndoEditCommand() => new UndoEditCommand(this);

        /// <summary>
        /// An empty buffer means no row, so it is deleted even when the entry is new.
        /// </summary>
        protected override void OnSave(Data.Transaction transaction)
        {
            if (dataBuffer.IsEmpty())
                PushDeleteCommand(transaction);
            else if (IsNew())
                PushCreateCommand(transaction);
            else
                PushUpdateCommand(transaction);
        }

        internal override Modification GetCreateCommand(T data) => Modification.CreateEntity<ProposalPermissionInfo, T>(id, data);

        internal sealed override Modification GetUpdateCommand(T data) => Modification.UpdateEntity<ProposalPermissionInfo, T>(id, data);

        internal override Modification GetDeleteCommand() => Modification.DeleteEntity<ProposalPermissionInfo, T>(id);

        protected override void UpdateContent(T source)
        {
            dataBuffer.Permissions = source.Permissions;
        }

        protected override void PushContent(T target)
        {
            target.ProposalId = ProposalId;
            target.UserId = UserId;
            target.Permissions = dataBuffer.Permissions;
        }

        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.Equals(editContext.OriginalDataBuffer));
        }

        #region Methods

        internal void ApplyExternalUpdate(DataRecord<T> content)
        {
            // A new entry adopts the stored id and stops being new before the data is applied.
            if (IsNew())
            {
                id = content.Id;
                SetStateFlags(StateFlags.New, false);
            }

            base.ApplyExternalUpdate(content.Data);
        }

        internal void ApplyExternalDelete()
        {
            // An entry that is already new has no stored row to lose.
            if (IsNew()) return;

            id = EntityId.Null;

            SetStateFlags(StateFlags.New, true);
            dataBuffer.Reset();

            ContentChanged();
        }

        internal override void UnloadContent()
        {
            manager.Unload(this);
        }

        #endregion

        protected override void OnPinned()
        {
            base.OnPinned();
            // Pinning an entry also pins its user; OnUnpinned releases that pin.
            CoreComponent.SafePin(User);
        }

        protected override void OnUnpinned()
        {
            base.OnUnpinned();
            CoreComponent.SafeUnpin(User);
        }
    }
}
