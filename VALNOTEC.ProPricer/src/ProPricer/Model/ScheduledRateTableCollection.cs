using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>Manages the collection of time-scaled rate tables within a library.</summary>
    public sealed class ScheduledRateTableCollection : RateTable<Library, ScheduledRateTableCollection, ScheduledRateTable, Data.Core.DTO.ScheduledRateTableData, Core.DataBuffers.ScheduledRateTableDataBuffer, BOEditContext<Core.DataBuffers.ScheduledRateTableDataBuffer>>.BMCollection,
        ICoreCurrentTableContainer<ScheduledRateTable>
    {
        #region Fields
        internal ScheduledRateTable current;
        #endregion

        #region Properties and Indexers

        /// <summary>Indicates whether this collection supports a current schedule table.</summary>
        // Note: This only has to work across global libraries, so we don't need the current stage checks (no delayed initialization).
        public bool SupportsCurrent() { return this.ParentLibrary.IsGlobal; }

        /// <summary>Gets the current rate table.</summary>
        public ScheduledRateTable Current
        {
            get
            {
                // Ignore the current table if it has been deleted.
                var current = this.current;
                // A deleted current table reads as null, while the field still holds it.
                return current == null || current.IsDeleted() ? null : current;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ICurrentTable ICurrentTableContainer.Current { get { return this.Current; } }

        /// <summary>Sets the current schedule table.</summary>
        // Note: This only has to work across global libraries, so we don't need the current stage checks (no delayed initialization).
        internal void SetCurrent(ScheduledRateTable item)
        {
            using (this.OpenSynchronizationScope())
            {
                this.EnsureStateCondition(this.SupportsCurrent());

                // An unchanged assignment returns early and records no undo, modification or lock.
                if (ReferenceEquals(this.current, item))
                    return;

                this.EnsureCanModify();
                this.EnsureStateCondition(!this.IsEditing());

                using (var transaction = this.BeginTransaction())
                {
                    {
                        // Protect the global library.
                        var editLock = this.PutEditLock();
                        if (editLock != null)
                            transaction.Push(editLock, takeOwnership: true);
                    }

                    // Store the undo command for updating the current schedule table field.
                    transaction.Push(new UndoCurrentTableCommand<ScheduledRateTableCollection, ScheduledRateTable>(this, this.current));

                    // Track the modification.
                    transaction.Push(new Modification.ChangeCurrentTable<ScheduledRateTable>(item != null ? item.Id : default(EntityId?)), this.ComponentContext);

                    // Commit the operation.
                    transaction.Commit();
                }

                this.UpdateCurrent(item);
            }
        }

        /// <summary>Updates the current schedule table field.</summary>
        internal void UpdateCurrent(ScheduledRateTable item)
        {
            // Check if the new item is equal to the previous one.
            if (ReferenceEquals(this.current, item))
                return;

            // Update the current item.
            var oldItem = this.current;
            // ItemChanged is raised for both the previous and the new table so that both refresh
            // their current state.
            this.current = item;

            // Send a change notification for the previous current item.
            if (oldItem != null)
                this.ItemChanged(oldItem);

            // Send a change notification for the new current item.
            if (this.current != null)
                this.ItemChanged(this.current);
        }

        void ICoreCurrentTableContainer<ScheduledRateTable>.UpdateCurrent(ScheduledRateTable item) { this.UpdateCurrent(item); }
        #endregion

        #region Construction

        /// <summary>Access constructor.</summary>
        private ScheduledRateTableCollection() { }
        #endregion
    }
}
