/*
 * Provides a generic base for typed material cost sources that belong to a material. It has three
 * parts: a manager, a collection and an entity object. The manager pulls records through the
 * material's shared cost-source manager and rejects records of another cost-source type. The
 * collection is stored in the material's shared cost-source container and hands loading, pinning,
 * load state and change notification to that container. The object copies pulled
 * MaterialCostSourceData into its dataBuffer in UpdateContent and writes it back in PushContent
 * for create and update commands. It also computes escalated unit costs, copies itself and its
 * notes to another object, and passes library currency changes on to its cost details.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    public abstract partial class MaterialCostSource<TCollection, TObject> : NamedEntity<IMaterial,
        TCollection, TObject, MaterialCostSourceData, MaterialCostSourceDataBuffer,
        BOEditContext<MaterialCostSourceDataBuffer>>
        where TCollection : MaterialCostSource<TCollection, TObject>.BMCollection
        where TObject : MaterialCostSource<TCollection, TObject>.BMObject
    {
        /// <summary>
        /// Resolved once per TObject through its entity descriptor. Both Type properties and the
        /// type check in PullItemInfo use it.
        /// </summary>
        private static MaterialCostSourceType EntityType
        { get { return MaterialCostSourceEntityDescriptor<TObject>.EntityType; } }

        internal MaterialCostSource() { }

        internal abstract class BMManager : BusinessEntity<IMaterial, TCollection, TObject, MaterialCostSourceData, MaterialCostSourceDataBuffer, BOEditContext<MaterialCostSourceDataBuffer>>.BMManager
        {
            /// <summary>
            /// Casts the base parent manager, so this manager only works under a MaterialManager;
            /// any other parent throws InvalidCastException.
            /// </summary>
            internal new MaterialManager ParentManager { get { return (MaterialManager)base.ParentManager; } }
            /// <summary>
            /// The shared cost-source manager of the material. PullItemData and PullItemInfo below
            /// both delegate to it.
            /// </summary>
            internal MaterialCostSourceManager BaseManager { get { return ParentManager.CostSource; } }
            internal sealed override bool IsModificationService { get { return false; } }
            /// <summary>
            /// Each concrete subclass picks which slot of the shared container holds its typed
            /// collection.
            /// </summary>
            protected abstract TCollection GetCollectionValue(MaterialCostSourceCollection container);
            protected abstract void SetCollectionValue(MaterialCostSourceCollection container, TCollection value);
            /// <summary>
            /// Reads the backing field rather than the CostSources property, and returns null when
            /// the material has no container yet.
            /// </summary>
            protected sealed override TCollection GetCollectionValue(IMaterial parent)
            {
                var container = ((IMaterialClass)parent).costSources;
                return container == null ? null : GetCollectionValue(container);
            }

            protected sealed override void SetCollectionValue(IMaterial parent, TCollection value)
            {
                // A non-null collection is stored through the CostSources property. Clearing with
                // null uses the backing field instead and does nothing when that field is null.
                var container = value != null ? parent.CostSources
                    : ((IMaterialClass)parent).costSources;
                if (container != null)
                    SetCollectionValue(container, value);
            }

            /// <summary>
            /// Loading is a no-op here, so this manager never fills the collection itself.
            /// </summary>
            internal sealed override void LoadCollection(TCollection target) { }
            internal sealed override MaterialCostSourceData PullItemData(EntityId id, CoreDataFlags flags)
            { return BaseManager.PullItemData(id, flags); }
            /// <summary>
            /// A record of another cost-source type is reported as missing. For example, an id that
            /// belongs to a different type fails the Data.Type check and throws
            /// KeyNotFoundException, as if it did not exist.
            /// </summary>
            internal sealed override DataRecord2<MaterialCostSourceData> PullItemInfo(EntityId id, CoreDataFlags flags)
            {
                var result = BaseManager.PullItemInfo(id, flags);
                if (result.Data.Type != EntityType)
                    throw new KeyNotFoundException();
                return result;
            }
        }

        public abstract class BMCollection : NamedEntity<IMaterial,
            TCollection, TObject, MaterialCostSourceData, MaterialCostSourceDataBuffer,
            BOEditContext<MaterialCostSourceDataBuffer>>.BMCollection,
            IMaterialCostSourceCollection<TObject>
        {
            /// <summary>
            /// The internal constructor limits derivation to this assembly.
            /// </summary>
            internal BMCollection() { }

            internal new MaterialCostSource<TCollection, TObject>.BMManager Manager { get { return (MaterialCostSource<TCollection, TObject>.BMManager)base.Manager; } }
            internal IMaterialClass ParentCore { get { return (IMaterialClass)Parent; } }
            public MaterialLibrary ParentMaterialLibrary { get { return Parent.Parent; } }
            public MaterialCostSourceType Type { get { return EntityType; } }

            /// <summary>
            /// Looks the name up in nameIndex, then returns the first hit whose revision matches
            /// ignoring case. For example, revision "rev1" matches an item stored with "REV1".
            /// Returns null when there is no hit. While an edit is open, the indexes are refreshed
            /// first so that pending renames are found.
            /// </summary>
            public TObject Find(string name, string revision)
            {
                using (OpenAccessibleScope())
                {
                    if (IsEditing())
                        EditManager.UpdateIndexes(this);
                    foreach (var item in nameIndex.FindAll(name))
                        if (string.Equals(revision, item.DataBuffer.Revision, StringComparison.OrdinalIgnoreCase))
                            return item;
                    return null;
                }
            }

            /// <summary>
            /// Opening goes through the CostSources property, while closing and unpinning read the
            /// backing field directly. SafeUnpin receives that field value.
            /// </summary>
            protected sealed override CoreComponent GetOpenManager() { return Parent.CostSources; }
            protected override CoreComponent GetCloseManager() { return ParentCore.costSources; }
            protected sealed override void OnPinned() { GetOpenManager().Pin(); }
            protected sealed override void OnUnpinned() { SafeUnpin(GetCloseManager()); }

            /// <summary>
            /// Loads eagerly only when the collection is not loaded yet and the shared container
            /// cannot hold partial content.
            /// </summary>
            protected override void OnInitialize()
            {
                if (!IsLoaded() && !ParentCore.costSources.SupportsPartialContentCore())
                    Load();
            }

            /// <summary>
            /// When Loaded is asked for, the container's Loaded state replaces the base one. For
            /// example, if the base reports Loaded but the container does not, Loaded is cleared in
            /// the result. All other flags come from the base.
            /// </summary>
            internal override StateFlags GetStateFlags(StateFlags flags)
            {
                var result = base.GetStateFlags(flags);
                if ((flags & StateFlags.Loaded) != 0)
                {
                    var costSources = ParentCore.costSources;
                    if (costSources != null)
                        result = (result & ~StateFlags.Loaded)
                            | costSources.GetStateFlags(StateFlags.Loaded);
                }
                return result;
            }

            /// <summary>
            /// Content may be unloaded only if the base allows it and the container allows it too.
            /// A missing container does not block unloading.
            /// </summary>
            internal override bool CanUnloadContent()
            {
                if (!base.CanUnloadContent())
                    return false;
                var costSources = ParentCore.costSources;
                return costSources == null || costSources.CanUnloadContentCore();
            }

            /// <summary>
            /// Forwards every change to the shared container so its listeners see edits to the
            /// typed collection. This is skipped while the collection is being disposed.
            /// </summary>
            protected override void OnChanged(CoreCollectionChangedEventArgs e)
            {
                base.OnChanged(e);
                if (!StateIs(StateFlags.Disposing))
                    Parent.CostSources.ContentChanged(e);
            }

            /// <summary>
            /// New cost sources can be added only when the parent material's MakeBuy is Buy.
            /// </summary>
            protected override bool IsAddableCore() { return Parent.MakeBuy == MakeBuy.Buy; }
        }

        [BOBaseModelType(typeof(BOBaseModel.Library))]
        [BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail
            | CoreDataFlags.CustomFields)]
        [BODescriptorType(typeof(MaterialCostSource.Descriptor))]
        public abstract partial class BMObject : NamedEntity<IMaterial,
            TCollection, TObject, MaterialCostSourceData, MaterialCostSourceDataBuffer,
            BOEditContext<MaterialCostSourceDataBuffer>>.BMObject,
            IMaterialCostSourceClass, IMaterialCostSource, ILibraryCurrencyChangeTarget,
            ICopyProcessor<TObject, CopyOptions>, ICopyable<TObject>
        {
            #region Fields

            /// <summary>
            /// The child collection of cost details. OnInitializeNew creates it, UpdateContent
            /// creates or refreshes it, and it is disposed with the child content.
            /// </summary>
            private MaterialCostSourceDetailCollection costDetails;
            /// <summary>
            /// Backing field exposed by reference through IMaterialCostSourceClass.notes.
            /// </summary>
            private MaterialCostSourceNotes notes;

            #endregion

            internal BMObject() { }

            public MaterialLibrary ParentMaterialLibrary { get { return Parent.Parent; } }

            #region Rules

            /// <summary>
            /// The unique key is name plus revision, with revision compared ignoring case and this
            /// object excluded. For example, a sibling with the same name and revision "A" against
            /// this object's "a" fails the rule. Indexes are updated first so that unsaved edits
            /// count.
            /// </summary>
            internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender,
                ref BOValidationRuleError errorInfo)
            {
                EditManager.UpdateIndexes(parentCollection);
                foreach (var item in parentCollection.nameIndex.FindAll(dataBuffer.Name))
                    if (!ReferenceEquals(item, this)
                        && string.Equals(dataBuffer.Revision, item.dataBuffer.Revision, StringComparison.OrdinalIgnoreCase))
                    {
                        sender.SetErrorInfo(this, ref errorInfo);
                        return false;
                    }

                return true;
            }

            #endregion

            #region CoreComponent Members

            /// <summary>
            /// Uses Title, the formatted name and revision, as the component title.
            /// </summary>
            protected sealed override string GetComponentTitle()
            { return this.Title; }

            #endregion CoreComponent Members

            #region BusinessEntity Overrides

            /// <summary>
            /// Sets defaults for a new entity: empty name and comments, revision "0", no dates,
            /// lead time 0, no minimum buy quantity, and de-escalation enabled. It then creates an
            /// empty cost-detail collection.
            /// </summary>
            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();
                // Initialize master data
                dataBuffer.Name = string.Empty;
                dataBuffer.Revision = "0";
                dataBuffer.FromDate = null;
                dataBuffer.ToDate = null;
                dataBuffer.LeadTime = 0;
                dataBuffer.MinBuyQty = null;
                dataBuffer.Comments = string.Empty;
                dataBuffer.EscalationBaseDate = null;
                dataBuffer.EnableDeEscalation = true;
                // Initialize detail data
                ChildEntity<IMaterialCostSource, MaterialCostSourceDetailCollection,
                    MaterialCostSourceDetail, MaterialCostSourceData.CostDetail,
                    MaterialCostSourceDetailDataBuffer, BOEditContext<MaterialCostSourceDetailDataBuffer>>
                    .BMCollection.Initialize(ref costDetails, this);
            }

            /// <summary>
            /// Copies master fields only when the Master flag is set. Dates are converted to
            /// TimeFrame values, day-based for the validity dates and month-based for the
            /// escalation base date. Vendor, escalation rate and currency ids are resolved against
            /// the vendor library, the parent library's escalation table and the workspace
            /// currencies. A null id yields a null reference. Custom fields always get the source's
            /// flags. Details are created or updated only when the Detail flag is set.
            /// </summary>
            protected override void UpdateContent(MaterialCostSourceData source)
            {
                // Update master data
                if (source.GetDataFlags(CoreDataFlags.Master))
                {
                    dataBuffer.Name = source.Name;
                    dataBuffer.Revision = source.Revision;
                    dataBuffer.FromDate = source.FromDate.ToTimeFrame(TimeUnit.Day);
                    dataBuffer.ToDate = source.ToDate.ToTimeFrame(TimeUnit.Day);
                    dataBuffer.Vendor = source.VendorId != null
                        ? LibraryEntityManager.MaterialLibrary.Vendor.Resolve(source.VendorId.Value)
                        : null;
                    dataBuffer.LeadTime = source.LeadTime;
                    dataBuffer.MinBuyQty = source.MinBuyQty;
                    dataBuffer.Comments = source.Comments;
                    dataBuffer.EscalationBaseDate = source.EscalationBaseDate.ToTimeFrame(TimeUnit.Month);
                    dataBuffer.EscalationRate = source.EscalationRateId != null
                        ? ParentMaterialLibrary.EscalationRateTable.Elements.Resolve(source.EscalationRateId.Value)
                        : null;
                    dataBuffer.EnableDeEscalation = source.EnableDeEscalation;
                    dataBuffer.Currency = source.CurrencyId != null
                        ? ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value)
                        : null;
                }
                // Update custom fields
                dataBuffer.CustomFields.UpdateContent(source.CustomFields, source.DataFlags);
                // Update detail data
                if (source.GetDataFlags(CoreDataFlags.Detail))
                    ChildEntity<IMaterialCostSource, MaterialCostSourceDetailCollection,
                        MaterialCostSourceDetail, MaterialCostSourceData.CostDetail,
                        MaterialCostSourceDetailDataBuffer, BOEditContext<MaterialCostSourceDetailDataBuffer>>
                        .BMCollection.InitializeOrUpdate(ref costDetails, this, source.CostDetails);
            }

            /// <summary>
            /// Always sets Type. Master fields are copied only under the Master flag. Vendor,
            /// escalation rate and currency ids are written only when the reference is set;
            /// otherwise the target keeps whatever id it already had. Details are exported only
            /// under the Detail flag.
            /// </summary>
            protected override void PushContent(MaterialCostSourceData target)
            {
                // Initialize required fields
                target.Type = Type;
                // Push master data
                if (target.GetDataFlags(CoreDataFlags.Master))
                {
                    target.Name = dataBuffer.Name;
                    target.Revision = dataBuffer.Revision;
                    // FromDate must hold a value here; a null buffer value would throw when it is
                    // unwrapped.
                    target.FromDate = dataBuffer.FromDate.Value.Value;
                    target.ToDate = (DateTime?)dataBuffer.ToDate;
                    if (dataBuffer.Vendor != null)
                        target.VendorId = dataBuffer.Vendor.Id;
                    target.LeadTime = dataBuffer.LeadTime;
                    target.MinBuyQty = dataBuffer.MinBuyQty;
                    target.Comments = dataBuffer.Comments;
                    target.EscalationBaseDate = (DateTime?)dataBuffer.EscalationBaseDate;
                    if (dataBuffer.EscalationRate != null)
                        target.EscalationRateId = dataBuffer.EscalationRate.Id;
                    target.EnableDeEscalation = dataBuffer.EnableDeEscalation;
                    if (dataBuffer.Currency != null)
                        target.CurrencyId = dataBuffer.Currency.Id;
                }
                // Push custom fields
                dataBuffer.CustomFields.PushContent(ref target.CustomFields, target.DataFlags);
                // Push detail data
                if (target.GetDataFlags(CoreDataFlags.Detail))
                    target.CostDetails = costDetails.GetContent();
            }

            /// <summary>
            /// Compares custom field data only; master fields are compared by MasterDataEquals.
            /// </summary>
            private static bool CustomFieldDataEquals(MaterialCostSourceDataBuffer x, MaterialCostSourceDataBuffer y)
            { return x.CustomFields.DataEquals(y.CustomFields); }

            /// <summary>
            /// Recomputes only the Master and CustomFields flags, by comparing against the original
            /// buffer. The Detail flag is set in OnChildCollectionEdited instead and is not
            /// recomputed here.
            /// </summary>
            protected override void UpdateModificationFlags()
            {
                editContext.SetModificationFlags(CoreDataFlags.Master,
                    !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
                editContext.SetModificationFlags(CoreDataFlags.CustomFields,
                    !CustomFieldDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            }

            /// <summary>
            /// The create command carries the owning material's id so that the new record is
            /// attached to that material.
            /// </summary>
            internal sealed override Modification GetCreateCommand(MaterialCostSourceData data)
            { return Modification.CreateEntity<MaterialCostSource, MaterialCostSourceData>(Id, data, parentCollection.ParentEntity.Id); }

            internal sealed override Modification GetUpdateCommand(MaterialCostSourceData data)
            { return Modification.UpdateEntity<MaterialCostSource, MaterialCostSourceData>(Id, data); }

            internal sealed override Modification GetDeleteCommand()
            { return Modification.DeleteEntity<MaterialCostSource, MaterialCostSourceData>(Id); }

            /// <summary>
            /// Any edit of a child collection marks detail data as modified and invalidates
            /// validation of CostDetails before the base handling runs.
            /// </summary>
            protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
            {
                editContext.SetModificationFlags(CoreDataFlags.Detail, true);
                ValidationManager.Invalidate(PropertyIds.CostDetails);
                base.OnChildCollectionEdited(sender, e);
            }

            /// <summary>
            /// Child details are deleted within the same undo context before the base deletes the
            /// rest.
            /// </summary>
            protected override void DeleteChildContent(IUndoContext undoContext)
            {
                DeleteChildContent(costDetails, undoContext);
                base.DeleteChildContent(undoContext);
            }

            /// <summary>
            /// The cost-detail collection is disposed before the base disposes its own child
            /// content.
            /// </summary>
            protected override void DisposeChildContent()
            {
                Dispose(ref costDetails);
                base.DisposeChildContent();
            }

            #endregion

            #region Validation rule provider

            /// <summary>
            /// Every object of this type shares the rule set from MaterialCostSource.Rules.
            /// </summary>
            protected override BOValidationRule[] GetValidationRules()
            { return MaterialCostSource.Rules.GetRules(); }

            #endregion

            #region Data accessors: Master

            /// <summary>
            /// The master accessors below read and write through their property descriptors rather
            /// than through dataBuffer directly.
            /// </summary>
            public string Name { get { return MaterialCostSource.Properties.NameProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.NameProperty.GetDescriptor().SetValue(this, value); } }
            public string Revision { get { return MaterialCostSource.Properties.RevisionProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.RevisionProperty.GetDescriptor().SetValue(this, value); } }

            /// <summary>
            /// Built from Name and Revision with the NameRevisionFormat text.
            /// </summary>
            public string Title { get { return string.Format(MiscTexts.NameRevisionFormat, Name, Revision); } }
            public TimeFrame FromDate { get { return MaterialCostSource.Properties.FromDateProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.FromDateProperty.GetDescriptor().SetValue(this, value); } }
            public TimeFrame? ToDate { get { return MaterialCostSource.Properties.ToDateProperty.GetDescriptor().GetNullableValue(this); } set { MaterialCostSource.Properties.ToDateProperty.GetDescriptor().SetNullableValue(this, value); } }
            /// <summary>
            /// A day-based period spanning FromDate to ToDate.
            /// </summary>
            public TimePeriod Period { get { return new TimePeriod(TimeUnit.Day, FromDate, ToDate); } }
            public Vendor Vendor { get { return MaterialCostSource.Properties.VendorProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.VendorProperty.GetDescriptor().SetValue(this, value); } }
            public double? MinBuyQty { get { return MaterialCostSource.Properties.MinBuyQtyProperty.GetDescriptor().GetNullableValue(this); } set { MaterialCostSource.Properties.MinBuyQtyProperty.GetDescriptor().SetNullableValue(this, value); } }
            public string Comments { get { return MaterialCostSource.Properties.CommentsProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.CommentsProperty.GetDescriptor().SetValue(this, value); } }
            public TimeFrame? EscalationBaseDate { get { return MaterialCostSource.Properties.EscalationBaseDateProperty.GetDescriptor().GetNullableValue(this); } set { MaterialCostSource.Properties.EscalationBaseDateProperty.GetDescriptor().SetNullableValue(this, value); } }
            public EscalationRateTableElement EscalationRate { get { return MaterialCostSource.Properties.EscalationRateProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.EscalationRateProperty.GetDescriptor().SetValue(this, value); } }
            /// <summary>
            /// Unlike EscalationRate, this reads the descriptor's actual property value instead of
            /// the stored one.
            /// </summary>
            public EscalationRateTableElement ActualEscalationRate { get { return MaterialCostSource.Properties.EscalationRateProperty.GetDescriptor().GetActualPropertyValue(this).Value; } }
            public bool EnableDeEscalation { get { return MaterialCostSource.Properties.EnableDeEscalationProperty.GetDescriptor().GetValue(this); } set { MaterialCostSource.Properties.EnableDeEscalationProperty.GetDescriptor().SetValue(this, value); } }
            /// <summary>
            /// The getter returns the descriptor's actual value, while the setter stores a plain
            /// value, so a read may differ from what was last written.
            /// </summary>
            public Currency Currency { get { return MaterialCostSource.Properties.CurrencyProperty.GetDescriptor().GetActualValue(this); } set { MaterialCostSource.Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); } }
            /// <summary>
            /// Each read ensures custom field data is available and returns a new collection
            /// wrapper bound to this object.
            /// </summary>
            public CustomFieldCollection CustomFields
            {
                [DebuggerStepThrough]
                get
                {
                    using (this.OpenSynchronizationScope())
                    {
                        EnsureIsAccessible();
                        EnsureDataIsAvailable(CoreDataFlags.CustomFields);
                        return new CustomFieldCollection(this, CustomFieldPropertyDescriptor<MaterialCostSource.Properties.CustomFieldProperty, IMaterialCostSource>.GetSelector());
                    }
                }
            }

            /// <summary>
            /// Notes are resolved through the shared manager's Notes component using this object,
            /// not read from the notes field.
            /// </summary>
            public MaterialCostSourceNotes Notes { get { return ((MaterialCostSource<TCollection, TObject>.BMCollection)parentCollection).Manager.BaseManager.Notes.ResolveItem(this); } }

            #endregion

            #region Data accessors: Detail

            /// <summary>
            /// Ensures detail data is available before the child collection is returned.
            /// </summary>
            public MaterialCostSourceDetailCollection CostDetails
            {
                [DebuggerStepThrough]
                get
                {
                    using (this.OpenSynchronizationScope())
                    {
                        EnsureIsAccessible();
                        EnsureDataIsAvailable(CoreDataFlags.Detail);
                        return costDetails;
                    }
                }
            }

            #endregion

            #region Behavior

            /// <summary>
            /// Multiplies the base cost by the escalation factor when one exists. For example, a
            /// base of 10 with factor 1.05 gives 10.5, flagged as escalated. With no factor, the
            /// base cost is returned unflagged.
            /// </summary>
            public UnitCostInfo GetEscalatedUnitCost(TimeFrame period, double baseUnitCost)
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    var factor = GetEscalationFactorCore(period);
                    return factor != null
                        ? new UnitCostInfo(baseUnitCost * factor.Value, true)
                        : new UnitCostInfo(baseUnitCost, false);
                }
            }

            /// <summary>
            /// A missing factor is reported as 1, so callers can multiply by the result without
            /// checking for null.
            /// </summary>
            public double GetEscalationFactor(TimeFrame period)
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    var factor = GetEscalationFactorCore(period);
                    return factor != null ? factor.GetValueOrDefault() : 1;
                }
            }

            /// <summary>
            /// Both overloads cast this object to TObject and run DoCopyTo; this overload passes
            /// CopyOptions.Default.
            /// </summary>
            public void CopyTo(TObject target)
            { ((TObject)this).DoCopyTo(target, CopyOptions.Default); }

            public void CopyTo(TObject target, CopyOptions options)
            { ((TObject)this).DoCopyTo(target, options); }

            /// <summary>
            /// Does nothing unless the options ask for content. The content is exported and
            /// imported with CoreDataFlags.None. When the two objects' libraries use different
            /// escalation tables, the rate is remapped by name. If the target table is null or has
            /// no element with that name, the rate id becomes null. Notes are copied next, and a
            /// registered copy processor, if any, is notified last.
            /// </summary>
            void ICopyProcessor<TObject, CopyOptions>.CopyTo(TObject target, CopyOptions options)
            {
                if (!options.Content)
                    return;

                this.EnsureSameComponentContext(target);

                var data = ExportContent();
                var targetEscalationTable = target.ParentMaterialLibrary.EscalationRateTable;
                if (dataBuffer.EscalationRate != null && ParentMaterialLibrary.EscalationRateTable != targetEscalationTable)
                    data.EscalationRateId = targetEscalationTable?.Elements.Find(dataBuffer.EscalationRate.Name)?.Id;
                target.ImportContent(data, CoreDataFlags.None);

                // Text handling
                CopyText(this.Notes, target.Notes);

                var copyProcessor = EditClient.Current.GetService<Product.CopyProcessor>();
                copyProcessor?.OnCopy(this, target);
            }

            /// <summary>
            /// Wraps the copy in an edit on the target. Any exception cancels the edit and is
            /// rethrown, so the target is not left in edit mode.
            /// </summary>
            private static void CopyText(MaterialCostSourceNotes source, MaterialCostSourceNotes target)
            {
                target.BeginEdit();
                try
                {
                    source.CopyTo(target);
                    target.EndEdit();
                }
                catch
                {
                    target.CancelEdit();
                    throw;
                }
            }

            #endregion Behavior

            public MaterialCostSourceType Type { get { return EntityType; } }

            IMaterialCostSourceCollection<IMaterialCostSource> IMaterialCostSource.ParentCollection => ParentCollection;

            /// <summary>
            /// Returns the field by reference so that callers can assign the notes slot.
            /// </summary>
            ref MaterialCostSourceNotes IMaterialCostSourceClass.notes => ref notes;

            MaterialCostSourceDataBuffer IMaterialCostSourceClass.DataBuffer
            { get { return dataBuffer; } }

            /// <summary>
            /// A change is needed only when this source has no currency of its own and at least one
            /// cost detail reports that it needs a change.
            /// </summary>
            bool ILibraryCurrencyChangeTarget.NeedsChange()
            {
                return dataBuffer.Currency == null && this.CostDetails.items.Any(detail => ((ILibraryCurrencyChangeTarget)detail).NeedsChange());
            }

            /// <summary>
            /// Passes every detail to the operation, not only those that report a change is needed.
            /// The CostDetails property is used, so detail data is loaded first.
            /// </summary>
            void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
            {
                foreach (var detail in CostDetails.items)
                    operation.Process(detail);
            }

            protected override string CoreDebugDisplay()
            { return string.Format("Name: \"{0}\" Revision: \"{1}\" {2}", Name, Revision, DebugDisplay_State()); }

            /// <summary>
            /// The private constructor prevents instances; the class only re-exposes the base flag
            /// set under this nested name.
            /// </summary>
            internal sealed class DataFlags : MaterialCostSource.DataFlags { private DataFlags() { } }

            /// <summary>
            /// The internal constructor keeps derivation of this rule holder inside the assembly.
            /// </summary>
            public abstract class Rules : MaterialCostSource.Rules
            {
                internal Rules() { }
            }

            /// <summary>
            /// The internal constructor keeps derivation of this property holder inside the
            /// assembly.
            /// </summary>
            public abstract class Properties : MaterialCostSource.Properties
            {
                internal Properties() { }
            }
        }
    }
}
