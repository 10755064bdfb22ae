using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>Manages the collection of factor rate tables within a library.</summary>
    public sealed class FactorRateTableCollection : RateTable<Library, FactorRateTableCollection, FactorRateTable, Data.Core.DTO.FactorRateTableData, Core.DataBuffers.FactorRateTableDataBuffer, BOEditContext<Core.DataBuffers.FactorRateTableDataBuffer>>.BMCollection,
        ICoreCurrentTableContainer<FactorRateTable>
    {
        internal FactorRateTable current;

        /// <summary>Indicates whether this collection supports a current factor rate table.</summary>
        // Note: This only has to work across global libraries, so we don't need the current stage checks (no delayed initialization).
        public bool SupportsCurrent() { return this.ParentLibrary.IsGlobal; }

        /// <summary>Gets the current factor rate table.</summary>
        public FactorRateTable Current
        {
            get
            {
                // Ignore the current table if it has been deleted.
                var current = this.current;

                // A deleted table is reported as null, but the field keeps it until it is disposed
                // or replaced.
                return current == null || current.IsDeleted() ? null : current;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ICurrentTable ICurrentTableContainer.Current { get { return this.Current; } }

        /// <summary>Sets the current factor rate table.</summary>
        // Note: This only has to work across global libraries, so we don't need the current stage checks (no delayed initialization).
        internal void SetCurrent(FactorRateTable item)
        {
            using (this.OpenSynchronizationScope())
            {
                this.EnsureStateCondition(this.SupportsCurrent());

                // Reassigning the same table returns before the modify checks, so it creates no
                // undo entry or lock.
                if (ReferenceEquals(this.current, item))
                    return;

                this.EnsureCanModify();
                this.EnsureStateCondition(!this.IsEditing());

                using (var transaction = this.BeginTransaction())
                {
                    {
                        // Protect the global library.
                        var editLock = this.PutEditLock();
                        // The edit lock is dependent on the transaction, so it is released if the
                        // transaction rolls back.
                        if (editLock != null)
                            transaction.Push(editLock, takeOwnership: true);
                    }

                    // Store the undo command for updating the current factor rate table field.
                    transaction.Push(new UndoCurrentTableCommand<FactorRateTableCollection, FactorRateTable>(this, this.current));

                    // Track the modification.
                    transaction.Push(new Modification.ChangeCurrentTable<FactorRateTable>(item != null ? item.Id : default(EntityId?)), this.ComponentContext);

                    // Commit the operation.
                    transaction.Commit();
                }

                // The field is updated only after the commit succeeds, so a failed transaction
                // leaves the current table unchanged.
                this.UpdateCurrent(item);
            }
        }

        /// <summary>Updates the current factor rate table field.</summary>
        internal void UpdateCurrent(FactorRateTable item)
        {
            // Check if the new item is equal to the previous one.
            if (ReferenceEquals(this.current, item))
                return;

            // Update the current item.
            var oldItem = this.current;
            // Both the old and the new current table raise ItemChanged so that their IsCurrent
            // bindings refresh.
            this.current = item;

            // Send a change notification for the previous current item.
            if (oldItem != null)
                this.ItemChanged(oldItem);

            // Send a change notification for the new current item.
            if (this.current != null)
                this.ItemChanged(this.current);
        }
        void ICoreCurrentTableContainer<FactorRateTable>.UpdateCurrent(FactorRateTable item) { this.UpdateCurrent(item); }

        #region Construction

        /// <summary>Access constructor.</summary>
        private FactorRateTableCollection() { }
        #endregion
    }

    /// <summary>Represents a factor rate table within a library.</summary>
    public sealed class FactorRateTable : RateTable<Library, FactorRateTableCollection, FactorRateTable, Data.Core.DTO.FactorRateTableData, Core.DataBuffers.FactorRateTableDataBuffer, BOEditContext<Core.DataBuffers.FactorRateTableDataBuffer>>.BMObject, ICurrentTable, ICopyProcessor<FactorRateTable, FactorRateTableCopyOptions>
    {
        #region Fields
        internal FactorRateTableElementCollection elements;
        #endregion

        #region Properties and Indexers

        // Note: This only has to work across global libraries, so we don't need to check for deleted global libraries.
        public bool IsCurrent
        {
            get { return this.parentCollection.Current == this; }
            set { if (value || this.IsCurrent) this.parentCollection.SetCurrent(value ? this : null); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ICurrentTableContainer ICurrentTable.Container { get { return this.parentCollection; } }
        #endregion

        #region Overrides

        /// <summary>Disposes the object.</summary>
        protected sealed override void OnDispose()
        {
            // Clearing the field directly avoids the transaction machinery during disposal.
            if (this.parentCollection.current == this)
                this.parentCollection.current = null;

            base.OnDispose();
        }
        #endregion

        #region Construction

        /// <summary>New-item constructor.</summary>
        private FactorRateTable() { }
        #endregion

        #region Internal Routines

        /// <summary>Gets the sub-entity manager.</summary>
        internal Core.Managers.FactorRateTableManager SubEntityManager { get { return (Core.Managers.FactorRateTableManager)this.parentCollection.Manager; } }
        #endregion

        #region Core Overrides

        public override FolderCategory ParentFolderType { get { return FolderCategory.FactorRateTable; } }
        #endregion

        #region Copy

        /// <summary>Copies the contents of this object to the target object.</summary>
        public void CopyTo(FactorRateTable target)
        {
            this.DoCopyTo(target, FactorRateTableCopyOptions.Default);
        }

        /// <summary>Copies the contents of this object to the target object, using the specified copy options.</summary>
        public void CopyTo(FactorRateTable target, FactorRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<FactorRateTable, FactorRateTableCopyOptions>.CopyTo(FactorRateTable target, FactorRateTableCopyOptions options)
        {
            // This does nothing when neither content nor elements are requested.
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                // Delete the expendable elements.
                if (options.Elements)
                    target.Elements.Delete(targetElement =>
                    {
                        // Target elements are kept only if the same factor exists in the source
                        // and passes the filter. The others are deleted before the content import.
                        var element = this.Elements.Find(targetElement.Factor);
                        return element == null || (options.ElementFilter != null && !options.ElementFilter(element));
                    });
                else
                    target.Elements.DeleteAll();

                target.ImportContent(this.ExportContent(), CoreDataFlags.None);
            }

            if (options.Elements)
            {
                IEnumerable<FactorRateTableElement> itemsToCopy = this.Elements.ItemsToCopy();

                if (options.ElementFilter != null)
                    itemsToCopy = itemsToCopy.Where(options.ElementFilter);

                foreach (var element in itemsToCopy)
                {
                    // Copy the element settings to the target element, creating a new one if needed.
                    var targetElement = target.Elements.Find(element.Factor);

                    // An existing element is edited in place and a missing one is added. Any copy
                    // failure cancels that element's edit and rethrows, and elements already
                    // copied stay committed.
                    if (targetElement == null)
                        targetElement = target.Elements.AddNew();
                    else
                        targetElement.BeginEdit();
                    try
                    {
                        element.CopyTo(targetElement);
                        targetElement.EndEdit();
                    }
                    catch
                    {
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Sub-Entity Properties

        /// <summary>Gets the factor rate table element collection.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FactorRateTableElementCollection Elements { get { return this.SubEntityManager.Element.ResolveCollection(this); } }
        #endregion
    }

}
