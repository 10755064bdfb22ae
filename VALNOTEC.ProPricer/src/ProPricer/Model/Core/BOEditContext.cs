/*
 * Holds the per-edit state of a business object: its locks, the undo commands and modifications
 * gathered from child transactions, its validation manager, modification flags and a small keyed
 * state list. As a transaction manager it opens child transactions. When a child transaction it
 * created commits, that transaction folds its modifications, undo commands and locks into these
 * fields. FindState returns a slot that GetState, SetState(int) and ClearState(int) then use
 * directly. The original data buffer lives in the typed subclass and is reached through
 * OriginalDataBufferCore.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOEditContext : TransactionManager, IClient, IEditClient
    {
        internal BusinessObject Owner;
        internal LockSet Locks;
        internal UndoCommandList ChildUndoCommands;
        internal ModificationList ChildModifications;
        internal BOValidationManager ValidationManager;

        internal IEditClient EditClient;
        internal object InitializationState;
        internal DataFlagSet ModificationFlags = CoreDataFlags.None;
        internal BusinessEntity CopySource;

        protected BOEditContext() { }

        private VALNOTEC.Core.Collections.DequeBuffer<KeyValuePair<object, object>> state;

        protected abstract BODataBuffer OriginalDataBufferCore { get; set; }

        /// <summary>
        /// Scans from the front and compares keys by reference, since both sides are typed object;
        /// returns the first matching slot or -1.
        /// </summary>
        internal int FindState(object key)
        {
            for (int i = 0; i < state.Count; i++)
            {
                if (key == state[i].Key)
                    return i;
            }

            return -1;
        }

        internal object GetState(int slot)
        {
            return state[slot].Value;
        }

        internal void ClearState(object key)
        {
            int slot = FindState(key);
            if (slot >= 0)
                state.RemoveAt(slot);
        }

        internal void ClearState(int slot)
        {
            state.RemoveAt(slot);
        }

        /// <summary>
        /// Replaces the value when the key is present and appends otherwise, so this path keeps one
        /// entry per key; AddState skips the lookup, and a second AddState for the same key adds an
        /// entry FindState never reaches.
        /// </summary>
        internal void SetState(object key, object value)
        {
            int slot = FindState(key);
            if (slot >= 0)
                SetState(slot, value);
            else
                AddState(key, value);
        }

        internal void AddState(object key, object value)
        {
            state.Add(new KeyValuePair<object, object>(key, value));
        }

        /// <summary>
        /// KeyValuePair is immutable, so the slot gets a new pair that keeps the old key.
        /// </summary>
        internal void SetState(int slot, object value)
        {
            state[slot] = new KeyValuePair<object, object>(state[slot].Key, value);
        }

        internal BODataBuffer OriginalDataBuffer
        {
            get => OriginalDataBufferCore;
            set => OriginalDataBufferCore = value;
        }

        /// <summary>
        /// Does nothing when no buffer is set; clearing the field afterwards makes a repeated call
        /// return early instead of disposing twice.
        /// </summary>
        internal void DisposeOriginalDataBuffer()
        {
            var originalDataBuffer = this.OriginalDataBuffer;
            if (originalDataBuffer == null)
                return;

            originalDataBuffer.Dispose();
            this.OriginalDataBuffer = null;
        }

        /// <summary>
        /// With value true the given bits are ORed in; with false they are cleared by ANDing with
        /// their complement, leaving other bits as they were.
        /// </summary>
        internal void SetModificationFlags(CoreDataFlags flags, bool value)
        {
            if (value)
                ModificationFlags |= flags;
            else
                ModificationFlags &= ~flags;
        }

        /// <summary>
        /// With no active transaction, starts a ChildEditTransaction whose commit folds its results
        /// into this context. Otherwise it nests inside the active transaction, or, when that
        /// belongs to another manager, inside that manager's active transaction.
        /// </summary>
        internal Transaction BeginChildTransaction()
        {
            var activeTransaction = ActiveTransaction;
            if (activeTransaction == null)
            {
                return new ChildEditTransaction(this);
            }
            else if (activeTransaction.Manager != this)
            {
                activeTransaction = activeTransaction.Manager.ActiveTransaction;
            }

            return activeTransaction.BeginNestedTransaction();
        }

        IEditClient IEditClient.Parent => EditClient;

        IClient IEditClient.Client => this;

        /// <summary>
        /// Returns this context when it is a T and null otherwise, because of the as cast.
        /// </summary>
        T IEditClient.GetServiceCore<T>()
        {
            return this as T;
        }

        private sealed class ChildEditTransaction : Transaction
        {
            internal ChildEditTransaction(BOEditContext manager)
                : base(manager)
            {
            }

            public new BOEditContext Manager => (BOEditContext)base.Manager;

            /// <summary>
            /// On the first commit that brings anything, the transaction's own lists become the
            /// context's; later commits add or merge into them.
            /// </summary>
            protected override void CommitCore()
            {
                var manager = Manager;

                if (data.Modifications.Count != 0)
                {
                    if (manager.ChildModifications != null)
                        manager.ChildModifications.Add(data.Modifications);
                    else
                        manager.ChildModifications = data.Modifications;
                }

                if (data.UndoCommands.Count != 0)
                {
                    // For a new owner, PrepareJoinNewObjectEditScope decides whether the undo
                    // commands are kept; when it returns false they are not attached to the
                    // context.
                    bool mergeUndoCommands = manager.Owner.IsNew() ? data.UndoCommands.PrepareJoinNewObjectEditScope(manager.Owner) : true;
                    if (mergeUndoCommands)
                    {
                        if (manager.ChildUndoCommands != null)
                            data.UndoCommands.MergeInto(manager.ChildUndoCommands);
                        else
                            manager.ChildUndoCommands = data.UndoCommands;
                    }
                }

                // If locks are already held, every lock of the transaction is merged in. Otherwise
                // the committed set, or else the first uncommitted set taken off the front,
                // becomes the context's set, and the remaining uncommitted sets are merged into
                // it.
                if (data.CommittedLocks != null || data.UncommittedLocks.Count != 0)
                {
                    if (manager.Locks != null)
                    {
                        manager.Locks.Merge(GetAllLocks());
                    }
                    else
                    {
                        manager.Locks = data.CommittedLocks != null ? data.CommittedLocks : data.UncommittedLocks.RemoveFromFront();
                        manager.Locks.Merge(data.UncommittedLocks);
                    }
                }
            }
        }
    }
}
