/*
 * Defines a generic base for an entity that links one Resource to a rate table parent, which must
 * implement IResourceRateTable. The nested collection keeps a Resource-keyed index alongside its
 * item storage, updated on every add, remove, clear and dispose. Find and the unique-key rule both
 * search that index, and they refresh pending edits first so changes to an element's Resource are
 * seen. The nested object copies master fields and default resource fields between a data record
 * and its data buffer, each part gated by its data flag. It also tells the parent's referencing
 * resource info maps about collection changes and deletions.
 */
using VALNOTEC.ProPricer.Model.General.Rules;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    using VALNOTEC.Core;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.General;

    /// <summary>
    /// Encapsulates a Resource and TimeTable row. This is a
    /// layer between the TimeTable and Resource objects, and
    /// contains all methods and properties related to the
    /// configuration of the Resource during transition
    /// to a particular TimeTable. 
    /// 
    /// NOTE: If another developer is looking at this code
    /// as an example, they should be warned that all of the
    /// business rules are not owned in this object and that
    /// this class should be considered a modified version
    /// of Core.Model.EntityModels.ResourceRateTableElement
    /// 
    /// Object values may be synchronized with the underlying data store by calling the <see cref="BusinessEntity.Save"/> method.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public abstract class ResourceRateTableElement<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> :
        BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
        where TParent : BusinessEntity, IResourceRateTable
        where TCollection : ResourceRateTableElement<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
        where TObject : ResourceRateTableElement<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
        where TData : ResourceRateTableElementData
        where TDataBuffer : ResourceRateTableElementDataBuffer
        where TEditContext : BOEditContext<TDataBuffer>
    {

#region Constructors

        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this element
        /// base.
        /// </summary>
        internal ResourceRateTableElement()
        { }

#endregion

        /// <summary>
        /// Collection of elements under one parent table, adding a lookup from Resource to element
        /// on top of the base item storage.
        /// </summary>
        public abstract class BMCollection : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection,
            IResourceRateTableElementCollection<TObject>
        {
            /// <summary>
            /// Stays null until CoreInitializeItemStorage runs. Keys are read from each item's data
            /// buffer Resource, and each item's slot in the index is kept in its
            /// resourceIndexHandle field.
            /// </summary>
            internal BOKeyIndex<Resource, TObject> resourceIndex;

            internal BMCollection()
            {
            }

            /// <summary>
            /// The cast holds because TParent is constrained to IResourceRateTable.
            /// </summary>
            IResourceRateTable IResourceRateTableElementCollection<TObject>.Parent
            {
                get
                {
                    return (IResourceRateTable)Parent;
                }
            }

            /// <summary>
            /// Called by
            /// <see cref="BusinessObjectCollection.InitializeItemStorage"/>
            /// to create a new item storage container.
            /// </summary>
            protected override void CoreInitializeItemStorage(int capacity)
            {
                // Base storage is set up first, then a fresh index replaces any earlier one, so a
                // reinitialized collection never keeps stale entries.
                base.CoreInitializeItemStorage(capacity);

                resourceIndex = new BOKeyIndex<Resource, TObject>(ResourceIndexController.Instance);
            }

            /// <seealso cref="BusinessObjectCollection.ClearItemStorage"/>
            protected override void CoreClearItemStorage()
            {
                base.CoreClearItemStorage();

                // Emptying the index together with the storage keeps Find from returning items the
                // collection no longer holds.
                resourceIndex.Clear();
            }

            /// <seealso cref="BusinessObjectCollection.DisposeItemStorage"/>
            protected override void CoreDisposeItemStorage()
            {
                base.CoreDisposeItemStorage();

                // Disposal trims the index to zero rather than only clearing it, after the base
                // storage has been disposed.
                resourceIndex.TrimToZero();
            }

            /// <seealso cref="BusinessObjectCollection.AddItem"/>
            protected override void CoreAddItem(TObject item)
            {
                // The item goes into storage first and then into the index, keyed by whatever
                // Resource its data buffer holds at that moment; later Resource changes reach the
                // index through UpdateIndexes.
                base.CoreAddItem(item);
                resourceIndex.Add(item);
            }

            /// <seealso cref="BusinessObjectCollection.RemoveItem"/>
            protected override void CoreRemoveItem(TObject item)
            {
                // Removing from both structures keeps the index and storage in step.
                base.CoreRemoveItem(item);
                resourceIndex.Remove(item);
            }

            /// <summary>
            /// Find method for indexed search criteria 
            /// when only one value is required.
            /// </summary>
            public TObject Find(Resource resource)
            {
                // A null resource returns null at once, without opening a scope or touching the
                // index.
                if (resource == null)
                    return null;

                // The scope stays open for the whole index refresh and search.
                using (Workspace.SynchronizationScope sc = OpenAccessibleScope())
                {
                    // Ensure that indexes are valid before searching
                    if (IsEditing())
                        EditManager.UpdateIndexes(this);

                    // Returns the first item FindAll yields. If duplicates exist because the
                    // unique-key rule has not yet rejected them, any one of them may come back.
                    foreach (TObject item in resourceIndex.FindAll(resource))
                        return item;

                    // No element references this resource.
                    return null;
                }
            }

            protected override void OnChanged(CoreCollectionChangedEventArgs e)
            {
                // The collection and the event args travel as a tuple, and the lambda uses only
                // its own parameters, so no closure over this is created. Each referencing map's
                // OnChanged receives that collection and those args, and all of this happens
                // before the base handling runs.
                this.Parent.NotifyReferencingResourceInfoMaps((this, e), (target, args) => target.OnChanged(args.Item1, args.Item2));

                base.OnChanged(e);
            }

            /// <summary>
            /// Stateless adapter that tells the index how to read an item's key, compare keys, and
            /// store its per-item handle on the item itself.
            /// </summary>
            private sealed class ResourceIndexController : IBOKeyIndexController<Resource, TObject>
            {
                private ResourceIndexController()
                { }

                public BOKeyIndex<Resource, TObject>.Handle GetHandle(TObject item)
                {
                    return item.resourceIndexHandle;
                }

                public void SetHandle(TObject item, BOKeyIndex<Resource, TObject>.Handle value)
                {
                    item.resourceIndexHandle = value;
                }

                public Resource GetKey(TObject item)
                {
                    // An item with no data buffer is indexed under a null key.
                    if (item.DataBuffer == null) return null;

                    return item.DataBuffer.Resource;
                }

                public int GetHashCode(Resource key)
                {
                    // A null key hashes to 0, which agrees with Equals treating two nulls as
                    // equal.
                    if (key == null) return default(int);

                    return key.GetHashCode();
                }

                public bool Equals(Resource x, Resource y)
                {
                    // We know our keys are references, they can't be null.
                    // Reference equality is enough
                    return x == y;
                }

                /// <summary>
                /// Being a static field in a nested class of a generic type, one instance exists
                /// per constructed TObject type and is shared by every collection of that type.
                /// </summary>
                public static readonly ResourceIndexController Instance = new ResourceIndexController();
            }
        }

        /// <summary>
        /// Represents a <see cref="ResourceRateTableElement"/> object.
        /// </summary>
        /// <threadsafety static="true" instance="false"/>
        [BOBaseModelType(typeof(BOBaseModel.Element))]
        public abstract class BMObject : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject, ICoreResourceRateTableElement, IResourceRateTableElement, IResourceInfoValue
        {
            #region Fields

            /// <summary>
            /// Created lazily by the DefaultResourceFields getter and reused after that.
            /// </summary>
            private ResourceRateTableElement.DefaultResourceFieldCollection defaultResourceFields;

            /// <summary>
            /// Written and read only by the index through ResourceIndexController; this class does
            /// not use it directly.
            /// </summary>
            internal BOKeyIndex<Resource, TObject>.Handle resourceIndexHandle;

            #endregion

            #region Constructors

            internal BMObject()
            { }

            #endregion

            #region ICoreComponent Support

            /// <summary>
            /// Enforces that no two elements in one collection share a Resource. The index is
            /// refreshed first so uncommitted edits count. Example: A and B both reference resource
            /// R; validating A makes FindAll(R) yield A and B, B is not A, so the error is set and
            /// false is returned. If only A holds R, true is returned.
            /// </summary>
            internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
            {
                // Ensure that indexes are valid before searching
                this.EditManager.UpdateIndexes(this.parentCollection);

                foreach (TObject child in this.parentCollection.resourceIndex.FindAll(this.dataBuffer.Resource))
                {
                    if (!ReferenceEquals(child, this))
                    {
                        sender.SetErrorInfo(this, ref errorInfo);
                        return false;
                    }
                }
                return true;
            }

            internal override void UpdateIndexes()
            {
                // Base class must happen 1st!
                base.UpdateIndexes();
                // Runs after the base update, as its comment requires, and re-keys this element
                // under its current Resource. The cast to TObject matches the collection's item
                // type.
                this.parentCollection.resourceIndex.Update((TObject)this);
            }

            #endregion

            #region BusinessEntity Members

            protected sealed override string GetComponentTitle()
            {
                // The title is taken from the Resource through GetNameOrDefault.
                return this.Resource.GetNameOrDefault();

            }

            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();

                // Set after base.OnInitializeNew, so a new element starts with BTLPosition -1.
                this.dataBuffer.BTLPosition = -1;
            }

            protected override void UpdateContent(TData source)
            {
                // Master fields are loaded only when the record carries master data. Ids are
                // resolved to objects: currencies from the workspace, everything else from the
                // parent library. A missing optional id becomes a null reference, while ResourceId
                // is always resolved.
                if (source.dataFlags[CoreDataFlags.Master])
                {
                    this.dataBuffer.Resource = this.ParentLibrary.Resources.Resolve(source.ResourceId);
                    this.dataBuffer.ResourceClass = source.ResourceClassId.HasValue ? this.ParentLibrary.ResourceClasses.Resolve(source.ResourceClassId.Value) : null;
                    this.dataBuffer.BurdenPool = source.BurdenPoolId.HasValue ? this.ParentLibrary.BurdenPools.Resolve(source.BurdenPoolId.Value) : null;
                    this.dataBuffer.BTLPosition = source.BTLPosition;
                    this.dataBuffer.RateType = source.RateType;
                    this.dataBuffer.Currency = source.CurrencyId.HasValue ? this.ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
                    this.dataBuffer.Calendar = source.CalendarId.HasValue ? this.ParentLibrary.AccountingCalendars.Resolve(source.CalendarId.Value) : null;
                    // The stored date is reduced to a month-sized TimeFrame.
                    this.dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Month);
                }
                
                // Will be processed if a member value is partially updated
                // We will have the flag to determine if this is up-to-date
                this.dataBuffer.DefaultResourceFields.UpdateContent(source.DefaultResourceFields.Data, source.DataFlags);
            }

            protected override void PushContent(TData target)
            {
                if (target.dataFlags[CoreDataFlags.Master])
                {
                    // Resource.Id is read without a null check, so Resource must be set whenever
                    // master data is pushed; the optional references go through SafeGetId instead.
                    target.ResourceId = this.dataBuffer.Resource.Id;
                    target.ResourceClassId = SafeGetId(this.dataBuffer.ResourceClass);
                    target.BurdenPoolId = SafeGetId(this.dataBuffer.BurdenPool);
                    target.BTLPosition = this.dataBuffer.BTLPosition;
                    target.RateType = this.dataBuffer.RateType;
                    target.CurrencyId = SafeGetId(this.dataBuffer.Currency);
                    target.CalendarId = SafeGetId(this.dataBuffer.Calendar);
                    target.EffectiveDate = (DateTime?)this.dataBuffer.EffectiveDate;
                }

                // Will be processed if a member value is partially updated
                // We will have the flag to determine if this is up-to-date
                this.dataBuffer.DefaultResourceFields.PushContent(ref target.DefaultResourceFields.Data, target.DataFlags);
            }

            protected override void UpdateModificationFlags()
            {
                // Master data and default resource field data are compared with the original
                // buffer separately, so each part's modification flag reflects only its own
                // changes. MasterDataEquals is virtual, so derived types can change what counts as
                // a master change.
                this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));

                this.editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !DefaultResourceFieldDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
            }


            private static bool DefaultResourceFieldDataEquals(TDataBuffer x, TDataBuffer y)
            {
                // Compares the two buffers' default resource field collections with their own
                // Equals.
                return x.DefaultResourceFields.Equals(y.DefaultResourceFields);
            }
            protected override void OnDelete(Transaction transaction)
            {
                // Referencing maps are told before the base delete runs, and they get both this
                // element and the transaction so their handling can take place in the same
                // transaction.
                this.Parent.NotifyReferencingResourceInfoMaps((this, transaction), (target, args) =>
                {
                    target.OnDeleting(args.Item1, args.Item2);
                });

                base.OnDelete(transaction);
            }

            protected override BusinessObject GetAccessTagSetProvider()
            {
                // Access tags come from the referenced Resource; with no data buffer there is no
                // provider.
                TDataBuffer db = this.dataBuffer;
                return db != null ? db.Resource : null;
            }
            #endregion

            #region Type-specific Members

            /// <summary>
            /// Hook for derived types; the base version returns the stored RateType, and
            /// ActualRateType and IRateTypeProvider.RateType read through it.
            /// </summary>
            protected virtual RateType GetActualRateType()
            {
                return this.RateType;
            }

            /// <summary>
            /// Hook for derived types; the base version returns the stored EffectiveDate, and
            /// IEffectiveDateProvider.EffectiveDate reads through it.
            /// </summary>
            protected virtual TimeFrame? GetActualEffectiveDate()
            {
                return this.EffectiveDate;
            }

            protected virtual bool MasterDataEquals(TDataBuffer x, TDataBuffer y)
            {
                return ResourceRateTableElementDataBuffer.Equals(x, y);
            }

            protected override BOValidationRule[] GetValidationRules()
            {
                // Rules come from the shared ResourceRateTableElement<TObject>.Rules set rather
                // than being built per instance.
                return ResourceRateTableElement<TObject>.Rules.GetRules();
            }

            /// <summary>
            /// Gets or sets the <see cref="Resource"/>.
            /// </summary>
            /// <value>The Resource.</value>
            public Resource Resource
            {
                // Values go through property descriptors, not straight to the data buffer.
                // Resource, ResourceClass, BurdenPool and Calendar use the non-generic descriptor
                // set; BTLPosition, RateType, Currency and EffectiveDate use the TObject set and
                // cast this to TObject.
                get { return ResourceRateTableElement.Properties.ResourceProperty.GetDescriptor().GetValue(this); }
                set { ResourceRateTableElement.Properties.ResourceProperty.GetDescriptor().SetValue(this, value); }
            }

            public ResourceClass ResourceClass
            {
                get { return ResourceRateTableElement.Properties.ResourceClassProperty.GetDescriptor().GetValue(this); }
                set { ResourceRateTableElement.Properties.ResourceClassProperty.GetDescriptor().SetValue(this, value); }
            }

            public ResourceClass ActualResourceClass
            {
                // Reads the descriptor's actual property value rather than the plain value;
                // IResourceClassProvider exposes this one.
                get { return ResourceRateTableElement.Properties.ResourceClassProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
            }

            /// <summary>
            /// Gets or Sets the <see cref="BurdenPool"/>.
            /// </summary>
            public BurdenPool BurdenPool
            {
                get { return ResourceRateTableElement.Properties.BurdenPoolProperty.GetDescriptor().GetValue(this); }
                set { ResourceRateTableElement.Properties.BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
            }

            /// <summary>
            /// Gets or sets the BTLPosition.
            /// </summary>
            /// <value>A value indicating the BTLPosition.</value>
            public short BTLPosition
            {
                get { return ResourceRateTableElement<TObject>.Properties.BTLPositionProperty.GetDescriptor().GetValue((TObject)this); }
                set { ResourceRateTableElement<TObject>.Properties.BTLPositionProperty.GetDescriptor().SetValue((TObject)this, value); }
            }

            /// <summary>
            /// Gets or sets the <see cref="RateType"/>.
            /// </summary>
            public RateType RateType
            {
                get { return ResourceRateTableElement<TObject>.Properties.RateTypeProperty.GetDescriptor().GetValue((TObject)this); }
                set { ResourceRateTableElement<TObject>.Properties.RateTypeProperty.GetDescriptor().SetValue((TObject)this, value); }
            }

            private RateType ActualRateType
            {
                get { return this.GetActualRateType(); }
            }

            /// <summary>
            /// Gets or sets the <see cref="Currency"/>.
            /// </summary>
            public Currency Currency
            {
                get
                {
                    // The getter returns the descriptor's actual value while the setter writes the
                    // plain value, so reading after a set may not return what was assigned.
                    return ResourceRateTableElement<TObject>.Properties.CurrencyProperty.GetDescriptor().GetActualValue((TObject)this);
                }
                set { ResourceRateTableElement<TObject>.Properties.CurrencyProperty.GetDescriptor().SetValue((TObject)this, value); }
            }

            public Currency RateCurrency
            {
                get
                {
                    using (Core.Extensions.OpenSynchronizationScope(this))
                    {
                        // RateCurrency holds Currency only for cost rates, and DefaultCurrency
                        // holds it only otherwise. Example: with currency C and a cost rate type,
                        // RateCurrency is C and DefaultCurrency is null; with a non-cost rate type
                        // it is the reverse.
                        return ActualRateType.IsCostRate() ? this.Currency : null;
                    }
                }
            }

            public Currency DefaultCurrency
            {
                get
                {
                    using (Core.Extensions.OpenSynchronizationScope(this))
                    {
                        return ActualRateType.IsCostRate() ? null : this.Currency;
                    }
                }
            }

            /// <summary>
            /// Gets or sets the <see cref="AccountingCalendar"/>.
            /// </summary>
            public AccountingCalendar Calendar
            {
                get
                {
                    // When the data model has no accounting calendar support, the getter returns
                    // null even if a calendar is stored; the setter is not gated.
                    if (!DataModel.SupportsAccountingCalendar) return null;

                    return ResourceRateTableElement.Properties.CalendarProperty.GetDescriptor().GetValue(this);
                }
                set { ResourceRateTableElement.Properties.CalendarProperty.GetDescriptor().SetValue(this, value); }
            }

            public AccountingCalendar ActualCalendar
            {
                get
                {
                    if (!DataModel.SupportsAccountingCalendar) return null;

                    return ResourceRateTableElement.Properties.CalendarProperty.GetDescriptor().GetActualPropertyValue(this).Value;
                }
            }

            public TimeFrame? EffectiveDate
            {
                get { return ResourceRateTableElement<TObject>.Properties.EffectiveDateProperty.GetDescriptor().GetNullableValue((TObject)this); }
                set { ResourceRateTableElement<TObject>.Properties.EffectiveDateProperty.GetDescriptor().SetNullableValue((TObject)this, value); }
            }

            public IResourceFieldCollection<IResourceRateTableElement> DefaultResourceFields
            {
                get
                {
                    // Resource field data is loaded before the wrapper is built, and the same
                    // wrapper object is returned on later calls.
                    using (OpenAccessibleScope())
                    {
                        EnsureDataIsAvailable(CoreDataFlags.ResourceFields);
                        return defaultResourceFields ??
                            (defaultResourceFields = new ResourceRateTableElement.DefaultResourceFieldCollection(this));
                    }
                }
            }

            /// <summary>
            /// Gets the <see cref="Rate"/> at the specified period.
            /// </summary>
            /// <param name="period">The period.</param>
            /// <returns></returns>
            public Rate GetRate(TimeFrame period)
            {
                // The public entry opens an accessible scope around the calculation; the explicit
                // interface version below calls InternalGetRate without opening one.
                using (OpenAccessibleScope())
                {
                    return InternalGetRate(period);
                }
            }

            Rate ICoreResourceRateTableElement.GetRate(TimeFrame period)
            {
                return InternalGetRate(period);
            }

            /// <summary>
            /// Derived types compute the rate for the period.
            /// </summary>
            internal abstract Rate InternalGetRate(TimeFrame period);

            public IResourceFieldStandardValue GetDefaultResourceFieldValue(int index)
            {
                // The index picks which default resource field descriptor to use, and the actual
                // value is returned, not the plain stored one.
                return ResourceRateTableElement.Properties.DefaultResourceFieldProperty.GetDescriptor(index).GetActualPropertyValue(this).Value;
            }
            #endregion
            #region IResourceRateTableElement Members

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            IResourceRateTable IResourceRateTableElement.Parent
            {
                get { return (IResourceRateTable)this.Parent; }
            }

            /// <summary>
            /// Interface consumers see the actual calendar, so they get null whenever accounting
            /// calendars are unsupported.
            /// </summary>
            AccountingCalendar IResourceRateTableElement.Calendar
            {
                get { return this.ActualCalendar; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            IResourceRateTableElementCollection<IResourceRateTableElement> IResourceRateTableElement.ParentCollection
            {
                get { return (IResourceRateTableElementCollection<IResourceRateTableElement>)this.parentCollection; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            RateType IRateTypeProvider.RateType
            {
                // Routed through GetActualRateType, so overrides in derived types apply here.
                get { return this.ActualRateType; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            TimeFrame? IEffectiveDateProvider.EffectiveDate
            {
                get 
                {
                    using (Core.Extensions.OpenSynchronizationScope(this))
                    {
                        // Read inside a synchronization scope through the overridable
                        // GetActualEffectiveDate.
                        return this.GetActualEffectiveDate();
                    }
                }
            }

            ResourceClass IResourceClassProvider.ResourceClass
            {
                get { return this.ActualResourceClass; }
            }

            string IDescriptionProvider.Description
            {
                get { return this.Description; }
            }

            #endregion
            #region IResourceInfoValue Members

            /// <summary>
            /// Value, TextValue and Text all return the Resource's name, which is null when no
            /// Resource is set; NumericValue throws NotSupportedException.
            /// </summary>
            object IResourceInfoValue.Value
            {
                get { return this.Name; }
            }

            string IResourceInfoValue.TextValue
            {
                get { return this.Name; }
            }

            double IResourceInfoValue.NumericValue
            {
                get { throw new NotSupportedException(); }
            }

            string IResourceInfoValue.Text
            {
                get { return this.Name; }
            }

            private string Name
            {
                get { return this.Resource?.Name; }
            }

            private string Description
            {
                get { return this.Resource?.Description; }
            }
            #endregion
            private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
            {
                // The algorithm change maps the old BTL position to a new one. Only a real change
                // writes the buffer and reports this object: position 3 mapped to 5 stores 5 and
                // adds this object, while 3 mapped to 3 changes nothing.
                int btlPosition = context.Info.GetNewBTLPosition(this.dataBuffer.BTLPosition);
                if (this.dataBuffer.BTLPosition != btlPosition)
                {
                    this.dataBuffer.BTLPosition = (short)btlPosition;
                    context.AddChangedObject(this);
                }
            }

            protected override string CoreDebugDisplay()
            {
                // Shows "(none)" instead of failing when no Resource is set.
                string resourceName = this.dataBuffer.Resource != null ? this.dataBuffer.Resource.Name : "(none)";
                return "Resource: \"" + resourceName + "\" " + DebugDisplay_State();
            }

            /// <summary>
            /// These nested abstract bases with internal or protected constructors bind BMObject to
            /// the matching ResourceRateTableElement&lt;TObject&gt; flag, descriptor, rule and
            /// property types.
            /// </summary>
            internal abstract class DataFlags : ResourceRateTableElement.DataFlags
            {
                internal DataFlags()
                { }
            }

            internal abstract class Descriptor : ResourceRateTableElement<TObject>.Descriptor
            {
                protected Descriptor()
                { }
            }

            /// <summary>
            /// Represents the business rules for <see cref="BMObject"/>
            /// </summary>
            /// <threadsafety static="true" instance="false"/>
            public abstract class Rules : ResourceRateTableElement<TObject>.Rules
            {
                internal Rules()
                { }
            }

            /// <summary>
            /// Represents the properties of a <see cref="BMObject"/> object.
            /// </summary>
            /// <threadsafety static="true" instance="false"/>
            public abstract class Properties : ResourceRateTableElement<TObject>.Properties
            {
                internal Properties()
                { }
            }
        }
    }
}
