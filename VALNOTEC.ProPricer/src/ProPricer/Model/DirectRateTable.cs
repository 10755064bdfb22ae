/*
 * Models direct rate tables and the collection that holds them. The collection tracks one current
 * table, but only in a global library. SetCurrent records a change in a transaction, and
 * UpdateCurrent then swaps the field and notifies the old and new tables. Each table keeps an
 * optional link to a band rate table in its data buffer. UpdateContent and PushContent move that
 * link to and from transfer data. A new link is checked against the rate bands that the table's
 * elements use, both locally and by a server command, and copying syncs content and elements into
 * another table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class DirectRateTableCollection 
        : ResourceRateTable<DirectRateTableCollection,DirectRateTable,DirectRateTableData,DirectRateTableDataBuffer,BOEditContext<DirectRateTableDataBuffer>,DirectRateTableElementCollection>.BMCollection, ICoreCurrentTableContainer<DirectRateTable>
    {
        /// <summary>
        /// Can still point at a deleted table, which the Current getter hides. OnDispose clears it
        /// when its table is disposed.
        /// </summary>
        internal DirectRateTable current;
        public bool SupportsCurrent()
        {
            return ParentLibrary.IsGlobal;
        }

        public DirectRateTable Current
        {
            get
            {
                DirectRateTable item = current;
                // A deleted table left in the field reads as null, so IsCurrent on it is false.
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
        /// The support check runs before the equality shortcut, so a non-global library fails even
        /// when the value does not change. Passing null clears the current table.
        /// </summary>
        internal void SetCurrent(DirectRateTable item)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureStateCondition(SupportsCurrent());

                // An unchanged value returns before the modification checks, so no lock or
                // transaction is taken.
                if (current == item)
                    return;

                EnsureCanModify();
                EnsureStateCondition(!IsEditing());

                // The lock goes in first, then an undo command holding the previous table, then
                // the server modification carrying the new id or null. The field changes only
                // after Commit returns, so a failing commit leaves the old current table in place.
                using (Transaction t = BeginTransaction())
                {
                    // PutEditLock can return null, and then no lock is pushed.
                    LockSet lockSet = PutEditLock();
                    if (lockSet != null)
                        t.Push(lockSet, true);
                    t.Push(new UndoCurrentTableCommand<DirectRateTableCollection, DirectRateTable>(this, current));
                    t.Push(new Data.Core.Modification.ChangeCurrentTable<DirectRateTable>(item == null ? null : (EntityId?)item.Id), ComponentContext);
                    t.Commit();
                }

                UpdateCurrent(item);
            }
        }

        /// <summary>
        /// Changes only the in-memory field, with no transaction. SetCurrent calls it after commit,
        /// and it is also reached through the interface. Both the previous and the new table get
        /// ItemChanged so that their IsCurrent state refreshes.
        /// </summary>
        internal void UpdateCurrent(DirectRateTable item)
        {
            if (current == item)
                return;

            DirectRateTable previous = current;
            current = item;
            if (previous != null)
                ItemChanged(previous);
            if (current != null)
                ItemChanged(current);
        }

        void ICoreCurrentTableContainer<DirectRateTable>.UpdateCurrent(DirectRateTable item)
        {
            UpdateCurrent(item);
        }

        private DirectRateTableCollection()
        {
        }
    }

    [BODescriptorType(typeof(Descriptor))]
	public sealed class DirectRateTable : BaseResourceRateTable<DirectRateTableCollection,DirectRateTable,DirectRateTableData,DirectRateTableDataBuffer,BOEditContext<DirectRateTableDataBuffer>,DirectRateTableElementCollection>.BMObject, ICurrentTable, IEditableBandRateTableProvider,ICopyProcessor<DirectRateTable, DirectRateTableCopyOptions>,ICopyable<DirectRateTable>
	{
        public bool IsCurrent
        {
            get
            {
                return parentCollection.Current == this;
            }
            // Setting the property to false clears the current table of the collection only when
            // this table is the current one.
            set
            {
                // Setting true on the table that is already current still reaches SetCurrent.
                // There the support check runs and the equality check then makes it a no-op.
                if (value || parentCollection.Current == this)
                    parentCollection.SetCurrent(value ? this : null);
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ICurrentTableContainer ICurrentTable.Container
        {
            get
            {
                return parentCollection;
            }
        }

        /// <summary>
        /// Clears the field directly, with no transaction and no ItemChanged, so the collection
        /// does not keep a disposed table.
        /// </summary>
        protected sealed override void OnDispose()
        {
            if (parentCollection.current == this)
            {
                parentCollection.current = null;
            }

            base.OnDispose();
        }

        private DirectRateTable()
        {
        }

        internal DirectRateTableManager SubEntityManager
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // The cast throws if the collection's manager is of another type.
                return (DirectRateTableManager)parentCollection.Manager;
            }
        }

        public override FolderCategory ParentFolderType
        {
            get
            {
                return FolderCategory.DirectRateTable;
            }
        }

        /// <summary>
        /// The band link is resolved by id from the library's BandRateTables only when the master
        /// flag is set. A null id clears the link, and without the flag the buffer's link is kept.
        /// </summary>
        protected override void UpdateContent(DirectRateTableData source)
        {
            base.UpdateContent(source);
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.BandRateTable =  source.BandRateTableId.HasValue ? ParentLibrary.BandRateTables.Resolve(source.BandRateTableId.Value) : null;
            }
        }

        /// <summary>
        /// Mirrors UpdateContent, writing the link's id only for master data.
        /// </summary>
        protected override void PushContent(DirectRateTableData target)
        {
            base.PushContent(target);
            // A missing link writes null into BandRateTableId.
            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.BandRateTableId = dataBuffer.BandRateTable == null ? null : (EntityId?)dataBuffer.BandRateTable.Id;
            }
        }

        /// <summary>
        /// The band link is compared by reference on top of the base master-data comparison.
        /// </summary>
        protected sealed override bool MasterDataEquals(DirectRateTableDataBuffer x, DirectRateTableDataBuffer y)
        {
            return base.MasterDataEquals(x, y)
                && x.BandRateTable == y.BandRateTable;
        }

        /// <summary>
        /// The getter returns null whenever the data model lacks rate band support, whatever the
        /// buffer holds. The setter goes through the shared descriptor, whose EnsureValidValue and
        /// CoreSetValue are defined below.
        /// </summary>
        public BandRateTable BandRateTable
        {
            get
            {
                if (!DataModel.SupportsRateBand)
                    return null;
                return Properties.BandRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.BandRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// With no band link this returns false without touching the elements. Otherwise it stops
        /// at the first element that has a rate band.
        /// </summary>
        public bool IsUsingRateBands()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                if (dataBuffer.BandRateTable != null)
                {
                    // The property read comes before iterating the elements field, and the state
                    // check fails if no collection is available.
                    EnsureStateCondition(Elements != null);
                    using (var e = elements.GetInternalIterator().GetEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            if (e.Current.DataBuffer.RateBand != null)
                                return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Collects the rate band of each element into a buffer. It returns an empty buffer when
        /// the table has no band link.
        /// </summary>
        public SetBuffer<RateBand> GetUsedRateBands()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                SetBuffer<RateBand> result = new SetBuffer<RateBand>(0);
                if (dataBuffer.BandRateTable != null)
                {
                    /* force update */
                    EnsureStateCondition(Elements != null);
                    foreach (DirectRateTableElement e in elements.GetInternalIterator())
                    {
                        RateBand rateBand = e.DataBuffer.RateBand;
                        if (rateBand != null)
                            result.Put(rateBand);
                    }
                }
                return result;
            }
        }

        public void CopyTo(DirectRateTable target)
        {
            this.DoCopyTo(target, DirectRateTableCopyOptions.Default);
        }

        public void CopyTo(DirectRateTable target, DirectRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing when both Content and Elements are off. Example: the source has elements
        /// for resources A and B, the target has B and C, and the filter rejects B. With both flags
        /// on, the delete pass removes C (no source element) and B (filtered out), and the copy
        /// pass then adds only A. With Elements alone there is no delete pass, only add-or-update.
        /// </summary>
        void ICopyProcessor<DirectRateTable, DirectRateTableCopyOptions>.CopyTo(DirectRateTable target, DirectRateTableCopyOptions options)
        {
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                this.EnsureSameComponentContext(target);

                if (options.Elements)
                {
                    // Deletes each target element whose resource has no source element, or whose
                    // source element fails the filter.
                    target.Elements.Delete(targetElement =>
                    {
                        DirectRateTableElement element = Elements.Find(targetElement.Resource);
                        return element == null || options.ElementFilter != null && !options.ElementFilter(element);
                    });
                }
                else
                {
                    // With content copied but not elements, the target ends up with no elements.
                    target.Elements.DeleteAll();
                }

                DirectRateTableData data = ExportContent();
                // OriginalName is cleared before import so it is not carried to the target. The
                // import uses no data flags.
                data.OriginalName = null;
                target.ImportContent(data, CoreDataFlags.None);
            }

            if (options.Elements)
            {
                IEnumerable<DirectRateTableElement> query = this.Elements.ItemsToCopy();
                if (options.ElementFilter != null)
                    query = query.Where(options.ElementFilter);

                foreach (var element in query)
                {
                    // Matches target elements by resource. Both AddNew and BeginEdit leave the
                    // copy in an edit, so EndEdit and CancelEdit apply either way.
                    DirectRateTableElement copy = target.Elements.Find(element.Resource);
                    if (copy == null)
                        copy = target.Elements.AddNew(null);
                    else
                        copy.BeginEdit(null);

                    try
                    {
                        element.CopyTo(copy);
                        copy.EndEdit(null);
                    }
                    catch
                    {
                        copy.CancelEdit(null);
                        throw;
                    }
                }
            }
        }

        protected override DirectRateTableElementCollection ResolveElements()
        {
            // Elements come from the element sub-manager of this table's manager.
            return SubEntityManager.Element.ResolveCollection(this);
        }

        /// <summary>
        /// Maps the BandRateTable property id to the shared descriptor and leaves every other id to
        /// the base descriptor.
        /// </summary>
        private sealed class Descriptor : BaseResourceRateTable.Descriptor
        {
            private Descriptor()
            {
            }

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.BandRateTable)
                    return Properties.BandRateTableProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new sealed class Properties : BaseResourceRateTable<DirectRateTableCollection,DirectRateTable,DirectRateTableData,DirectRateTableDataBuffer,BOEditContext<DirectRateTableDataBuffer>,DirectRateTableElementCollection>.BMObject.Properties
        {
            private Properties()
            {
            }

            public sealed class BandRateTableProperty : BOReferencePropertyDescriptor<DirectRateTable, BandRateTable>
            {
                /// <summary>
                /// One instance serves every table, so the descriptor holds no per-table state.
                /// </summary>
                private static readonly BandRateTableProperty sharedDescriptor = new BandRateTableProperty();

                private BandRateTableProperty() : base(PropertyIds.BandRateTable) { }
                public static BandRateTableProperty GetDescriptor() { return sharedDescriptor; }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    // The property counts as undefined when rate bands are unsupported, which
                    // matches the getter returning null.
                    return !DataModel.SupportsRateBand;
                }

                /// <summary>
                /// When the table has no band link yet, any value is accepted with no local or
                /// server check. Otherwise every element with a rate band must find that band in
                /// the new table. A persistent element must also be able to take the new band's
                /// currency and rate type, and the server must approve the change for a persistent
                /// table.
                /// </summary>
                protected override void EnsureValidValue(DirectRateTable component, BOPropertyValue<BandRateTable> value)
                {
                    base.EnsureValidValue(component, value);
                    if (component.dataBuffer.BandRateTable == null)
                        return;

                    BandRateTable bandRateTable = value.Value;
                    // Stays true until the first element with a rate band. The null check and the
                    // opening of the new table therefore run once, and only when some element uses
                    // a band.
                    bool bandRateExists = true;
                    using (var open = new OpenScope())
                    {
                        foreach (DirectRateTableElement e in component.Elements.GetInternalIterator())
                        {
                            RateBand rateBand = e.DataBuffer.RateBand;
                            if (rateBand != null)
                            {
                                if (bandRateExists)
                                {
                                    bandRateExists = false;
                                    if (bandRateTable == null)
                                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotClearBandRateTable);
                                    open.Open(bandRateTable);
                                }
                                BandRateTableElement bandRateTableElement = bandRateTable.Elements.Find(rateBand);
                                if (bandRateTableElement == null)
                                    throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BandRateTableNotEquivalent); ;

                                if (e.IsPersistent())
                                {
                                    Currency bandRateTableCurrency = bandRateTableElement.RateCurrency;
                                    if (bandRateTableCurrency != e.RateCurrency)
                                    {
                                        // A differing non-null currency needs a multi-currency
                                        // table and an element that can switch to it. A null
                                        // currency needs an element that can switch to the cost
                                        // rate type.
                                        if (bandRateTableCurrency != null && (!component.dataBuffer.MultiCurrency || !General.ResourceRateTableElement.CanSwitchToCurrency(e, bandRateTableCurrency)) ||
                                            bandRateTableCurrency == null && !General.ResourceRateTableElement.CanSwitchToRateTypeCost(e))
                                        {
                                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BandRateTableNotEquivalent); ;
                                        }
                                    }
                                    // An element with a calendar needs a band priced in hours.
                                    if (e.DataBuffer.Calendar != null && bandRateTableElement.RateType != RateType.Hours)
                                    {
                                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BandRateTableNotEquivalent); ;
                                    }
                                }
                            }
                        }
                    }

                    // A table that is not yet persistent skips the server check.
                    if (!component.IsPersistent())
                        return;

                    // The server gets the table id and the new id, or null when clearing. A false
                    // result throws CannotClearBandRateTable for an empty value and
                    // BandRateTableNotEquivalent otherwise.
                    EntityId? cbandRateTableId = value.IsEmpty ? null : (EntityId?)bandRateTable.Id;
                    CanChangeDirectRateTableBandRateTable canChangeDirectRateTableBandRateTable = new CanChangeDirectRateTableBandRateTable(component.Id, cbandRateTableId);
                    if (!component.DataManager.ExecuteServerCommand(canChangeDirectRateTableBandRateTable).Value)
                    {
                        if (value.IsEmpty)
                        {
                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotClearBandRateTable);
                        }
                        else
                        {
                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BandRateTableNotEquivalent);
                        }
                    }
                }

                /// <summary>
                /// Reads and writes the buffer directly. All checks live in EnsureValidValue.
                /// </summary>
                protected override BOPropertyValue<BandRateTable> CoreGetValue(DirectRateTable component)
                {
                    return component.dataBuffer.BandRateTable;
                }

                protected override void CoreSetValue(DirectRateTable component, BOPropertyValue<BandRateTable> value)
                {
                    component.dataBuffer.BandRateTable =  value.Value;
                }
            }

		}
	}
}
