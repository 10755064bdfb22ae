/*
 * Base class for business objects whose field values live in a data buffer and that follow an
 * edit, commit, delete and undo lifecycle. BeginEdit creates an edit context and, for an existing
 * object, swaps in a clone of the buffer so edits go to the copy while the original is kept.
 * EndEdit validates and then does one of three things: it drops an unchanged edit, deletes cleared
 * content, or commits through the subclass's CoreEndEdit. CancelEdit restores the original buffer,
 * or disposes an object that is still new. Deletion runs CoreDelete and then CompleteDelete. The
 * nested undo commands pin their target until they are executed or disposed. User access is also
 * checked against access tag sets kept in the data buffer.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;
using DataFlagSet = VALNOTEC.ProPricer.Data.Core.DataFlagSet;
using CoreDataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;
using IUndoContext = VALNOTEC.ProPricer.Data.Core.IUndoContext;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Subclasses supply the descriptor, storage for the data buffer and edit context, validation
    /// rules, the edit lock, and the CoreEndEdit, CoreDelete and CommitCreate steps.
    /// </summary>
    public abstract class BusinessObject : CoreEditableObject, IBusinessObject
    {
        internal int index = -1;

        internal BusinessObject() {}

        /// <summary>
        /// The buffer is allocated during pre-initialization, so later steps such as
        /// OnInitializeNew can already write its DataFlags.
        /// </summary>
        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            AllocateDataBuffer();
        }

        /// <summary>
        /// The New flag is set before EnterEditMode, so that EnterEditMode calls OnInitializeNew
        /// and InitializeEditContext takes the new-object path. If setup throws, initialization is
        /// aborted and the exception rethrown; EndInitialize runs only on success.
        /// </summary>
        internal void InitializeNew(object state)
        {
            BeginInitialize();
            try
            {
                SetStateFlags(StateFlags.New, true);
                EnterEditMode(state);
            }
            catch
            {
                AbortInitialize();
                throw;
            }
            EndInitialize();
        }

        /// <summary>
        /// A new object has nothing stored to load, so all supported data flags are marked as
        /// already available.
        /// </summary>
        protected virtual void OnInitializeNew()
        {
            DataBuffer.DataFlags = SupportedDataFlags;
        }

        /// <summary>
        /// Edit mode is aborted before the buffer is disposed. The abort restores the original
        /// buffer and disposes the edit copy, and DisposeDataBuffer then disposes that restored
        /// original, so both buffers are released. References are cleared only when the Referenced
        /// flag is set.
        /// </summary>
        protected override void OnDispose()
        {
            DisposeChildContent();
            ExitEditMode(BOEditOperationResult.Abort);
            DisposeDataBuffer();
            if (IsReferenced()) ReferenceManager.ClearTargetReferences(this);
            base.OnDispose();
        }

        /// <summary>
        /// The parent collection is told about the disposal only after the base disposal has
        /// finished.
        /// </summary>
        protected override void OnDisposed()
        {
            ParentCollection?.ItemDisposed(this);
            base.OnDisposed();
        }

        #region IBusinessObject

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BusinessObject IBusinessObject.Component => this;

        #endregion
        #region Properties

        protected override string GetComponentDescription() => (string)ComponentDescriptor.DefaultDescription;

        protected abstract BODescriptor GetComponentDescriptor();
        /// <summary>
        /// The descriptor is fetched from the subclass on every access; nothing is cached here.
        /// </summary>
        public BODescriptor ComponentDescriptor => GetComponentDescriptor();

        /// <summary>
        /// Looks up the property descriptor for the id and binds it to this object.
        /// </summary>
        public BOProperty this[BOPropertyId propertyId] => ComponentDescriptor.GetPropertyDescriptor(propertyId).BindTo(this);

        public BusinessObjectCollection ParentCollection => (BusinessObjectCollection)GetParentCollection();

        /// <summary>
        /// The constructor always throws, so this type and its subclasses cannot be instantiated.
        /// They only serve as containers for nested property types, which GetProperty finds by
        /// reflection.
        /// </summary>
        public abstract class Properties
        {
            /// <summary>
            /// Walks TObject and its base types to the first one that declares a nested type named
            /// Properties. It then walks that type's base chain for a nested type with TProperty's
            /// name and creates it through a non-public constructor. Example: for TProperty
            /// Foo&lt;int&gt;, the name searched is "Foo`1"; the open nested Foo`1 that is found is
            /// closed with int.
            /// </summary>
            protected static TProperty GetProperty<TObject, TProperty>()
            {
                var objectType = typeof(TObject);
                Type propertiesType = null;
                do
                {
                    if ((propertiesType = objectType.GetNestedType(nameof(Properties),
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) != null)
                        break;
                    objectType = objectType.BaseType;
                } while (objectType != null);
                var propertyType = typeof(TProperty);
                Type propertyClassType = null;
                do
                {
                    if ((propertyClassType = propertiesType.GetNestedType(propertyType.Name, BindingFlags.Public |
                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) != null) break;
                    propertiesType = propertiesType.BaseType;
                } while (propertiesType != null);
                // An open generic nested type is closed with the generic arguments of TProperty.
                if (propertyClassType.IsGenericTypeDefinition)
                    propertyClassType = propertyClassType.MakeGenericType(propertyType.GetGenericArguments());
                return (TProperty)Activator.CreateInstance(propertyClassType, nonPublic: true);
            }

            internal Properties() => throw new InvalidOperationException();
        }

        #endregion

        #region StateFlags
        #region Editable, Deletable

        /// <summary>
        /// Content counts as dirty while the ContentEditing state flag is set; editing and deleting
        /// both refuse to start then.
        /// </summary>
        internal bool HasDirtyContent() => StateIs(StateFlags.ContentEditing);

        /// <summary>
        /// Sealed: subclasses override IsEditableCore, and a read-only parent collection always
        /// vetoes. With no parent collection, this check passes.
        /// </summary>
        public override sealed bool IsEditable() => IsEditableCore() && !IsParentCollectionReadOnly();

        protected virtual bool IsEditableCore() => true;

        public override sealed bool IsDeletable() => IsDeletableCore() && !IsParentCollectionReadOnly();

        /// <summary>
        /// By default an object is deletable only when it is editable and belongs to a parent
        /// collection.
        /// </summary>
        protected virtual bool IsDeletableCore() => IsEditableCore() && ParentCollection != null;

        protected bool IsParentCollectionReadOnly() => ParentCollection?.IsReadOnly() ?? false;

        #endregion
        #region Edit, Cancel, End

        /// <summary>
        /// The client scope stays open while edit mode is entered, so EnterEditMode records that
        /// client as the owner of the edit. A call made while already editing returns without any
        /// checks. If entering fails, ExitEditMode(Abort) undoes whatever part of the setup was
        /// done.
        /// </summary>
        public override sealed void BeginEdit(IEditClient client = null)
        {
            using (EditClient.CurrentScope.Open(client))
            using (this.OpenSynchronizationScope())
            {
                if (IsEditing()) return;
                EnsureCanEdit();
                try
                {
                    EnterEditMode(null);
                }
                catch
                {
                    ExitEditMode(BOEditOperationResult.Abort);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks run in order: accessible, no dirty content, parent collection allows
        /// modification, editable, and the Edit permission is granted.
        /// </summary>
        protected virtual void EnsureCanEdit()
        {
            EnsureIsAccessible();
            EnsureStateCondition(!HasDirtyContent());
            ParentCollection?.EnsureCanModify();
            EnsureStateCondition(IsEditable());
            DemandModifyPermission(Data.PermissionSet.Edit);
        }      

        /// <summary>
        /// Only the client that began the edit may end or cancel it; a null client is first
        /// resolved through GetValueOrDefault.
        /// </summary>
        private void EnsureCanExitEditMode(IClient client)
        {
            var editContext = EditContext;
            EnsureStateCondition(editContext.EditClient.Client == client.GetValueOrDefault());
            EnsureStateCondition(!HasDirtyContent());
        }

        /// <summary>
        /// The editing client's scope is reopened so that change notifications carry it. A new
        /// object that is cancelled is disposed rather than restored.
        /// </summary>
        public override sealed void CancelEdit(IClient client = null)
        {
            using (this.OpenSynchronizationScope())
            {
                if (!IsEditing()) return;
                EnsureCanExitEditMode(client);
                using (EditClient.CurrentScope.Open(EditContext.EditClient))
                {
                    if (IsNew())
                    {
                        Dispose();
                        return;
                    }
                    ExitEditMode(BOEditOperationResult.Cancel);
                    ContentChanged();
                }
            }
        }
        
        /// <summary>
        /// Returns without doing anything if the object is not being edited. Otherwise the object
        /// is validated before anything is committed.
        /// </summary>
        public override sealed void EndEdit(IClient client = null)
        {
            using (this.OpenSynchronizationScope())
            {
                if (!IsEditing()) return;
                EnsureCanExitEditMode(client);
                using (EditClient.CurrentScope.Open(EditContext.EditClient))
                {
                    OnEditCommiting();
                    ValidationManager.Validate();
                    // For an existing object with no modification flags and no child
                    // modifications, the edit is treated as a cancel: the untouched original
                    // buffer is restored. ItemEdit and a content change are still reported.
                    if (!IsNew())
                    {
                        UpdateModificationFlags();
                        if (EditContext.ModificationFlags == CoreDataFlags.None && EditContext.ChildModifications == null)
                        {
                            ExitEditMode(BOEditOperationResult.Cancel);
                            EditActionCompleted(BOCollectionEditAction.ItemEdit);
                            ContentChanged();
                            return;
                        }
                    }
                    // Cleared content means removal. A new object is simply disposed; an existing
                    // one leaves edit mode with its original buffer restored and then goes through
                    // the normal delete path.
                    if (ContentCleared())
                    {
                        if (IsNew())
                        {
                            Dispose();
                            return;
                        }
                        ExitEditMode(BOEditOperationResult.Cancel);
                        InternalDelete();
                        return;
                    }
                    // Updating is set while CoreEndEdit runs, so that child collection changes are
                    // ignored and undo-command releases do not unpin the object. The finally block
                    // clears the flag even if saving throws.
                    SetStateFlags(StateFlags.Updating, true);
                    try
                    {
                        CoreEndEdit();
                    }
                    finally { SetStateFlags(StateFlags.Updating, false); }
                    OnEditCommited();
                    ExitEditMode(BOEditOperationResult.Commit);
                    // New is cleared only after ExitEditMode(Commit), so the commit-time
                    // UpdateIndexes still sees the object as new.
                    if (IsNew())
                        SetStateFlags(StateFlags.New, false);
                    EditActionCompleted(BOCollectionEditAction.ItemEdit);
                    ContentChanged();
                }
            }
        }

        protected virtual void OnEditCommiting() { }
        protected virtual void OnEditCommited() { }

        protected virtual bool ContentCleared() => false;

        protected abstract void CoreEndEdit();

        #endregion

        #region Delete

        public override sealed void Delete(IEditClient client = null)
        {
            using (EditClient.CurrentScope.Open(client))
            using (this.OpenSynchronizationScope())
                InternalDelete();
        }

        /// <summary>
        /// Deleting an already deleted object does nothing. Deleting is set around CoreDelete. If
        /// CoreDelete throws after the object was already marked Deleted, the exception is dropped
        /// and deletion completes; otherwise the flag is cleared and the exception rethrown.
        /// </summary>
        private void InternalDelete()
        {
            if (IsDeleted()) return;
            EnsureCanDelete();
            SetStateFlags(StateFlags.Deleting, true);
            try
            {
                CoreDelete();
            }
            catch
            {
                if (!IsDeleted())
                {
                    SetStateFlags(StateFlags.Deleting, false);
                    throw;
                }
            }
            CompleteDelete();
        }

        internal virtual void EnsureCanDelete()
        {
            // Refuses to delete an object that is disposed, being edited, or holding dirty
            // content.
            EnsureStateCondition(!StateIsAnyOf(StateFlags.Disposed | StateFlags.Editing) && !HasDirtyContent());
            ParentCollection?.EnsureCanDeleteItem();
            EnsureStateCondition(IsDeletable());
            DemandModifyPermission(Data.PermissionSet.Delete);
        }

        /// <summary>
        /// If CoreDelete did not mark the object Deleted, it is pinned so that it stays alive for
        /// undo. If it was already Deleted, as when ChildEntity has no undo context, it is disposed
        /// after OnDeleted runs.
        /// </summary>
        private void CompleteDelete()
        {
            var wasDeleted = IsDeleted();
            SetStateFlags(StateFlags.Deleted, true);
            if (!wasDeleted) Pin();
            OnDeleted();
            if (wasDeleted) Dispose();
        }

        protected virtual void OnDeleted() => ParentCollection.ItemDeleted(this);
        /// <summary>
        /// A detach that happens while Deleting is set finishes the deletion: the flag is cleared
        /// and ItemDelete is reported to the collection.
        /// </summary>
        internal override void OnDetached()
        {
            base.OnDetached();
            if (StateIs(StateFlags.Deleting))
            {
                SetStateFlags(StateFlags.Deleting, false);
                EditActionCompleted(BOCollectionEditAction.ItemDelete);
            }
        }

        protected abstract void CoreDelete();

        #endregion
        #endregion
        #region Buffers
        #region Main

        internal BODataBuffer DataBuffer => GetDataBuffer();

        protected abstract BODataBuffer CreateDataBuffer();

        protected abstract BODataBuffer GetDataBuffer();
        protected abstract void SetDataBuffer(BODataBuffer value);

        /// <summary>
        /// The buffer is initialized with its owner before it is stored.
        /// </summary>
        protected void AllocateDataBuffer()
        {
            var dataBuffer = CreateDataBuffer();
            dataBuffer.Initialize(this);
            SetDataBuffer(dataBuffer);
        }

        private void DisposeDataBuffer()
        {
            var dataBuffer = DataBuffer;
            if (dataBuffer == null) return;
            dataBuffer.Dispose();
            SetDataBuffer(null);
        }

        /// <summary>
        /// Disposes the current buffer (during an edit, the working copy), installs the given one,
        /// and rebuilds indexes through OnDataBufferChanged.
        /// </summary>
        protected void RestoreDataBuffer(BODataBuffer value)
        {
            DisposeDataBuffer();
            SetDataBuffer(value);
            OnDataBufferChanged();
        }

        protected virtual void OnDataBufferChanged() => UpdateIndexes();

        #endregion
        #region Editing

        protected abstract BOEditContext CreateEditContext();

        protected abstract BOEditContext GetEditContext();
        protected abstract void SetEditContext(BOEditContext value);

        internal BOEditContext EditContext { get { return GetEditContext(); } set { SetEditContext(value); } }

        [DebuggerStepThrough]
        public override sealed bool IsEditing(IClient client)
        {
            var editContext = EditContext;
            return editContext != null && editContext.EditClient.Client == client.GetValueOrDefault();
        }

        [DebuggerStepThrough]
        public override sealed bool IsEditing(IEditClient client)
        {
            var editContext = EditContext;
            return editContext != null && editContext.EditClient == client.GetValueOrDefault();
        }

        /// <summary>
        /// The context is stored before EnsureEditLock, so any locks can be recorded on it.
        /// OnInitializeNew runs before InitializeEditContext, so the modification flags copy the
        /// data flags just set. Pin keeps the object alive until ExitEditMode unpins it.
        /// </summary>
        protected void EnterEditMode(object state)
        {
            var editContext = CreateEditContext();
            editContext.EditClient = EditClient.Current;
            editContext.Owner = this;
            editContext.InitializationState = state;
            SetEditContext(editContext);
            EnsureEditLock();
            if (IsNew())
                OnInitializeNew();
            InitializeEditContext();
            EditContext.ValidationManager = CreateValidationManager();
            SetStateFlags(StateFlags.Editing, true);
            EditManager.OnEnterEdit(this);
            Pin();
        }

        protected abstract void EnsureEditLock();

        internal BOValidationManager CreateValidationManager() => new BOValidationManager(this, GetValidationRules());

        protected abstract BOValidationRule[] GetValidationRules();

        /// <summary>
        /// For a new object, every data flag counts as modified. An existing object edits a clone,
        /// and the original buffer is kept on the context for cancel or undo.
        /// </summary>
        protected virtual void InitializeEditContext()
        {
            var editContext = EditContext;
            var dataBuffer = DataBuffer;
            if (IsNew())
                editContext.ModificationFlags = dataBuffer.DataFlags;
            else
            {
                var editDataBuffer = dataBuffer.Clone();
                editContext.OriginalDataBuffer = dataBuffer;
                SetDataBuffer(editDataBuffer);
            }
        }

        /// <summary>
        /// The context and the Editing flag are checked separately, so a failure partway through
        /// EnterEditMode is still cleaned up. For example, if EnsureEditLock throws, the context is
        /// already set but Editing is not. Indexes are rebuilt only on commit.
        /// </summary>
        protected void ExitEditMode(BOEditOperationResult editResult)
        {
            if (EditContext != null)
            {
                DisposeEditContext(editResult);
                EditContext = null;
            }
            if (IsEditing())
            {
                if (editResult == BOEditOperationResult.Commit) UpdateIndexes();
                SetStateFlags(StateFlags.Editing, false);
                EditManager.OnExitEdit(this);
                Unpin();
            }
        }

        /// <summary>
        /// Child undo commands are run on Cancel and disposed on Abort, with Undoing set so that
        /// the resulting child collection changes are ignored. On Commit, the original buffer and
        /// the locks are removed from the context without being disposed here.
        /// </summary>
        protected virtual void DisposeEditContext(BOEditOperationResult editResult)
        {
            var editContext = EditContext;
            DisposeHelper.Dispose(ref editContext.ValidationManager);
            if (editContext.ChildUndoCommands != null && editResult != BOEditOperationResult.Commit)
            {
                SetStateFlags(StateFlags.Undoing, true);
                if (editResult == BOEditOperationResult.Cancel)
                    editContext.ChildUndoCommands.Execute();
                else
                    editContext.ChildUndoCommands.Dispose();
                SetStateFlags(StateFlags.Undoing, false);
                editContext.ChildUndoCommands = null;
            }
            if (editContext.OriginalDataBuffer != null)
            {
                if (editResult != BOEditOperationResult.Commit)
                    RestoreDataBuffer(editContext.OriginalDataBuffer);
                editContext.OriginalDataBuffer = null;
            }
            if (editContext.Locks != null)
            {
                if (editResult != BOEditOperationResult.Commit)
                    editContext.Locks.Dispose();
                editContext.Locks = null;
            }
        }

        protected virtual void UpdateModificationFlags() { }

        internal sealed override BOValidationManager ValidationManager => EditContext.ValidationManager;

        #endregion
        #endregion

        #region Duplicity checking

        internal virtual void UpdateIndexes() { }

        internal void InvalidateUniqueKeyRule(BOUniqueKeyRule sender) => EditManager.OnUniqueRuleInvalidated(this);

        /// <summary>
        /// By default the rule's own validation is used; subclasses may override this.
        /// </summary>
        internal virtual bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            return sender.DefaultValidate(this, ref errorInfo);
        }

        #endregion
        #region References
        #region ChangeNotification

        /// <summary>
        /// The reference manager is notified only when the object is referenced or supports custom
        /// recipients.
        /// </summary>
        protected override void OnChanged()
        {
            ParentCollection?.ItemChanged(this);
            if (SupportsCustomChangeNotificationRecipients() || IsReferenced())
                ReferenceManager.TargetChanged(this);
        }

        protected virtual bool SupportsCustomChangeNotificationRecipients() => false;
        internal virtual void OnBeginAddChangeNotificationRecipients() { }
        internal virtual void OnEndAddChangeNotificationRecipients() { }

        private void EditActionCompleted(BOCollectionEditAction action)
        {
            ParentCollection?.ContentEdited(new BOCollectionEditEventArgs(action, this));
        }

        #endregion
        #region ReferenceManagement

        internal BOReferenceManager ReferenceManager => ParentWorkspace.ReferenceManager;

        internal virtual bool IsReferenceable() => true;
        internal virtual void OnReferenced() { }
        internal virtual void OnDereferenced() => ManageContent();

        [DebuggerStepThrough]
        internal virtual bool AcceptsReferenceChangeNotifications() => true;
        internal virtual void OnReferencedObjectChanged(BusinessObject sender) => ContentChanged();

        [DebuggerStepThrough]
        internal bool IsReferenced() => StateIs(StateFlags.Referenced);
        internal bool HasActiveReferences() => IsReferenced() && ReferenceManager.HasActiveReferences(this);
        internal bool HasNonDeletableReferences() => IsReferenced() && ReferenceManager.HasNonDeletableReferences(this);
        /// <summary>
        /// Runs this object's own handling first, then passes the change on to the owners of every
        /// active reference to it.
        /// </summary>
        internal virtual void OnAlgorithmChanged(BusinessObject sender, AlgorithmChangedContext context)
        {
            OnAlgorithmChangedCore(sender, context);
            foreach (var r in ReferenceManager.GetActiveReferences(this))
                r.Owner.OnAlgorithmChanged(this, context);
        }

        private protected virtual void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context) { }

        #endregion
        #endregion
        #region UndoManagement
        #region Child content

        /// <summary>
        /// Child collection change notifications are ignored while deleting, saving or undoing.
        /// </summary>
        protected override bool IgnoreChildCollectionChanged()
            => base.IgnoreChildCollectionChanged() || StateIsAnyOf(StateFlags.Deleting | StateFlags.Updating | StateFlags.Undoing);

        internal abstract IUndoContext ChildUndoContext { get; }
        
        protected virtual void DeleteChildContent(IUndoContext undoContext) { }

        protected virtual void DisposeChildContent() { }

        /// <summary>
        /// The same delete command is pushed before and after the child deletions. If children
        /// pushed commands in between, the second push turns it into a scope around them; if not,
        /// no second entry is added. The object is then marked deleted through CompleteDelete.
        /// </summary>
        internal sealed override void DeleteContent(IUndoContext undoContext)
        {
            var deleteCommand = GetUndoDeleteCommand();
            undoContext.Push(deleteCommand);
            DeleteChildContent(undoContext);
            undoContext.Push(deleteCommand);
            CompleteDelete();
        }

        #endregion
        #region BO

        /// <summary>
        /// A new object is undone by a create command, an existing one by an update command.
        /// </summary>
        internal virtual BOUndoCommand GetUndoEditCommand() => IsNew() ? GetUndoCreateCommand() : GetUndoUpdateCommand();

        internal BOUndoCommand GetUndoCreateCommand() => new BOUndoCreateCommand(this);

        internal BOUndoCommand GetUndoUpdateCommand() => new BOUndoUpdateCommand(this);

        internal BOUndoCommand GetUndoDeleteCommand() => new BOUndoDeleteCommand(this);

        internal abstract class BOUndoCommand : Data.Core.UndoCommand<BusinessObject>
        {
            private byte pushCount;
            private bool isScope;

            protected BOUndoCommand(BusinessObject target) : base(target) { }

            internal bool IsReleased => target == null;

            /// <summary>
            /// The first push always adds the command. A later push adds it again only if something
            /// else now sits on top of the list, and then marks it as a scope. Example: push A,
            /// child pushes B, push A gives [A, B, A] with isScope true; push A, push A gives [A].
            /// pushCount counts every push.
            /// </summary>
            internal override void PushInto(Data.Core.UndoCommandList commands)
            {
                if (pushCount == 0)
                    commands.PushCore(this);
                else if (!ReferenceEquals(commands[commands.Count - 1], this))
                {
                    commands.PushCore(this);
                    isScope = true;
                }
                pushCount++;
            }

            /// <summary>
            /// A scoped command is executed once for each of its two list entries. The first call
            /// only sets Undoing on the target; the second clears it and performs the undo.
            /// </summary>
            public sealed override void Execute()
            {
                if (!isScope) ExecuteCore();
                else
                {
                    if (!target.StateIs(StateFlags.Undoing))
                    {
                        target.SetStateFlags(StateFlags.Undoing, true);
                        return;
                    }
                    target.SetStateFlags(StateFlags.Undoing, false);
                    ExecuteCore();
                }
            }

            private void ExecuteCore()
            {
                OnExecute();
                Release();
            }

            protected abstract void OnExecute();

            /// <summary>
            /// Once released, the target is null and Dispose does nothing, so disposing after
            /// Execute has no effect.
            /// </summary>
            public sealed override void Dispose()
            {
                if (target == null) return;
                OnDispose();
                Release();
            }

            /// <summary>
            /// The target is captured first because OnRelease nulls it. The unpin that balances an
            /// earlier Pin is skipped while the object is disposed, being deleted, or saving.
            /// </summary>
            private void Release()
            {
                var container = target;
                OnRelease();
                if (!container.StateIsAnyOf(StateFlags.Disposed | StateFlags.Deleting | StateFlags.Updating))
                    container.Unpin();
            }

            protected virtual void OnDispose() { }

            protected virtual void OnRelease() => target = null;
        }

        private sealed class BOUndoCreateCommand : BOUndoCommand
        {
            public BOUndoCreateCommand(BusinessObject target) : base(target) { }

            protected override void OnExecute() => target.UndoCreate();

            protected override void OnDispose() => target.CommitCreate();
        }

        private sealed class BOUndoUpdateCommand : BOUndoCommand
        {
            private BODataBuffer originalDataBuffer;

            /// <summary>
            /// The original buffer is taken from the edit context, so this command can only be
            /// created while an edit context exists.
            /// </summary>
            public BOUndoUpdateCommand(BusinessObject target) : base(target) => originalDataBuffer = target.EditContext.OriginalDataBuffer;

            protected override void OnExecute() => target.UndoUpdate(originalDataBuffer);

            protected override void OnDispose() => target.CommitUpdate(originalDataBuffer);

            protected override void OnRelease()
            {
                originalDataBuffer = null;
                base.OnRelease();
            }
        }

        private sealed class BOUndoDeleteCommand : BOUndoCommand
        {
            public BOUndoDeleteCommand(BusinessObject target) : base(target) { }

            protected override void OnExecute() => target.UndoDelete();

            protected override void OnDispose() => target.CommitDelete();
        }

        /// <summary>
        /// Undoing a creation disposes the object after the subclass hook has run.
        /// </summary>
        private void UndoCreate()
        {
            OnUndoCreate();
            Dispose();
        }

        protected virtual void OnUndoCreate() { }

        /// <summary>
        /// If the object is already disposed, only the kept original buffer is disposed. Otherwise
        /// RestoreDataBuffer disposes the current buffer and puts the original back.
        /// </summary>
        private void UndoUpdate(BODataBuffer originalDataBuffer)
        {
            if (StateIs(StateFlags.Disposed))
            {
                originalDataBuffer.Dispose();
                return;
            }
            RestoreDataBuffer(originalDataBuffer);
            OnUndoUpdate();
        }

        protected virtual void OnUndoUpdate() => ContentChanged();

        /// <summary>
        /// Committing an update releases the kept original buffer; the subclass hook is skipped for
        /// a disposed object.
        /// </summary>
        private void CommitUpdate(BODataBuffer originalDataBuffer)
        {
            originalDataBuffer.Dispose();
            if (StateIs(StateFlags.Disposed)) return;
            OnCommitUpdate();
        }

        protected virtual void OnCommitUpdate() { }

        /// <summary>
        /// If the parent container has been disposed, the object is disposed instead of being
        /// brought back.
        /// </summary>
        private void UndoDelete()
        {
            if (StateIs(StateFlags.Disposed)) return;
            if (ParentContainer.StateIs(StateFlags.Disposed))
            {
                Dispose();
                return;
            }
            SetStateFlags(StateFlags.Deleted, false);
            OnUndoDelete();
        }

        protected virtual void OnUndoDelete() => ParentCollection?.ItemUndeleted(this);


        /// <summary>
        /// While deletion is still in progress, a commit only marks the object Deleted; otherwise
        /// the object is disposed.
        /// </summary>
        private void CommitDelete()
        {
            if (StateIs(StateFlags.Deleting))
                SetStateFlags(StateFlags.Deleted, true);
            else Dispose();
        }

        protected abstract void CommitCreate();

        #endregion
        #endregion
        #region DataManagement

        internal virtual CoreDataFlags SupportedDataFlags => CoreDataFlags.Master;

        /// <summary>
        /// Every requested bit must be present. Example: a request for Master plus another flag,
        /// against a buffer holding only Master, returns false.
        /// </summary>
        internal override bool IsDataAvailable(CoreDataFlags dataNeeded)
            => (DataBuffer.DataFlags & dataNeeded) == dataNeeded;

        internal override void SetDataAvailable(CoreDataFlags dataAvailable)
            => DataBuffer.dataFlags[dataAvailable] = true;

        #endregion
        #region AccessManagement

        /// <summary>
        /// An object being edited is always accessible; otherwise it must be both visible and
        /// allowed.
        /// </summary>
        protected sealed override bool IsUserAccessibleCore() => IsEditing() || IsVisible() && AllowUserAccess();

        /// <summary>
        /// Only IAccessTagNode objects are checked. A folder item also needs its parent folder to
        /// be accessible, and one with no parent folder is allowed.
        /// </summary>
        protected virtual bool AllowUserAccess()
        {
            if (!(this is IAccessTagNode)) return true;
            if (!AllowUserAccessCore()) return false;
            if (this is IFolderItem folderItem)
                return folderItem.ParentFolder?.IsUserAccessibleInternal() ?? true;
            return true;
        }

        /// <summary>
        /// Access is denied only when the object has tags, the user's allowed set is non-empty, and
        /// the two share no tag. Example: tags {A} with user tags {B} is denied; with an empty user
        /// set it is allowed.
        /// </summary>
        protected bool AllowUserAccessCore()
        {
            var tags = GetAccessTagsCore();
            if (tags != null && !tags.IsEmpty())
            {
                var currentUserAllowedTags = CurrentUserAllowedAccessTags;
                if (!currentUserAllowedTags.IsEmpty() && !currentUserAllowedTags.HasCommonTagWith(tags))
                    return false;
            }
            return true;
        }

        private AccessTagSet GetAccessTagsCore()
        {
            var obj = GetAccessTagSetProvider();
            if (obj == null) return null;
            return obj.GetAccessTagSetRef();
        }

        protected override void DemandParentUserAccessCore()
        {
            if (this is IFolderItem folderItem)
                folderItem.ParentFolder?.DemandUserAccessInternal();
            base.DemandParentUserAccessCore();
        }

        protected override void DemandModifyParentContentPermission(CoreComponent target)
        {
            if (this is IFolderItem folderItem)
                folderItem.ParentFolder?.DemandModifyContentPermission(target);
            base.DemandModifyParentContentPermission(target);
        }

        internal virtual void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
        {
            if (!IsEditing()) context.Add(this);
        }

        protected virtual BusinessObject GetAccessTagSetProvider() => IsAccessTagTarget() ? this : null;

        protected bool IsAccessTagTarget() => this is IAccessTagTarget;

        /// <summary>
        /// Returns a reference into the current buffer, so assigning through it writes into the
        /// edit copy during an edit.
        /// </summary>
        protected virtual ref AccessTagSet GetAccessTagSetRef() => ref ((IAccessTagTargetDataBuffer)DataBuffer).AccessTagSet;

        internal AccessTagManager AccessTagManager => ParentWorkspace.AccessTagManager;

        protected AccessTagSet CurrentUserAllowedAccessTags => ParentWorkspace.CurrentUserAllowedTags;

        protected AccessTagSet GetDefaultAccessTags() => CurrentUserAllowedAccessTags;

        protected AccessTagSet CoreGetAccessTags()
        {
            using (OpenAccessibleScope())
                return GetAccessTagSetRef();
        }

        /// <summary>
        /// The tag set is obtained from the manager, and an identical reference means nothing to
        /// do. Without an edit already open, this method enters edit mode and commits through
        /// EndEdit itself. Inside an open edit it only raises OnChanged and leaves the commit to
        /// the caller.
        /// </summary>
        protected void CoreSetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
        {
            using (OpenAccessibleScope())
            {
                GetSecurityContext().DemandPermissions(SecurityTarget.ObjectAccessTags, Data.PermissionSet.Edit);
                var editStarted = IsEditing();
                try
                {
                    var tagSet = AccessTagManager.GetTagSet(accessTags);
                    if (ReferenceEquals(GetAccessTagSetRef(), tagSet)) return;
                    if (!editStarted)
                    {
                        EnsureStateCondition(!HasDirtyContent());
                        EnterEditMode(null);
                    }
                    GetAccessTagSetRef() = tagSet;
                    if (editStarted) OnChanged();
                    else EndEdit();
                }
                catch
                {
                    if (!editStarted && IsEditing()) CancelEdit();
                    else if (!editStarted) ExitEditMode(BOEditOperationResult.Abort);
                    throw;
                }
            }
        }

        #endregion
    }
}
