/*
 * Keeps the current exchange rate table of a library, and only a global library supports one.
 * SetCurrent checks state and modifiability, then commits a transaction holding an optional edit
 * lock, an undo command and the server change. After that, UpdateCurrent swaps the field and
 * notifies the old and new tables.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ExchangeRateTableCollection : RateTable<Library,ExchangeRateTableCollection,ExchangeRateTable,ExchangeRateTableData,ExchangeRateTableDataBuffer,BOEditContext<ExchangeRateTableDataBuffer>>.BMCollection, ICoreCurrentTableContainer<ExchangeRateTable>
    {
        /// <summary>
        /// Can still point at a deleted table, which the Current getter reports as null.
        /// </summary>
        internal ExchangeRateTable current;
        public bool SupportsCurrent()
        {
            return ParentLibrary.IsGlobal;
        }

        public ExchangeRateTable Current
        {
            get
            {
                ExchangeRateTable item = current;
                return item == null || item.IsDeleted() ? null : item;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ICurrentTable ICurrentTableContainer.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// The support check comes before the equality shortcut, so an unsupported library fails
        /// even for an unchanged value. Passing null clears the current table.
        /// </summary>
        internal void SetCurrent(ExchangeRateTable item)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureStateCondition(SupportsCurrent());

                if (current == item)
                    return;

                EnsureCanModify();
                EnsureStateCondition(!IsEditing());

                // The field is updated only after Commit returns, so a failed commit leaves the
                // old current table.
                using (Transaction t = BeginTransaction())
                {
                    LockSet lockSet = PutEditLock();
                    if (lockSet != null)
                        t.Push(lockSet, true);
                    t.Push(new UndoCurrentTableCommand<ExchangeRateTableCollection, ExchangeRateTable>(this, current));
                    t.Push(new Data.Core.Modification.ChangeCurrentTable<ExchangeRateTable>(item == null ? null : (EntityId?)item.Id), ComponentContext);
                    t.Commit();
                }

                UpdateCurrent(item);
            }
        }

        /// <summary>
        /// Changes only the in-memory field, with no transaction, and sends ItemChanged to both the
        /// previous and the new table.
        /// </summary>
        internal void UpdateCurrent(ExchangeRateTable item)
        {
            if (current == item)
                return;

            ExchangeRateTable previous = current;
            current = item;
            if (previous != null)
                ItemChanged(previous);
            if (current != null)
                ItemChanged(current);
        }

        void ICoreCurrentTableContainer<ExchangeRateTable>.UpdateCurrent(ExchangeRateTable item)
        {
            UpdateCurrent(item);
        }

        private ExchangeRateTableCollection()
        {
        }
    }
}
