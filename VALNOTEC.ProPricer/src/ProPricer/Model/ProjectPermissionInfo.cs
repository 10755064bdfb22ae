/*
 * Models one user's view permission on one project as an entity keyed by the project and user ids,
 * holding a single AllowView flag in its data buffer. Whether a stored record exists follows the
 * buffer: saving deletes the record when the buffer reports empty, creates it when the entry is
 * new, and never updates it. Edits join the project's edit context when one is open. Committing
 * flips the New flag and the id to match the buffer, and undo restores the id, New flag and
 * original buffer captured when the edit began. External updates and deletes switch the same flag
 * and id without an edit.
 */
using System;
using VALNOTEC.Core;

using T = VALNOTEC.ProPricer.Data.Core.DTO.ProjectPermissionInfoData;

namespace VALNOTEC.ProPricer.Model
{
    using Data;
    using Data.Core;
    using General;
    using Core;
    using Core.EntityModels;
    using Core.Managers;
    using Core.DataBuffers;
    
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ProjectPermissionInfo: BusinessEntity<T>,
        IKeyProvider<(EntityId ProjectId, EntityId UserId)>,
        INotifyChanged
    {
        /// <summary>
        /// Set once in the constructor; the project and user fix the entry's key, ids and lock key
        /// for its whole life.
        /// </summary>
        private ProjectPermissionInfoManager manager;
        private Project project;
        private User user;
        private ProjectPermissionInfoDataBuffer dataBuffer;
        private BOEditContext<ProjectPermissionInfoDataBuffer> editContext;
        
        /// <summary>
        /// Passing no content (the default record, whose Data is null) builds a fresh entry: the
        /// buffer is reset, the master data flag is set, and the entry is marked New and
        /// Persistent. Content that carries data is loaded through Initialize instead.
        /// </summary>
        internal ProjectPermissionInfo(ProjectPermissionInfoManager manager, Project project, User user, DataRecord<T> content = default)
        {
            this.manager = manager;
            this.project = project;
            this.user = user;

            OnPreInitialize();
            if (content.Data != null)
                Initialize(content);
            else
            {
                BeginInitialize();
                dataBuffer.DataFlags = CoreDataFlags.Master;
                dataBuffer.Reset();
                SetStateFlags(StateFlags.New | StateFlags.Persistent, true);
                EndInitialize();
            }
        }

        internal override CoreDataFlags SupportedDataFlags => CoreDataFlags.Master;

        #region Descriptor

        public static BODescriptor GetDescriptor() => BODescriptor.GetDescriptor<ProjectPermissionInfo>();

        protected sealed override BODescriptor GetComponentDescriptor() => GetDescriptor();

        sealed class Descriptor: BODescriptor
        {
            /// <summary>
            /// Only AllowView gets a custom descriptor; any other id falls back to the base lookup.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == (BOPropertyId)PropertyIds.AllowView) return AllowViewProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        protected override BOValidationRule[] GetValidationRules() => Array<BOValidationRule>.Empty;
        
        #region Properties

        public sealed class AllowViewProperty : BOBooleanPropertyDescriptor<ProjectPermissionInfo>
        {
            private static readonly AllowViewProperty sharedDescriptor = new AllowViewProperty();
            public static AllowViewProperty GetDescriptor() => sharedDescriptor;
            private AllowViewProperty(): base(PropertyIds.AllowView) { }
            /// <summary>
            /// The type-level read-only answer is marked dynamic, which leaves the per-entry
            /// overload below to decide for each instance.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(false);
            /// <summary>
            /// Read-only whenever the permission is not settable, which is for the current user or
            /// the project's creator.
            /// </summary>
            protected override bool CoreIsReadOnly(ProjectPermissionInfo component) => !component.CanSetPermissionsInternal();
            protected override BOPropertyValue<bool> CoreGetValue(ProjectPermissionInfo component) => component.dataBuffer.AllowView;
            protected override void CoreSetValue(ProjectPermissionInfo component, BOPropertyValue<bool> value) => component.dataBuffer.SetPermissions(value.Value);
        }

        public bool AllowView
        {
            get => AllowViewProperty.GetDescriptor().GetValue(this);
            set => AllowViewProperty.GetDescriptor().SetValue(this, value);
        }
        
        #endregion

        /// <summary>
        /// Unlike the internal check, this also requires the entry to be accessible, and it
        /// evaluates both checks under the synchronization scope.
        /// </summary>
        public bool CanSetPermissions()
        {
            using (this.OpenSynchronizationScope())
               return IsAccessible() && CanSetPermissionsInternal();
        }

        /// <summary>
        /// Blocks any change to the view permission of the current user or of the creator of the
        /// project.
        /// </summary>
        internal bool CanSetPermissionsInternal() => !user.IsCurrentUser() && !user.IsCreatorOf(project);
        
        /// <summary>
        /// Rights are looked up against the project, not against this entry.
        /// </summary>
        protected override PermissionSet GetPermissionsCore() => SecurityManager.GetPermissions(SecurityTarget.ProjectPermissionInfo, Project);

        #endregion

        internal ProjectPermissionInfoDataBuffer DataBuffer => dataBuffer;

        protected override BODataBuffer CreateDataBuffer() => new ProjectPermissionInfoDataBuffer();
        protected sealed override BODataBuffer GetDataBuffer() => dataBuffer;
        protected sealed override void SetDataBuffer(BODataBuffer value) => dataBuffer = (ProjectPermissionInfoDataBuffer)value;

        internal BOEditContext<ProjectPermissionInfoDataBuffer> EditContext => editContext;

        protected sealed override BOEditContext CreateEditContext() => new BOEditContext<ProjectPermissionInfoDataBuffer>();
        protected sealed override BOEditContext GetEditContext() => editContext;
        protected override void SetEditContext(BOEditContext value) => editContext = (BOEditContext<ProjectPermissionInfoDataBuffer>)value;
        
        public Null ParentCollection => null;
        protected override CoreCollection GetParentCollection() => null;

        /// <summary>
        /// The owning workspace is reached through the manager's parent manager, not through the
        /// project.
        /// </summary>
        public Workspace Parent => manager.ParentManager.Item;
        internal Workspace ParentEntity => Parent;
        protected override CoreObject GetParentObject() => Parent;

        /// <summary>
        /// An entry is accessible only if the base check passes and both its project and its user
        /// are accessible.
        /// </summary>
        protected override bool CoreIsAccessible()
        {
            return base.CoreIsAccessible() && Project.IsAccessible() && User.IsAccessible();
        }

        /// <summary>
        /// Whenever the requested mask includes New, Modified is cleared from the answer, whether
        /// or not the entry is new. For example, querying New|Modified returns at most New.
        /// </summary>
        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            var result = base.GetStateFlags(flags);

            if ((flags & StateFlags.New) != 0)
                result &= ~StateFlags.Modified;
            
            return result;
        }

        internal bool IsNew() => (state & StateFlags.New) != 0;

        protected override LockKey GetLockKey() => LockKey.Create<ProjectPermissionInfo>(ProjectId, UserId);
        
        #region Locking

        
        /// <summary>
        /// Nothing is added until both the project and the user are persistent. Otherwise the
        /// entry's own key is locked with the requested type, and the project and user are given
        /// read locks alongside it.
        /// </summary>
        protected override void PutLock(ref LockRequest request, LockType type)
        {
            if (!project.IsPersistent() || !user.IsPersistent()) return;
            
            request.Add(GetLockKey(), type);
            CoreComponent.PutComponentLocks(project, ref request, LockType.Read);
            CoreComponent.PutComponentLocks(user, ref request, LockType.Read);
        }
        
        #endregion

        internal ProjectPermissionInfoManager Manager => manager;
        internal EntityId UserId => user.Id;
        internal EntityId ProjectId => project.Id;
        public Project Project => project;
        public User User => user;

        /// <summary>
        /// The project comes first and the user second, the same order as the lock key.
        /// </summary>
        public (EntityId ProjectId, EntityId UserId) Key => (ProjectId, UserId);

        /// <summary>
        /// Requires an open edit and a settable target. ContentChanged is raised only when the
        /// buffer reports that the value changed, so setting the same value twice fires it once.
        /// </summary>
        public void SetPermissions(bool value)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                EnsureStateCondition(CanSetPermissionsInternal());

                if (dataBuffer.SetPermissions(value))
                    ContentChanged();
            }
        }

        internal static class LoadDataFlags
        {
            internal const CoreDataFlags ByUser = CoreDataFlags.Master1;
        }

        #region UndoManagement
        
        /// <summary>
        /// Snapshot taken when the command is created: the id, the New flag and the edit context's
        /// original buffer. Executing the command rolls the entry back to the state it had before
        /// the edit.
        /// </summary>
        private sealed class UndoEditCommand: BOUndoCommand
        {
            private EntityId targetId;
            private bool targetIsNew;
            private ProjectPermissionInfoDataBuffer targetData;

            internal UndoEditCommand(ProjectPermissionInfo target): base(target)
            {
                targetId = target.id;
                targetIsNew = target.IsNew();
                targetData = target.editContext.OriginalDataBuffer;
            }
            
            internal ProjectPermissionInfo Target => (ProjectPermissionInfo)target;

            protected override void OnExecute()
            {
                var target = Target;
                // A disposed target can't take the buffer back, so the snapshot is freed here
                // instead.
                if (target.IsDisposed())
                {
                    targetData.Dispose();
                }
                else
                {
                    target.id = targetId;
                    target.SetStateFlags(StateFlags.New, targetIsNew);
                    target.RestoreDataBuffer(targetData);
                    // Runs last, after the id, the flag and the buffer have all been restored.
                    target.ContentChanged();
                }
            }
            
            protected override void OnDispose()
            {
                targetData.Dispose();
            }
            
            protected override void OnRelease()
            {
                // Only drops the reference; unlike OnDispose, this does not dispose the buffer.
                targetData = null;
                base.OnRelease();
            }
        }

        #endregion

        #region Changed

        public event EventHandler Changed;
        
        protected override void OnChanged()
        {
            // The manager is told first, then the base handling runs, then subscribers are
            // notified through Changed.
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

            // A new entry gets a fresh id when editing starts; DisposeEditContext gives it back a
            // null id if the edit doesn't commit.
            if (IsNew())
                id = EntityId.NewId();
        }

        /// <summary>
        /// After a commit the New flag tracks the buffer: a new entry with content stops being new,
        /// and an emptied entry becomes new again with a null id, which matches OnSave deleting
        /// empty entries. Any other result gives a new entry back its null id and leaves an
        /// existing entry's id alone.
        /// </summary>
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
            // Edits join the project's edit context while the project has one; otherwise the
            // default parent context applies.
            return project.EditContext ?? base.GetParentTransactionContext();
        }

        internal override BOUndoCommand GetUndoEditCommand() => new UndoEditCommand(this);

        /// <summary>
        /// An empty buffer means deletion, and a non-empty new entry is created. A non-empty
        /// existing entry pushes nothing, since GetUpdateCommand throws.
        /// </summary>
        protected override void OnSave(Data.Transaction transaction)
        {
            if (dataBuffer.IsEmpty())
            {
                PushDeleteCommand(transaction);
            }
            else if (IsNew())
            {
                PushCreateCommand(transaction);
            }
        }

        internal override Modification GetCreateCommand(T data) => Modification.CreateEntity<ProjectPermissionInfo, T>(id, data);

        internal sealed override Modification GetUpdateCommand(T data) => throw NotSupportted();

        internal override Modification GetDeleteCommand() => Modification.DeleteEntity<ProjectPermissionInfo, T>(id);
        
        protected override void UpdateContent(T source)
        {
            dataBuffer.AllowView = false;
        }

        /// <summary>
        /// Only the two ids are written to the outgoing record.
        /// </summary>
        protected override void PushContent(T target)
        {
            target.ProjectId = ProjectId;
            target.UserId = UserId;
        }

        protected override void UpdateModificationFlags()
        {
            // Master data counts as modified whenever the current buffer differs from the one
            // captured at the start of the edit.
            editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.Equals(editContext.OriginalDataBuffer));
        }

        #region Methods

        /// <summary>
        /// A new entry adopts the stored record's id and stops being new before the data is
        /// applied.
        /// </summary>
        internal void ApplyExternalUpdate(DataRecord<T> content)
        {
            if (IsNew())
            {
                id = content.Id;
                SetStateFlags(StateFlags.New, false);
            }

            base.ApplyExternalUpdate(content.Data);
        }

        internal void ApplyExternalDelete()
        {
            // A new entry has nothing stored, so it is left unchanged.
            if (IsNew()) return;

            // Otherwise the entry reverts to an unsaved new entry with a null id and a reset
            // buffer, then notifies listeners.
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
            // Pinning the entry also pins its user, and OnUnpinned releases that same pin.
            CoreComponent.SafePin(User);
        }

        protected override void OnUnpinned()
        {
            base.OnUnpinned();
            CoreComponent.SafeUnpin(User);
        }

        private static Exception NotSupportted() => new NotSupportedException();
    }
}
