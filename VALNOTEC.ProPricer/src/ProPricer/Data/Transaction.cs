/*
 * Tracks one unit of work in a stack of nested transactions owned by a TransactionManager.
 * Modifications, undo commands and locks are kept in a Data struct. Opening makes a transaction
 * the manager's active one and closing restores its parent, so only the innermost pending
 * transaction is accessible. A nested transaction is a memberwise clone with fresh Data;
 * committing it merges its state into the parent, and only a top-level commit calls the subclass's
 * CommitCore. Rollback runs the recorded undo commands and disposes owned locks.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data
{
	public abstract class Transaction : IDisposable, IUndoContext
	{
		public TransactionManager Manager { get; private set; }

		public Transaction Parent { get; private set; }

		public TransactionState State { get; private set; }

		/// <summary>
		/// Being a struct, a clone gets its own copy, which Open then replaces with new
		/// collections, so parent and child never start out sharing them.
		/// </summary>
		internal Data data;


		internal Transaction(TransactionManager manager)
		{
			this.Manager = manager;
			this.Open();
		}


		private void Open()
		{
			this.State = TransactionState.Pending;

			this.data.Modifications = new ModificationList();
			this.data.UndoCommands = new UndoCommandList();
			this.data.UncommittedCommands = new Set<UndoCommand>();
			// CommittedLocks and EditLocks start null and are created on first use.
			this.data.CommittedLocks = null;
			this.data.UncommittedLocks = new Deque<LockSet>();
			this.data.EditLocks = null;
			this.data.IsReentrant = true;

			// Parent is whatever was active, so transactions form a stack. For a clone this
			// replaces the copied Parent with the transaction it was cloned from, which
			// EnsureIsAccessible required to be active.
			this.Parent = this.Manager.ActiveTransaction;
			this.Manager.ActiveTransaction = this;
		}


		private void Close(TransactionState state)
		{
			this.State = state;
			// Data is cleared before the parent becomes active again, so a closed transaction has
			// null collections and HasModifications reports false.
			this.data = default(Data);

			this.Manager.ActiveTransaction = this.Parent;

			// Handlers run once and are then removed.
			if (this.Closed != null)
			{
				this.Closed();
				this.Closed = null;
			}
		}


		internal event Action Closed;


		public Boolean IsActive
		{
			get { return this.Manager.ActiveTransaction == this; }
		}


		public Boolean IsAccessible
		{
			get { return this.State == TransactionState.Pending && this.IsActive; }
		}


		public Boolean HasModifications
		{
			// The null-conditional lets a closed transaction, whose data is cleared, report false
			// instead of throwing.
			get { return this.data.Modifications?.Count > 0; }
		}


		public Transaction BeginNestedTransaction()
		{
			this.EnsureIsAccessible();

			// MemberwiseClone keeps the concrete subclass type and Manager; Open then gives the
			// clone new Data and makes it active.
			var transaction = (Transaction)this.MemberwiseClone();

			transaction.Open();

			return transaction;
		}


		public void Commit()
		{
			this.EnsureIsAccessible();

			// Nested commits merge into the parent; only the outermost transaction reaches
			// CommitCore.
			if (this.Parent != null)
				this.CommitNested();
			else
				this.CommitCore();

			this.Close(TransactionState.Committed);
		}


		protected abstract void CommitCore();


		public void Rollback()
		{
			this.EnsureIsAccessible();

			this.RollbackCore();

			this.Close(TransactionState.Aborted);
		}


		public void LockEdit(BusinessEntity target)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			this.EnsureIsAccessible();

			using (target.OpenSynchronizationScope())
			{
				target.EnsureIsAccessible();

				// No lock is taken if the entity is already being edited or any enclosing
				// transaction holds its edit lock.
				if (target.IsEditing() || this.IsEditLocked(target))
					return;

				LockSet lockSet = target.PutEditLock();

				if (lockSet == null)
					return;

				// Taken with ownership, so the set goes into CommittedLocks and is disposed on
				// rollback.
				this.Push(lockSet, true);

				if (this.data.EditLocks == null)
					this.data.EditLocks = new Set<BusinessEntity>();

				this.data.EditLocks.Add(target);
			}
		}


		internal Boolean IsEditLocked(BusinessEntity target)
		{
			// Walks up the parent chain, so edit locks held by outer transactions count too.
			for (Transaction current = this; current != null; current = current.Parent)
			{
				if (current.data.EditLocks != null && current.data.EditLocks.Contains(target))
					return true;
			}

			return false;
		}


		internal Boolean IsReentrant
		{
			get { return this.data.IsReentrant; }
			set { this.data.IsReentrant = value; }
		}


		internal void Push(UndoCommand command, bool isCompleted = false)
		{
			this.data.UndoCommands.Push(command);

			// Commands not marked completed are remembered so that SkipUndoCommandFilter
			// recognizes them during rollback.
			if (!isCompleted)
				this.data.UncommittedCommands.Put(command);
		}


		internal void Push(LockSet lockSet, Boolean takeOwnership = false)
		{
			// Without ownership the set is only queued; with ownership the first set becomes
			// CommittedLocks and later ones merge into it.
			if (!takeOwnership)
			{
				this.data.UncommittedLocks.Add(lockSet);
			}
			else
			{
				if (this.data.CommittedLocks == null)
					this.data.CommittedLocks = lockSet;
				else
					this.data.CommittedLocks.Merge(lockSet);
			}
		}


		internal void Push(Modification modification, IComponentContext context)
		{
			ComponentCategory category = modification.TargetContext;

			// Modifications are keyed by the id of the proposal, library or workspace they target;
			// any other category goes to the workspace.
			if (category == ComponentCategory.Proposal)
				this.data.Modifications.Add(modification, context.Proposal.Id);
			else if (category == ComponentCategory.Library)
				this.data.Modifications.Add(modification, context.Library.Id);
			else
				this.data.Modifications.Add(modification, context.Workspace.Id);
		}


		internal void Push(ModificationList modifications)
		{
			this.data.Modifications.Add(modifications);
		}


		public void Dispose()
		{
			// Only a pending transaction is rolled back. Rollback still needs this transaction to
			// be active, so disposing a pending outer transaction while a nested one is open
			// throws.
			if (this.State == TransactionState.Pending)
				this.Rollback();
		}


		void IUndoContext.Push(UndoCommand command)
		{
			// Commands pushed through IUndoContext count as completed and are not put in
			// UncommittedCommands.
			this.Push(command, true);
		}


		protected void EnsureIsAccessible()
		{
			if (!this.IsAccessible)
				throw new InvalidOperationException();
		}


		private void RollbackCore()
		{
			this.data.UndoCommands.Execute(this.SkipUndoCommandFilter);

			DisposeHelper.Dispose(ref this.data.CommittedLocks);
		}


		private void CommitNested()
		{
			if (this.data.Modifications.Count > 0)
				this.Parent.data.Modifications.Add(this.data.Modifications);

			// Moves the child's undo commands into the parent's list, so a later rollback of the
			// parent can run them.
			if (this.data.UndoCommands.Count > 0)
				this.data.UndoCommands.MergeInto(this.Parent.data.UndoCommands);

			if (this.data.CommittedLocks != null || this.data.UncommittedLocks.Count > 0)
			{
				if (this.Parent.data.CommittedLocks != null)
				{
					// The parent already owns a set, so the child's owned set and every queued set
					// are merged into it through GetAllLocks.
					this.Parent.data.CommittedLocks.Merge(this.GetAllLocks());
				}
				else
				{
					// Otherwise the child's owned set, or failing that its first queued set,
					// becomes the parent's, and the remaining queued sets are merged in; the outer
					// check ensures one of them exists.
					this.Parent.data.CommittedLocks = this.data.CommittedLocks ?? this.data.UncommittedLocks.RemoveFromFront();
					this.Parent.data.CommittedLocks.Merge(this.data.UncommittedLocks);
				}
			}

			if (this.data.EditLocks != null)
			{
				if (this.Parent.data.EditLocks == null)
				{
					this.Parent.data.EditLocks = this.data.EditLocks;
				}
				else
				{
					// Reserves room for the case where no entries are shared before copying.
					this.Parent.data.EditLocks.EnsureCapacity(this.Parent.data.EditLocks.Capacity + this.data.EditLocks.Count);

					foreach (BusinessEntity item in this.data.EditLocks)
						this.Parent.data.EditLocks.Add(item);
				}
			}

			// The parent stays reentrant only if every committed child was.
			this.Parent.data.IsReentrant &= this.data.IsReentrant;
		}


		private Boolean SkipUndoCommandFilter(UndoCommand command)
		{
			return this.data.UncommittedCommands.Contains(command);
		}


		/// <summary>
		/// Yields the owned set first, then each queued set.
		/// </summary>
		protected IEnumerable<LockSet> GetAllLocks()
		{
			if (this.data.CommittedLocks != null)
				yield return this.data.CommittedLocks;

			foreach (LockSet item in this.data.UncommittedLocks)
				yield return item;
		}


		/// <summary>
		/// All per-transaction state sits in one struct so that Close can clear it with a single
		/// assignment.
		/// </summary>
		internal struct Data
		{
			internal ModificationList Modifications;
			internal UndoCommandList UndoCommands;
			internal Set<UndoCommand> UncommittedCommands;
			internal LockSet CommittedLocks;
			internal Deque<LockSet> UncommittedLocks;
			internal Set<BusinessEntity> EditLocks;
			internal Boolean IsReentrant;
		}
	}
}
