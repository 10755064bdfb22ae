/*
 * Business object owned by a parent business object. It takes its undo context, and its Persistent
 * flag once it is no longer new, from the parent. It is never locked, and loading or unloading
 * data on demand is not supported. Saving and deleting push one undo command before and after the
 * OnSave or OnDelete hook. Without an undo context, changes take effect at once.
 */
using System;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using CoreDataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class ChildEntity : BusinessObject
    {
        internal ChildEntity() { }

        public BusinessObject Parent => (BusinessObject)GetParentObject();

        protected sealed override void DemandModifyContentPermissionCore(CoreComponent target) {}

        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            var stateFlags = base.GetStateFlags(flags);
            // Persistent is added only when that flag was asked for, the object is not new, and
            // its parent is persistent.
            if ((flags & StateFlags.Persistent) != 0 && !IsNew() && Parent.IsPersistent())
                stateFlags |= StateFlags.Persistent;
            return stateFlags;
        }

        protected sealed override void CommitCreate() { }

        internal sealed override IUndoContext ChildUndoContext => Parent.ChildUndoContext;

        /// <summary>
        /// The command is pushed around OnSave, so commands pushed by OnSave fall inside its scope.
        /// The Pin keeps the object alive until the command is released. With no undo context, the
        /// kept original buffer is disposed right away.
        /// </summary>
        protected sealed override void CoreEndEdit()
        {
            var undoContext = ChildUndoContext;
            UndoCommand undoCommand = null;
            if (undoContext != null)
            {
                undoCommand = GetUndoEditCommand();
                undoContext.Push(undoCommand);
            }
            OnSave(undoContext);
            if (undoContext != null)
            {
                undoContext.Push(undoCommand);
                Pin();
            }
            else EditContext.DisposeOriginalDataBuffer();
        }

        protected virtual void OnSave(IUndoContext undoContext) { }

        /// <summary>
        /// With an undo context, the object is not yet Deleted after CoreDelete, so CompleteDelete
        /// pins it for undo. Without one it is marked Deleted, so CompleteDelete disposes it.
        /// </summary>
        protected sealed override void CoreDelete()
        {
            var undoContext = ChildUndoContext;
            UndoCommand undoCommand = null;
            if (undoContext != null)
            {
                undoContext.Push(undoCommand = GetUndoDeleteCommand());
            }
            OnDelete(undoContext);
            if (undoContext != null)
            {
                undoContext.Push(undoCommand);
            }
            else SetStateFlags(StateFlags.Deleted, true);
        }

        protected virtual void OnDelete(IUndoContext undoContext) { }

        internal sealed override CoreDataFlags SupportedDataFlags => CoreDataFlags.All;

        internal sealed override void EnsureDataIsAvailable(CoreDataFlags dataNeeded)
        {
            throw new NotSupportedException();
        }

        protected sealed override bool IsLockable() => false;

        protected sealed override void EnsureEditLock() { }

        internal override sealed bool CanUnloadContent() => false;
        internal override sealed void UnloadContent() => throw new NotSupportedException();
    }
}
