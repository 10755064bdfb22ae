namespace VALNOTEC.ProPricer.Data.Core
{
    using Model;
    using Model.General;
    using System;

    /// <summary>
    /// Base class for undoable commands. By default, both pushing and merging append the command
    /// itself through `UndoCommandList.PushCore`, and subclasses can override either method.
    /// </summary>
    public abstract class UndoCommand : IDisposable
    {
        public abstract void Execute();

        internal abstract bool PrepareJoinNewObjectEditScope(BusinessObject parent);

        internal virtual void PushInto(UndoCommandList commands)
        {
            commands.PushCore(this);
        }

        internal virtual void MergeInto(UndoCommandList commands)
        {
            commands.PushCore(this);
        }

        public virtual void Dispose()
        {
        }
    }

    public abstract class UndoCommand<TTarget> : UndoCommand
        where TTarget : CoreComponent
    {
        protected TTarget target;

        protected UndoCommand(TTarget target)
        {
            this.target = target;
        }

        public TTarget Target => target;

        /// <summary>
        /// Returns true, keeping the command, only when it has a target that is not a child of
        /// `parent`. Otherwise it disposes itself and returns false, and the caller must then drop
        /// it.
        /// </summary>
        internal sealed override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
        {
            if (!(target is null) && !target.IsChildOf(parent))
                return true;

            Dispose();
            return false;
        }
    }
}
