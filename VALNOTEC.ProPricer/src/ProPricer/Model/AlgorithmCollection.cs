/*
 * Holds a library's algorithms and tracks which one is current, a feature allowed only when the
 * parent library is global. SetCurrent records a change inside a transaction that holds an edit
 * lock, an undo command and a change-current modification, and only then calls UpdateCurrent to
 * swap the field and notify listeners. The Current getter hides a current algorithm that has since
 * been deleted. AddNew creates an item, fills it from the supplied info and ends its edit.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Operations;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public class AlgorithmCollection : UniqueNamedEntity<Library, AlgorithmCollection, Algorithm, VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData, VALNOTEC.ProPricer.Model.Core.DataBuffers.AlgorithmDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.AlgorithmDataBuffer>>.BMCollection, ICoreCurrentTableContainer<Algorithm>, ICurrentTableContainer<Algorithm>, ICurrentTableContainer
    {
        /// <summary>
        /// Raw backing value. It can still point at a deleted algorithm, which Current then reports
        /// as null.
        /// </summary>
        internal Algorithm current;

        public bool SupportsCurrent() => 
            base.ParentLibrary.IsGlobal;

        public Algorithm Current
        {
            get
            {
                Algorithm current = this.current;
                return (((current != null) && !current.IsDeleted()) ? current : null);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ICurrentTable ICurrentTableContainer.Current =>
            this.Current;

        internal void SetCurrent(Algorithm item)
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                // Throws for a non-global library before any other check runs.
                base.EnsureStateCondition(this.SupportsCurrent());
                // Choosing the same item again returns early, so no lock, transaction or change
                // notification happens.
                if (this.current == item)
                {
                    return;
                }
                base.EnsureCanModify();
                base.EnsureStateCondition(!base.IsEditing());
                using (Transaction transaction = base.BeginTransaction())
                {
                    VALNOTEC.ProPricer.Data.Core.LockSet set = base.PutEditLock();
                    if (set != null)
                    {
                        transaction.Push(set, true);
                    }
                    // The command captures the previous current item before anything changes, so
                    // undoing can restore it.
                    UndoCurrentTableCommand<AlgorithmCollection, Algorithm> command = new UndoCurrentTableCommand<AlgorithmCollection, Algorithm>(this, this.current);
                    transaction.Push(command, false);
                    // The modification carries the new item's id, or null when the current item is
                    // being cleared.
                    transaction.Push((Modification) new VALNOTEC.ProPricer.Data.Core.Modification.ChangeCurrentTable<Algorithm>((item != null) ? new EntityId?(item.Id) : null), base.ComponentContext);
                    transaction.Commit();
                }
                // The field changes only after Commit returns. If the transaction throws, the old
                // current item stays in place.
                this.UpdateCurrent(item);
            }
        }

        internal void UpdateCurrent(Algorithm item)
        {
            if (this.current != item)
            {
                Algorithm current = this.current;
                this.current = item;
                // Both the old and the new item get ItemChanged, so each can refresh its current
                // state. Null on either side is skipped.
                if (current != null)
                {
                    base.ItemChanged(current);
                }
                if (this.current != null)
                {
                    base.ItemChanged(this.current);
                }
            }
        }

        void ICoreCurrentTableContainer<Algorithm>.UpdateCurrent(Algorithm item)
        {
            this.UpdateCurrent(item);
        }

        private AlgorithmCollection()
        {
        }

        public Algorithm AddNew(AlgorithmInfo info)
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                AlgorithmAddContext context = new AlgorithmAddContext(info);
                Algorithm item = base.AddNew(context);
                try
                {
                    // If the import or EndEdit throws, CancelEdit runs with the same context and
                    // the exception is rethrown unchanged.
                    item.ImportContent(info.Data, VALNOTEC.ProPricer.Data.Core.CoreDataFlags.None);
                    item.EndEdit(context);
                }
                catch
                {
                    item.CancelEdit(context);
                    throw;
                }
                return item;
            }
        }
    }
}
