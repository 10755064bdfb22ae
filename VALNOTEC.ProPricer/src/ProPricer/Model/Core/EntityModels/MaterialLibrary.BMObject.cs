/*
 * Material object held in a library collection; EntityType fixes whether it is a part or an
 * assembly. UpdateContent and PushContent move data between the server record and the data buffer,
 * each guarded by data flag groups (master, resource fields, custom fields, detail). Edits are
 * tracked per group by comparing the buffer with the edit context's original. Name uniqueness is
 * checked against both kinds in the library, with a server round trip when the own collection is
 * not loaded. Helpers copy content and cost sources to another object, remapping escalation rates
 * between libraries, and library currency changes rescale the unit cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
     public abstract partial class MaterialLibrary<TCollection, TObject>
    {
        #region BMObject
        [BOBaseModelType(typeof(BOBaseModel.Library))]
        [BMDefaultDataFlags(
            CoreDataFlags.Master |
            CoreDataFlags.ResourceFields |
            CoreDataFlags.AccessTags |
            CoreDataFlags.Detail |
            CoreDataFlags.CustomFields)]
        [BODescriptorType(typeof(General.Material.Descriptor))]
        public abstract class BMObject : UniqueNamedEntity<MaterialLibrary, TCollection, TObject, MaterialData, MaterialDataBuffer, BOEditContext<MaterialDataBuffer>>.BMObject, IBaseMaterial, IMaterialClass, IMaterial, ILibraryCurrencyChangeTarget, IAccessTagTarget
        {
            #region Constructors
            internal BMObject()
            {
            }
            #endregion

            #region Fields
            /// <summary>
            /// Built on the first read of ResourceFields and reused after that.
            /// </summary>
            private General.Material.ResourceFieldCollection resourceFields = null;
            /// <summary>
            /// Set up by OnInitializeNew, or by UpdateContent when detail data arrives; read by
            /// AssociatedCosts, PushContent and the cleanup overrides.
            /// </summary>
            private MaterialAssociatedCostCollection associatedCosts;
            /// <summary>
            /// Storage behind IMaterialClass.costSources; this class only holds the value, and
            /// other code assigns it.
            /// </summary>
            private MaterialCostSourceCollection costSources; 
            #endregion

            #region Properties

            internal new MaterialLibrary<TCollection, TObject>.BMManager SubEntityManager
            {
                // Reaches the manager through the owning collection, so parentCollection must be
                // set and must be the library's BMCollection type, or the cast throws.
                get { return ((MaterialLibrary<TCollection, TObject>.BMCollection)parentCollection).Manager; }
            }


            public MaterialLibrary ParentMaterialLibrary
            {
                get { return this.Parent; } 
            }
            
            public Product ParentProduct
            {
                get { return this.Parent.ParentProduct; }
            }

            #endregion

            #region Methods

            #region Virtual methods

            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();

                // New objects start with empty strings rather than nulls in their text fields.
                this.dataBuffer.Name = string.Empty;
                this.dataBuffer.Description = string.Empty;
                this.dataBuffer.PartNumber = string.Empty;
                this.dataBuffer.UnitOfMeasure = string.Empty;

                // Only parts get an explicit zero unit cost; for other kinds UnitCost is not
                // touched here.
                if (EntityType == MaterialType.Part)
                    this.dataBuffer.UnitCost = 0;

                this.dataBuffer.CostSource = string.Empty;
                this.dataBuffer.Comments = string.Empty;
                // Assemblies default to Make, and every other kind defaults to Buy.
                this.dataBuffer.MakeBuy = (EntityType != MaterialType.Assembly) ? MakeBuy.Buy : MakeBuy.Make;
                this.dataBuffer.InventoryQty = 0;
                // The yield factor starts at 1, both quantities start at 0, and no escalation rate
                // is set.
                this.dataBuffer.MfgYieldFactor = 1;
                this.dataBuffer.DestructiveEvalQty = 0;
                this.dataBuffer.EscalationRate = null;

                // A new object gets its associated-cost collection here, so AssociatedCosts and
                // PushContent have one before any detail data is loaded.
                ChildEntity<IMaterial, MaterialAssociatedCostCollection, MaterialAssociatedCost, MaterialData.AssociatedCost, MaterialAssociatedCostDataBuffer, BOEditContext<MaterialAssociatedCostDataBuffer>>.BMCollection.Initialize(ref this.associatedCosts, this);
            }

            protected override void UpdateContent(MaterialData source)
            {
                base.UpdateContent(source);

                // Master fields are copied only when the record carries them, so a record without
                // master data leaves the buffered values as they were.
                if (source.GetDataFlags(CoreDataFlags.Master))
                {
                    this.dataBuffer.Name = (string)source.Name;
                    this.dataBuffer.Description = (string)source.Description;
                    this.dataBuffer.PartNumber = source.PartNumber;
                    this.dataBuffer.UnitOfMeasure = source.UnitOfMeasure;
                    this.dataBuffer.Override = source.Override;
                    // Currency and escalation rate arrive as ids and are resolved to objects from
                    // the workspace currencies and from the parent library's escalation table; a
                    // missing id gives null.
                    this.dataBuffer.Currency = source.CurrencyId.HasValue ? ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
                    this.dataBuffer.UnitCost = source.UnitCost;
                    this.dataBuffer.CostSource = source.CostSource;
                    this.dataBuffer.Comments = source.Comments;
                    this.dataBuffer.MakeBuy = source.MakeBuy;
                    this.dataBuffer.InventoryQty = source.InventoryQty;
                    this.dataBuffer.MfgYieldFactor = source.MfgYieldFactor;
                    this.dataBuffer.DestructiveEvalQty = source.DestructiveEvalQty;
                    this.dataBuffer.EscalationRate = source.EscalationRateId.HasValue ? Parent.EscalationRateTable.Elements.Resolve(source.EscalationRateId.Value) : null;
                }

                // Resource and custom fields receive the record's flags and are called whatever
                // flags are set.
                this.dataBuffer.Resource.UpdateContent(source.Resource, source.DataFlags);
                this.dataBuffer.CustomFields.UpdateContent(source.CustomFields, source.DataFlags);

                // Associated costs are created or refreshed only when the record includes detail
                // data.
                if (source.GetDataFlags(CoreDataFlags.Detail))
                    ChildEntity<IMaterial, MaterialAssociatedCostCollection, MaterialAssociatedCost, MaterialData.AssociatedCost, MaterialAssociatedCostDataBuffer, BOEditContext<MaterialAssociatedCostDataBuffer>>.BMCollection.InitializeOrUpdate(ref this.associatedCosts, this, source.AssociatedCosts);
            }

            protected override void PushContent(MaterialData target)
            {
                base.PushContent(target);

                // The kind is written whatever flags are set, so every pushed record states
                // whether it is a part or an assembly.
                target.Type = EntityType;

                if (target.GetDataFlags(CoreDataFlags.Master))
                {
                    target.Name = this.dataBuffer.Name;
                    target.Description = this.dataBuffer.Description;
                    target.PartNumber = this.dataBuffer.PartNumber;
                    target.UnitOfMeasure = this.dataBuffer.UnitOfMeasure;
                    target.Override = this.dataBuffer.Override;

                    // Currency and unit cost are sent for every non-assembly and for assemblies
                    // with Override set. A non-overridden assembly sends neither. Example: an
                    // assembly with Override false and UnitCost 12 pushes no UnitCost.
                    if (target.Type != MaterialType.Assembly || target.Override)
                    {
                        // CurrencyId is written only when a currency is chosen; otherwise the
                        // target's value is left as it is, and the same holds for EscalationRateId
                        // below.
                        if (dataBuffer.Currency != null)
                            target.CurrencyId = dataBuffer.Currency.Id;

                        target.UnitCost = this.dataBuffer.UnitCost;
                    }

                    target.CostSource = this.dataBuffer.CostSource;
                    target.Comments = this.dataBuffer.Comments;
                    target.MakeBuy = this.dataBuffer.MakeBuy;
                    target.InventoryQty= this.dataBuffer.InventoryQty;
                    target.MfgYieldFactor = this.dataBuffer.MfgYieldFactor;
                    target.DestructiveEvalQty = this.dataBuffer.DestructiveEvalQty;

                    if (this.dataBuffer.EscalationRate != null)
                        target.EscalationRateId = dataBuffer.EscalationRate.Id;
                }

                // Resource and custom fields write into the target by ref and receive its flags.
                this.dataBuffer.Resource.PushContent(ref target.Resource, target.DataFlags);
                this.dataBuffer.CustomFields.PushContent(ref target.CustomFields, target.DataFlags);

                if (target.GetDataFlags(CoreDataFlags.Detail))
                    target.AssociatedCosts = this.associatedCosts.GetContent();
            }

            /// <summary>
            /// Compares every master field plus the resource data; it feeds only the Master
            /// modification flag.
            /// </summary>
            private static bool MasterDataEquals(MaterialDataBuffer x, MaterialDataBuffer y)
            {
                return x.Name == y.Name
                    && x.Description == y.Description
                    && x.PartNumber == y.PartNumber
                    && x.UnitOfMeasure == y.UnitOfMeasure
                    && x.Override == y.Override
                    && UnitCostEquals(x, y)
                    && x.CostSource == y.CostSource
                    && x.Comments == y.Comments
                    && x.MakeBuy == y.MakeBuy
                    && x.InventoryQty == y.InventoryQty
                    && x.MfgYieldFactor == y.MfgYieldFactor
                    && x.DestructiveEvalQty == y.DestructiveEvalQty
                    && x.EscalationRate == y.EscalationRate
                    && x.Resource.ResourceDataEquals(y.Resource);
            }

            private static bool UnitCostEquals(MaterialDataBuffer x, MaterialDataBuffer y)
            {
                // An assembly's unit cost only matters when Override is set. If the two Override
                // values differ, this returns true because MasterDataEquals already sees the
                // Override change. If neither is overridden, the cost is ignored and it returns
                // true.
                if (EntityType == MaterialType.Assembly)
                {
                    if (x.Override != y.Override) 
                        return true;
                    
                    if (!x.Override) 
                        return true;
                }

                return x.Currency == y.Currency
                    && x.UnitCost == y.UnitCost;
            }

            private static bool CustomFieldDataEquals(MaterialDataBuffer x, MaterialDataBuffer y)
            {
                return x.CustomFields.DataEquals(y.CustomFields);
            }

            private static bool ResourceFieldDataEquals(MaterialDataBuffer x, MaterialDataBuffer y)
            {
                return x.Resource.Fields.Equals(y.Resource.Fields);
            }

            protected override void UpdateModificationFlags()
            {
                // Each group's flag comes from comparing the current buffer with the edit
                // context's original copy. A group whose values match the original again gets its
                // flag set to false. The base update runs last.
                this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
                this.editContext.SetModificationFlags(CoreDataFlags.CustomFields, !CustomFieldDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
                this.editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !ResourceFieldDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
         
                base.UpdateModificationFlags();
            }

            #region BOCommand Interface Methods
            internal sealed override Modification GetCreateCommand(MaterialData data)
            {
                // Creation carries the owning library's id, taken from the collection's parent
                // entity; update and delete need only this object's id.
                return Modification.CreateEntity<General.Material, MaterialData>(Id, data, parentCollection.ParentEntity.Id);
            }

            internal sealed override Modification GetUpdateCommand(MaterialData data)
            {
                return Modification.UpdateEntity<General.Material, MaterialData>(Id, data);
            }

            internal sealed override Modification GetDeleteCommand()
            {
                return Modification.DeleteEntity<General.Material, MaterialData>(Id);
            } 
            #endregion

            protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
            {
                // Edits in the associated-cost collection mark this material's detail data as
                // modified.
                if (sender == associatedCosts)
                {
                    this.editContext.SetModificationFlags(CoreDataFlags.Detail, true);
                }

                base.OnChildCollectionEdited(sender, e);
            }

            protected override void DeleteChildContent(IUndoContext undoContext)
            {
                // Associated costs are deleted with the same undo context before the base class
                // removes its own child content.
                CoreComponent.DeleteChildContent(associatedCosts, undoContext);
                
                base.DeleteChildContent(undoContext);
            }

            protected override void DisposeChildContent()
            {
                CoreComponent.Dispose(ref associatedCosts);
                
                base.DisposeChildContent();
            }

            internal override void EnsureIsNotUsed()
            {
                // Usage checks are skipped entirely while a Product.CopyProcessor service is
                // registered on the current edit client.
                if (EditClient.Current.GetService<Product.CopyProcessor>() == null)
                {
                    base.EnsureIsNotUsed();
                }
            }
            
            internal override bool CanUnloadContent()
            {
                if (!base.CanUnloadContent())
                    return false;

                // Content stays loaded while the library's materials collection has cost sources
                // loaded; with no materials collection, unloading is allowed.
                var materials = this.ParentMaterialLibrary.materials;
                return materials == null || !materials.CostSourcesLoaded;
            }

            protected override bool AllowUserAccess()
            {
                // Access also requires the parent library to be accessible to the user.
                return base.AllowUserAccess() && this.Parent.IsUserAccessibleInternal();
            }

            protected override BOValidationRule[] GetValidationRules()
            {
                return General.Material.Rules.GetRules();
            }

            internal sealed override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
            {
                var name = this.dataBuffer.Name;

                // An empty name passes this rule, which judges only duplicates.
                if (TextUtils.IsNullOrEmpty(name))
                    return true;

                // The base rule checks for duplicates within this object's own kind first.
                if (!base.ValidateUniqueKeyRule(sender, ref errorInfo))
                    return false;

                // Lookup for a material of the other kind having the same name within the library
                bool duplicateMaterial
                    = (EntityType == MaterialType.Part) ? this.Parent.Materials.Assemblies.AsMaterial().Find(this.dataBuffer.Name) != null
                                                        : this.Parent.Materials.Parts.AsMaterial().Find(this.dataBuffer.Name) != null;

                // The server is asked only when no clash was found in memory, the own collection
                // is not loaded, and the name differs from the original. Without an edit context
                // the name always counts as changed. Example: renaming "Bolt" to "Nut" in an
                // unloaded collection sends IsMaterialNameDuplicate for "Nut".
                if (!duplicateMaterial && !this.parentCollection.IsLoaded())
                {
                    if (name != this.editContext?.OriginalDataBuffer?.Name)
                    {
                        duplicateMaterial = (bool)this.DataManager.ExecuteServerCommand(new ServerCommand.IsMaterialNameDuplicate(this.Parent.Id, this.Id, name));
                    }
                }

                if (duplicateMaterial)
                {
                    // Clashes found in memory and clashes reported by the server both produce the
                    // part/assembly uniqueness message with the duplicate name.
                    sender.SetErrorInfo(this, ref errorInfo
                                              , ExceptionMessage.Format(
                                                  BOExceptionMessage.UniquenessViolated_PartAssembly.Value,
                                                  name));

                    return false;
                }

                return true;
            }
            #endregion

            #region Public Interface

            public string Name
            {
                // Public properties read and write through their property descriptors rather than
                // the data buffer, so descriptor handling applies to every get and set.
                get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
                set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
            }

            public string Description
            {
                get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
                set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
            }

            public Currency Currency
            {
                get { return Properties.CurrencyProperty.GetDescriptor().GetActualValue(this); }
                set { Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); }
            }

            public double UnitCost
            {
                get { return Properties.UnitCostProperty.GetDescriptor().GetValue(this); }
                set { Properties.UnitCostProperty.GetDescriptor().SetValue(this, value); }
            }

            public string CostSource
            {
                get { return Properties.CostSourceProperty.GetDescriptor().GetValue(this); }
                set { Properties.CostSourceProperty.GetDescriptor().SetValue(this, value); }
            }

            public string Comments
            {
                get { return Properties.CommentsProperty.GetDescriptor().GetValue(this); }
                set { Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
            }

            public MakeBuy MakeBuy
            {
                get { return Properties.MakeBuyProperty.GetDescriptor().GetValue(this); }
                set { Properties.MakeBuyProperty.GetDescriptor().SetValue(this, value); }
            }

            public double InventoryQty
            {
                get { return Properties.InventoryQtyProperty.GetDescriptor().GetValue(this); }
                set { Properties.InventoryQtyProperty.GetDescriptor().SetValue(this, value); }
            }

            public double MfgYieldFactor
            {
                get { return Properties.MfgYieldFactorProperty.GetDescriptor().GetValue(this); }
                set { Properties.MfgYieldFactorProperty.GetDescriptor().SetValue(this, value); }
            }

            public double DestructiveEvalQty
            {
                get { return Properties.DestructiveEvalQtyProperty.GetDescriptor().GetValue(this); }
                set { Properties.DestructiveEvalQtyProperty.GetDescriptor().SetValue(this, value); }
            }

            public Resource Resource
            {
                get { return Properties.ResourceProperty.GetDescriptor().GetValue(this); }
                set { Properties.ResourceProperty.GetDescriptor().SetValue(this, value); }
            }

            public EscalationRateTableElement EscalationRate
            {
                get { return Properties.EscalationRateProperty.GetDescriptor().GetValue(this); }
                set { Properties.EscalationRateProperty.GetDescriptor().SetValue(this, value); }
            }

            public CustomFieldCollection CustomFields
            {
                [System.Diagnostics.DebuggerStepThrough]
                get {  
                    // Each read checks access, loads custom fields if needed and returns a new
                    // wrapper, so two reads never yield the same instance.
                    using (this.OpenSynchronizationScope())
                    {
                        this.EnsureIsAccessible();
                        
                        this.EnsureDataIsAvailable(CoreDataFlags.CustomFields);

                        return new CustomFieldCollection(this, CustomFieldPropertyDescriptor<General.Material.Properties.CustomFieldProperty, IMaterial>.GetSelector());
                    }
                }
            }
            
            public General.Material.ResourceFieldCollection ResourceFields
            {
                [System.Diagnostics.DebuggerStepThrough]
                get 
                {  
                    using (this.OpenSynchronizationScope())
                    {
                        this.EnsureIsAccessible();

                        this.EnsureDataIsAvailable(CoreDataFlags.ResourceFields);

                        // Unlike CustomFields, the resource-field wrapper is created once and
                        // cached in resourceFields.
                        if (resourceFields == null)
                            resourceFields = new General.Material.ResourceFieldCollection(this);

                        return resourceFields;
                    }
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public  MaterialAssociatedCostCollection AssociatedCosts
            {
                [System.Diagnostics.DebuggerStepThrough]
                get
                {
                    using (this.OpenSynchronizationScope())
                    {
                        this.EnsureIsAccessible();

                        // Detail data is loaded on demand before the associated-cost collection is
                        // returned.
                        this.EnsureDataIsAvailable(CoreDataFlags.Detail);

                        return this.associatedCosts;
                    }
                }
            }

            IMaterialCollection<IMaterial> IMaterial.ParentCollection
            {
                get { return (IMaterialCollection<IMaterial>)this.ParentCollection; }
            }

            Product IBaseMaterial.Product
            {
                get { return this.ParentMaterialLibrary.ParentProduct; }
            }

            MaterialType IBaseMaterial.Type
            {
                get { return EntityType; }
            }

            IResourceFieldCollection IBaseMaterial.ResourceFields
            {
                get { return this.ResourceFields; }
            }
            
            bool IBaseMaterial.HasUnitCost
            {
                // True whenever the unit cost descriptor reports a defined value for this object.
                get { return !Properties.UnitCostProperty.GetDescriptor().IsUndefined(this); }
            }

            IBaseResource IBaseMaterial.Resource
            {
                get { return Resource; }
            }

            #region IMaterialClass Interface implementation

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            MaterialCostSourceCollection IMaterialClass.costSources
            {
                get { return this.costSources; }
                set { this.costSources = value; }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public MaterialCostSourceCollection CostSources
            {
                // Resolved on every read through the cost source component of the general material
                // manager.
                get { return SubEntityManager.BaseManager.CostSource.ResolveCollection(this); }
            }

            #endregion

            #region Public Helper Methods

            protected void CopyToCore(TObject target)
            {
                // Content is exported whole; only the escalation rate id may be changed before the
                // import into the target.
                var data = this.ExportContent();
                var targetEscalationRateTable = ((MaterialLibrary<TCollection, TObject>.BMObject)target).Parent.EscalationRateTable;

                if (this.dataBuffer.EscalationRate != null)
                {
                    // When the target library uses a different escalation table, the rate is
                    // matched by name. Example: rate "Std" maps to the id of "Std" in the target
                    // table. If the target has no such element or no table, the id becomes null.
                    if (this.Parent.EscalationRateTable != targetEscalationRateTable)
                        data.EscalationRateId = targetEscalationRateTable?.Elements.Find(this.dataBuffer.EscalationRate.Name)?.Id;
                }

                target.ImportContent(data);
            }

            protected void DeleteCosts(TObject target, MaterialCopyOptions options)
            {
                // Quotes, purchase orders and other costs are handled as three separate categories
                // by the same rules.
                DeleteCostSources(target, options.QuotesInfo);
                DeleteCostSources(target, options.PurchaseOrdersInfo);
                DeleteCostSources(target, options.OtherCostsInfo);
            }

            private void DeleteCostSources<T>(TObject target, (bool IsValid, Func<T, bool> Filter, Func<MaterialCostSourceCollection, IMaterialCostSourceCollection<T>> Selector) info)
                                                where T : class, IMaterialCostSource, ICopyable<T>
            {
                // Each info tuple holds a validity flag, an optional filter, and a selector that
                // picks one category out of a cost source collection.
                var targetCostSourceCollection = info.Selector(target.CostSources);

                if (info.IsValid)
                {
                    var sourceCostSourceCollection = info.Selector(this.CostSources);

                    // A target entry is deleted when the source has no entry with the same name
                    // and revision, or when the source entry fails the filter. Example: target
                    // holds (Q1, A) and (Q2, B), source holds only (Q1, A) and it passes, so only
                    // (Q2, B) is deleted.
                    bool LocalSelector(T targetCost)
                    {
                        T sourceCost = sourceCostSourceCollection.Find(targetCost.Name, targetCost.Revision);

                        return sourceCost == null || (info.Filter != null && !info.Filter(sourceCost));
                    }

                    targetCostSourceCollection.Delete(LocalSelector);
                }
                else
                {
                    // An invalid category clears every target entry of that category.
                    targetCostSourceCollection.DeleteAll();
                }
            }

            protected void CopyCosts(TObject target, MaterialCopyOptions options)
            {
                CopyCostSources(target, options.QuotesInfo);
                CopyCostSources(target, options.PurchaseOrdersInfo);
                CopyCostSources(target, options.OtherCostsInfo);
            }

            private void CopyCostSources<T>(TObject target, (bool IsValid, Func<T, bool> Filter, Func<MaterialCostSourceCollection, IMaterialCostSourceCollection<T>> Selector) info)
                                                where T : class, IMaterialCostSource, ICopyable<T>
            {
                // When copying, an invalid category leaves the target untouched.
                if (!info.IsValid)
                    return;

                var sourceCostSourceCollection = info.Selector(this.CostSources);
                var targetCostSourceCollection = info.Selector(target.CostSources);

                // Only the items the source collection returns from ItemsToCopy are considered,
                // narrowed further when a filter is given.
                var sourceCostSources = sourceCostSourceCollection.ItemsToCopy();

                if (info.Filter != null)
                    sourceCostSources = sourceCostSources.Where(info.Filter);

                foreach (var sourceCostSource in sourceCostSources)
                {
                    // Entries are matched by name and revision: a match is edited in place, and
                    // otherwise a new entry is added.
                    var targetCostSource = targetCostSourceCollection.Find(sourceCostSource.Name, sourceCostSource.Revision);

                    if (targetCostSource == null)
                    {
                        targetCostSource = targetCostSourceCollection.AddNew();
                    }
                    else
                    {
                        targetCostSource.BeginEdit();
                    }

                    // A failure while copying or committing cancels the edit on this entry and
                    // rethrows; entries committed in earlier iterations stay copied.
                    try
                    {
                        sourceCostSource.CopyTo(targetCostSource);

                        targetCostSource.EndEdit();
                    }
                    catch
                    {
                        targetCostSource.CancelEdit();
                        
                        throw;
                    }
                }
            }
            #endregion

            #region IAccessTagTarget Interface implementation

            public AccessTagSet AccessTags
            {
                get { return this.CoreGetAccessTags(); }
            }

            public void SetAccessTags(SetBuffer<AccessTag> accessTags)
            {
                this.CoreSetAccessTags(accessTags);
            }
            #endregion

            #region ILibraryCurrencyChangeTarget Interface implementation

            bool ILibraryCurrencyChangeTarget.NeedsChange()
            {
                // A change is needed only for a non-zero unit cost with no explicit currency, and
                // for assemblies only when Override is set. Example: a part with UnitCost 5 and no
                // currency needs it; a part with UnitCost 0 does not.
                return this.dataBuffer.Currency == null
                        && this.dataBuffer.UnitCost.HasValue
                        && this.dataBuffer.UnitCost.Value != 0
                        && (EntityType != MaterialType.Assembly || this.dataBuffer.Override);
            }

            void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
            {
                // The cost is multiplied by the operation's exchange rate and rounded with
                // PPMath.Round at precision 14. Example: 10 at a rate of 1.5 becomes 15.
                // UnitCost.Value must be present, which NeedsChange checks.
                const int Precision = 14;
                this.dataBuffer.UnitCost = PPMath.Round(this.dataBuffer.UnitCost.Value * operation.GetExchangeRate(), Precision);
            }
            #endregion

            #endregion

            #endregion

            #region Nested types
            internal sealed class DataFlags : General.Material.DataFlags
            {
                /// <summary>
                /// The private constructor means this flag type cannot be instantiated from outside
                /// the class.
                /// </summary>
                private DataFlags()
                    : base()
                {}
            }

            public new abstract class Rules : General.Material.Rules
            {
                internal Rules()
                    : base()
                { }

            }

            public new abstract class Properties : General.Material.Properties
            {
                internal Properties()
                    : base()
                { }
            }
            #endregion
        }
        #endregion
    }
}
