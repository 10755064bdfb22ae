using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Holds the travel rate tables of a library and tracks which one is current, which only a
    /// global library supports.
    /// </summary>
    public sealed class TravelRateTableCollection :
        Core.EntityModels.RateTable<Library, TravelRateTableCollection, TravelRateTable, Data.Core.DTO.TravelRateTableData, Core.DataBuffers.TravelRateTableDataBuffer, Core.BOEditContext<Core.DataBuffers.TravelRateTableDataBuffer>>.BMCollection,
        Core.ICoreCurrentTableContainer<TravelRateTable>,
        General.ICurrentTableContainer<TravelRateTable>,
        General.ICurrentTableContainer
    {
        internal TravelRateTable current;

        #region Current
        public bool SupportsCurrent()
        {
            return ParentLibrary.IsGlobal;
        }

        /// <summary>
        /// Gets the child item that is considered 'current'.
        /// </summary>
        /// <value>
        /// <see cref="TravelRateTable"/> representing the 'current' item in the collection, or
        /// <see langword="null"/> if there is no such item.
        /// </value>
        public TravelRateTable Current
        {
            get
            {
                // A current table that has since been deleted reads as null, although the field
                // keeps pointing at it.
                var result = current;

                if (result != null && result.IsDeleted())
                    result = null;

                return result;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        General.ICurrentTable General.ICurrentTableContainer.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Sets a child item as the 'current' item in the collection.
        /// </summary>
        /// <param name="item"><see cref="TravelRateTable"/> representing the new 'current' item in the collection.</param>
        internal void SetCurrent(TravelRateTable item)
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                // Throws for a non-global library even when the requested value equals the current
                // one.
                EnsureStateCondition(SupportsCurrent());

                // do nothing if the value is already set
                if (this.current == item)
                    return;

                EnsureCanModify();
                // Refused while an edit is in progress on the collection.
                EnsureStateCondition(!IsEditing());

                using (var transaction = BeginTransaction())
                {
                    // Push the collection lock, as establishing the 'current' item counts as a modification.
                    var lockSet = PutEditLock();

                    if (lockSet != null)
                        transaction.Push(lockSet, true);

                    // Push the 'undo' operation.
                    var command = new UndoCurrentTableCommand<TravelRateTableCollection, TravelRateTable>(this, this.current);

                    transaction.Push(command, false);

                    // Push the 'modification' operation.
                    transaction.Push(new Data.Core.Modification.ChangeCurrentTable<TravelRateTable>(item != null ? item.Id : (Data.EntityId?)null), ComponentContext);

                    // Commit all modifications atomically.
                    transaction.Commit();
                }

                // The in-memory field changes only after the commit succeeds; if the commit
                // throws, the field keeps its old value.
                UpdateCurrent(item);
            }
        }

        /// <summary>
        /// Updates the 'current' item in the collection.
        /// </summary>
        /// <param name="item"><see cref="TravelRateTable"/> representing the new 'current' item in the collection.</param>
        internal void UpdateCurrent(TravelRateTable item)
        {
            // do nothing if the value is already set
            if (this.current == item)
                return;

            var previous = this.current;

            // perform the assignment
            this.current = item;

            // deliver notifications
            if (previous != null)
                ItemChanged(previous);

            if (this.current != null)
                ItemChanged(this.current);
        }

        void Core.ICoreCurrentTableContainer<TravelRateTable>.UpdateCurrent(TravelRateTable item)
        {
            UpdateCurrent(item);
        }
        #endregion


        #region Constructors
        TravelRateTableCollection()
        {
        }
        #endregion
    }
}
