/*
 * Defines the business objects for burden pools, burden rate tables and the elements of a rate
 * table, kept indexed by burden pool. Each object holds its state in a data buffer. UpdateContent
 * fills that buffer from a data-transfer object and PushContent writes it back. MasterDataEquals
 * compares the buffer with the edit context's original buffer to raise or clear modification
 * flags. Property reads and writes go through shared singleton descriptors, which the nested
 * Descriptor classes hand out by property id. The rate table's copy logic first reshapes the
 * target's content and elements, then merges source elements into the target, matching them by
 * burden pool.
 */
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    #region BurdenPoolLibrary

    /// <summary>
    ///     Library containing all basic information for <see cref="BurdenPool" />.
    /// </summary>
    public sealed class BurdenPoolLibrary : VALNOTEC.ProPricer.Model.Core.EntityModels.UniqueNamedEntity<Library, BurdenPoolLibrary, BurdenPool, VALNOTEC.ProPricer.Data.Core.DTO.BurdenPoolData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer>>.BMCollection
    {
        /// <summary>
        /// Private, so no code outside this class can create the collection with new.
        /// </summary>
        private BurdenPoolLibrary()
        { }
    }

    #endregion

    #region BurdenPool

    /// <summary>
    ///     Business object representing a burden pool.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(VALNOTEC.ProPricer.Model.Core.BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class BurdenPool : VALNOTEC.ProPricer.Model.Core.EntityModels.UniqueNamedEntity<Library, BurdenPoolLibrary, BurdenPool, VALNOTEC.ProPricer.Data.Core.DTO.BurdenPoolData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer>>.BMObject,
        IStandardObject,
        VALNOTEC.ProPricer.Data.IIdProvider,
        VALNOTEC.Core.IIdProvider<VALNOTEC.ProPricer.Data.EntityId>,
        IEditableNameProvider,
        INameProvider,
        IEditableDescriptionProvider,
        IDescriptionProvider,
        IAccessTagTarget,
        IAccessTagNode,
        Core.ICopyProcessor<BurdenPool, Operations.CopyOptions>,
        Operations.ICopyable<BurdenPool>
    {
        /// <summary>
        /// Private, so no code outside this class can create a burden pool with new.
        /// </summary>
        private BurdenPool()
        { }

        /// <summary>
        ///     Gets or sets the name of this instance.
        /// </summary>
        public string Name
        {
            // Reads go through the shared NameProperty descriptor, whose CoreGetValue returns the
            // buffer's Name, rather than touching the buffer directly.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            // Writes also go through the descriptor; its CoreSetValue is where dataBuffer.Name is
            // finally assigned.
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        ///     Gets or sets the description of this instance.
        /// </summary>
        public string Description
        {
            // Same route as Name, through DescriptionProperty, whose CoreGetValue and CoreSetValue
            // read and write the buffer's Description.
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        #region Instance Initialization

        protected override void OnInitializeNew()
        {
            // The standard buffer fields are set before the base class runs its own
            // initialization.
            BOStandardDataBuffer.InitializeNew(dataBuffer);
            base.OnInitializeNew();
        }

        #endregion

        #region Handling Data Contract Instances

        protected override void UpdateContent(VALNOTEC.ProPricer.Data.Core.DTO.BurdenPoolData source)
        {
            // Copies the standard fields from the DTO into the buffer, then lets the base class
            // load the rest.
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
            base.UpdateContent(source);
        }

        protected override void PushContent(VALNOTEC.ProPricer.Data.Core.DTO.BurdenPoolData target)
        {
            // The reverse of UpdateContent: standard fields go from the buffer into the DTO before
            // the base class adds its part.
            BOStandardDataBuffer.PushContent(dataBuffer, target);
            base.PushContent(target);
        }
        #endregion

        #region Handling Modifications

        /// <summary>
        /// A burden pool's master data is only what BOStandardDataBuffer.Equals compares, so
        /// nothing else in the buffer affects the Master flag.
        /// </summary>
        private static bool MasterDataEquals(VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer x, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y);
        }

        protected override void UpdateModificationFlags()
        {
            // The flag is the negation of equality with the original snapshot. Renaming a pool
            // raises Master, and renaming it back to the original value clears it again.
            editContext.SetModificationFlags(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            base.UpdateModificationFlags();
        }
        #endregion

        #region Managing Rules

        protected override BOValidationRule[] GetValidationRules()
        {
            // Returns the shared static array, so every burden pool is checked by the same two
            // rules: Name required and Name unique.
            return rules;
        }

        #endregion
        #region Managing Access Tags

        public AccessTagSet AccessTags
        {
            // Access tags are stored and managed by the base class; these members only expose
            // them.
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }
        #endregion

        #region Managing Copy Behavior

        public void CopyTo(BurdenPool target)
        {
            // Uses the default copy options; see the explicit ICopyProcessor implementation for
            // what is copied.
            this.DoCopyTo(target, Operations.CopyOptions.Default);
        }

        public void CopyTo(BurdenPool target, Operations.CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void Core.ICopyProcessor<BurdenPool, Operations.CopyOptions>.CopyTo(BurdenPool target, Operations.CopyOptions options)
        {
            // Without the Content option nothing is copied, because a burden pool has no child
            // elements to copy.
            if (!options.Content)
                return;

            // Copies by round-tripping a full DTO: this pool's content is exported and imported
            // into the target with no extra data flags.
            target.ImportContent(this.ExportContent(), VALNOTEC.ProPricer.Data.Core.CoreDataFlags.None);
            return;
        }
        #endregion

        /// <summary>
        ///     Provides extended data flags for instances of type <see cref="BurdenPool" />.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Re-exposes the core AccessTags flag, so All can be built from it.
            /// </summary>
            internal const VALNOTEC.ProPricer.Data.Core.CoreDataFlags AccessTags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.AccessTags;
            /// <summary>
            /// Hides the base All so that, for burden pools, "all data" also covers access tags and
            /// not only Master.
            /// </summary>
            internal new const VALNOTEC.ProPricer.Data.Core.CoreDataFlags All = Master | AccessTags;
        }
        /// <summary>
        /// Built once per type. Each GetDescriptor call returns a static field of its nested
        /// descriptor class, and that class initializes its own statics on first access, so the
        /// rules never receive a null descriptor.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new General.Rules.BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new General.Rules.BOUniqueNameRule(NameProperty.GetDescriptor()),
        };

        #region Descriptor

        /// <summary>
        /// Maps the Name and Description property ids to their shared descriptors; any other id is
        /// resolved by the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();
                else
                if (propertyId == PropertyIds.Description)
                    return DescriptionProperty.GetDescriptor();
                else
                    return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Name

        /// <summary>
        /// Singleton descriptor: the private constructor plus the static sharedDescriptor mean all
        /// burden pools share one instance, and per-object state lives only in the component's
        /// buffer.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<BurdenPool>
        {
            [System.Diagnostics.DebuggerStepThrough]
            public static NameProperty GetDescriptor()
            {
                return NameProperty.sharedDescriptor;
            }
            private NameProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(BurdenPool component)
            {
                // Reads straight from the component's buffer. Any wrapping into BOPropertyValue
                // comes from conversion on the buffer's field type, which this code does not show.
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(BurdenPool component, BOPropertyValue<string> value)
            {
                // Stores only the unwrapped Value in the buffer.
                component.dataBuffer.Name = value.Value;
            }

            #region Fields

            private static readonly NameProperty sharedDescriptor = new NameProperty();

            #endregion
        }

        #endregion

        #region Description

        /// <summary>
        /// Same singleton pattern as NameProperty, bound to the buffer's Description field.
        /// </summary>
        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<BurdenPool>
        {
            [System.Diagnostics.DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor()
            {
                return DescriptionProperty.sharedDescriptor;
            }
            private DescriptionProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(BurdenPool component)
            {
                return component.dataBuffer.Description;
            }

            protected override void CoreSetValue(BurdenPool component, BOPropertyValue<string> value)
            {
                // Stores only the unwrapped Value in the buffer.
                component.dataBuffer.Description = value.Value;
            }

            #region Fields

            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            #endregion
        }

        #endregion

    }
    #endregion

    #region BurdenRateTableCollection

    /// <summary>
    /// Collection type for burden rate tables. The private constructor means no code outside this
    /// class can create it with new.
    /// </summary>
    public sealed class BurdenRateTableCollection : VALNOTEC.ProPricer.Model.Core.EntityModels.RateTable<Library, BurdenRateTableCollection, BurdenRateTable, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer>>.BMCollection
    {
        private BurdenRateTableCollection()
        { }
    }

    #endregion

    #region BurdenRateTable

    /// <summary>
    /// A burden rate table ties an algorithm, an optional asset table and a timescale to a
    /// collection of elements, one per burden pool.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class BurdenRateTable : VALNOTEC.ProPricer.Model.Core.EntityModels.RateTable<Library, BurdenRateTableCollection, BurdenRateTable, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer>>.BMObject,
        VALNOTEC.ProPricer.Data.ICoreEditableTimescaleProvider,
        VALNOTEC.ProPricer.Data.IEditableTimescaleProvider,
        VALNOTEC.ProPricer.Data.ITimescaleProvider,
        Core.ICopyProcessor<BurdenRateTable, Operations.BurdenRateTableCopyOptions>,
        Operations.ICopyable<BurdenRateTable>
    {
        /// <summary>
        /// Can be null; OnAlgorithmChangedCore checks for that before forwarding. The public
        /// Elements property resolves its collection through the manager instead of reading this
        /// field.
        /// </summary>
        internal BurdenRateTableElementCollection elements;

        private BurdenRateTable()
        { }

        internal Core.Managers.BurdenRateTableManager SubEntityManager
        {
            // Cast, not as: if the parent collection's manager is not a BurdenRateTableManager,
            // this throws InvalidCastException instead of returning null.
            get { return (Core.Managers.BurdenRateTableManager)this.parentCollection.Manager; }
        }

        public override FolderCategory ParentFolderType
        {
            get { return FolderCategory.BurdenRateTable; }
        }

        public VALNOTEC.ProPricer.Data.TimeUnit Timescale
        {
            // Public passthrough to the base timescale. Whether it may change is governed by the
            // ICoreEditableTimescaleProvider members below.
            get { return base.Timescale; }
            set { base.Timescale = value; }
        }

        public Algorithm Algorithm
        {
            // Goes through AlgorithmProperty, whose EnsureValidValue holds the rules for changing
            // a table's algorithm.
            get { return Properties.AlgorithmProperty.GetDescriptor().GetValue(this); }
            set { Properties.AlgorithmProperty.GetDescriptor().SetValue(this, value); }
        }

        public AssetTable AssetTable
        {
            // Through AssetTableProperty. Unlike Algorithm, it has no required override and no
            // change checks.
            get { return Properties.AssetTableProperty.GetDescriptor().GetValue(this); }
            set { Properties.AssetTableProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class Properties : VALNOTEC.ProPricer.Model.Core.EntityModels.RateTable<Library, BurdenRateTableCollection, BurdenRateTable, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer>>.BMObject.Properties
        {
            private Properties() { }

            public sealed class AlgorithmProperty : BOReferencePropertyDescriptor<BurdenRateTable, Algorithm>
            {
                public static AlgorithmProperty GetDescriptor()
                {
                    return AlgorithmProperty.sharedDescriptor;
                }
                private AlgorithmProperty()
                    : base(PropertyIds.Algorithm)
                { }

                /// <summary>
                /// Always required, regardless of context. The Algorithm rule in the static rules
                /// array enforces this during validation.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override void EnsureValidValue(BurdenRateTable component, BOPropertyValue<Algorithm> value)
                {
                    // Base validation runs first; the two checks below add rules specific to
                    // burden rate tables.
                    base.EnsureValidValue(component, value);

                    // Compares against the original buffer's algorithm, not the current one, so a
                    // chain of edits A→B→C is judged as the switch A→C. New tables skip this check
                    // because they have no saved algorithm.
                    if (!component.IsNew() && !component.EditContext.OriginalDataBuffer.Algorithm.CanSafeSwitchTo(value.Value, component))
                        throw BOPropertyExceptions.ItemsNotEquivalent(component, this, value.Value);

                    if (component.IsPersistent())
                    {
                        // Only persistent tables ask the server, which costs one round trip for
                        // every validated change. A false answer means the table is used in
                        // proposals.
                        var command = new Data.Core.ServerCommand.CanChangeBurdenRateTableAlgorithm(component.Id);
                        if (!component.DataManager.ExecuteServerCommand<Data.Core.BooleanValue>(command).Value)
                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotChangeAlgorithm_UsedInProposals);
                    }
                }

                protected override BOPropertyValue<Algorithm> CoreGetValue(BurdenRateTable component)
                {
                    return component.dataBuffer.Algorithm;
                }

                protected override void CoreSetValue(BurdenRateTable component, BOPropertyValue<Algorithm> value)
                {
                    component.dataBuffer.Algorithm = value.Value;
                }

                #region Fields

                /// <summary>
                /// The single shared instance handed out by GetDescriptor.
                /// </summary>
                private static readonly AlgorithmProperty sharedDescriptor = new AlgorithmProperty();

                #endregion
            }

            public sealed class AssetTableProperty : BOReferencePropertyDescriptor<BurdenRateTable, AssetTable>
            {
                public static AssetTableProperty GetDescriptor()
                {
                    return AssetTableProperty.sharedDescriptor;
                }
                private AssetTableProperty()
                    : base(PropertyIds.AssetTable)
                { }
                /// <summary>
                /// The asset table is a plain reference kept in the buffer; null means the table
                /// has none.
                /// </summary>
                protected override BOPropertyValue<AssetTable> CoreGetValue(BurdenRateTable component)
                {
                    return component.dataBuffer.AssetTable;
                }

                protected override void CoreSetValue(BurdenRateTable component, BOPropertyValue<AssetTable> value)
                {
                    component.dataBuffer.AssetTable = value.Value;
                }

                #region Fields

                /// <summary>
                /// The single shared instance handed out by GetDescriptor.
                /// </summary>
                private static readonly AssetTableProperty sharedDescriptor = new AssetTableProperty();

                #endregion
            }
        }
        #region Instance Initialization

        protected override void OnInitializeNew()
        {
            // The base class initializes first; then the algorithm default is applied on top.
            base.OnInitializeNew();

            var x = ParentLibrary.Algorithms;
            // Prefers the library's current algorithm. Otherwise it picks the only one when
            // exactly one exists. With zero algorithms, or three and none current, it stays null
            // and the required-Algorithm rule reports it.
            dataBuffer.Algorithm = x.Current ?? (x.Count == 1 ? x[0] : null);
        }

        #endregion

        protected override VALNOTEC.ProPricer.Data.TimeUnit GetDefaultTimescale()
        {
            // New tables default to yearly periods, one of the three units IsValidTimescale
            // accepts.
            return VALNOTEC.ProPricer.Data.TimeUnit.Year;
        }
        #region Handling Data Contract Instances

        protected override void UpdateContent(VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData source)
        {
            // The base fields load first; then ids from the DTO are turned into objects from the
            // parent library.
            base.UpdateContent(source);
            dataBuffer.Algorithm = ParentLibrary.Algorithms.Resolve(source.AlgorithmId);
            // A missing AssetTableId gives a null asset table instead of a lookup.
            dataBuffer.AssetTable = source.AssetTableId.HasValue ? ParentLibrary.AssetTables.Resolve(source.AssetTableId.Value) : null;
            dataBuffer.OriginalName = source.OriginalName;
        }

        protected override void PushContent(VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableData target)
        {
            base.PushContent(target);
            // Writes ids, not objects, into the DTO, mirroring the Resolve calls in UpdateContent.
            target.AlgorithmId = dataBuffer.Algorithm.Id;
            // With no asset table, the target's AssetTableId is not assigned here and keeps
            // whatever value it already had.
            if (dataBuffer.AssetTable != null)
                target.AssetTableId = dataBuffer.AssetTable.Id;
            target.OriginalName = dataBuffer.OriginalName;
        }
        #endregion

        #region Handling Modifications

        protected override bool MasterDataEquals(VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer x, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableDataBuffer y)
        {
            // Adds reference comparisons of Algorithm and AssetTable to the base comparison.
            // OriginalName is not compared, so changing only it does not raise the Master flag
            // from this method.
            return
                base.MasterDataEquals(x, y) &&
                x.Algorithm == y.Algorithm &&
                x.AssetTable == y.AssetTable;
        }
        #endregion

        #region Childitem Handling

        protected override void OnChildCollectionChanged(VALNOTEC.ProPricer.Model.General.BusinessObjectCollection sender, VALNOTEC.ProPricer.Model.General.CoreCollectionChangedEventArgs e)
        {
            // Changes for a business object still in an edit session are not passed on. Items that
            // are not business objects, or not editing, go to the base handler.
            var bo = e.Item as General.BusinessObject;
            if (bo != null && bo.IsEditing())
                return;

            base.OnChildCollectionChanged(sender, e);
        }

        #endregion

        #region Manage Rules

        protected override General.BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region Managing Copy Behavior

        bool VALNOTEC.ProPricer.Data.ICoreEditableTimescaleProvider.IsReadOnlyTimescale()
        {
            // The timescale can be chosen only while the table is new; after that it is read-only.
            return !IsNew();
        }

        bool VALNOTEC.ProPricer.Data.ICoreEditableTimescaleProvider.IsValidTimescale(TimeUnit timescale)
        {
            // Only monthly, quarterly and yearly scales are accepted; any other TimeUnit returns
            // false.
            return timescale == TimeUnit.Month || timescale == TimeUnit.Quarter || timescale == TimeUnit.Year;
        }

        /// <summary>
        /// No extra checks beyond IsValidTimescale.
        /// </summary>
        void VALNOTEC.ProPricer.Data.ICoreEditableTimescaleProvider.EnsureValidTimescale(TimeUnit timescale)
        {
        }

        public void CopyTo(BurdenRateTable target)
        {
            // Default options; the explicit ICopyProcessor implementation below decides what they
            // copy.
            this.DoCopyTo(target, Operations.BurdenRateTableCopyOptions.Default);
        }

        public void CopyTo(BurdenRateTable target, Operations.BurdenRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void Core.ICopyProcessor<BurdenRateTable, Operations.BurdenRateTableCopyOptions>.CopyTo(BurdenRateTable target, Operations.BurdenRateTableCopyOptions options)
        {
            // The content phase is separate from the element merge below, so elements can be
            // copied without overwriting the target's own content.
            if (options.Content)
            {
                // Must pass before anything in the target is deleted, so a refused overwrite
                // leaves the target untouched.
                EnsureCanOverwrite(target);

                if (options.Elements)
                {
                    // Prunes the target first, so after the merge it holds only the pools that the
                    // source keeps.
                    target.Elements.Delete(targetElement =>
                    {
                        var originalElement = Elements.Find(targetElement.BurdenPool);
                        // Example: the target has pools P1 and P2 and the source has only P1, so
                        // P2 is deleted. If the filter also rejects the source's P1, the target's
                        // P1 is deleted as well.
                        return originalElement == null || (options.ElementFilter != null ? !options.ElementFilter(originalElement) : false);
                    });
                }
                else
                {
                    // With content but no elements requested, the target ends up with no elements
                    // at all.
                    target.Elements.DeleteAll();
                }

                var data = this.ExportContent();
                // Cleared on the exported DTO so the target does not take the source's
                // OriginalName; the source itself is unchanged.
                data.OriginalName = null;
                target.ImportContent(data, VALNOTEC.ProPricer.Data.Core.CoreDataFlags.None);
            }

            // Runs even when Content is off, merging into the target's existing elements.
            if (options.Elements)
            {
                // Starts from ItemsToCopy and narrows it with the optional filter. The filter
                // works on source elements, like the delete predicate above.
                var items = Elements.ItemsToCopy();
                if (options.ElementFilter != null)
                    items = items.Where(options.ElementFilter);
                foreach (var item in items)
                {
                    // Matches by burden pool, so an existing element is updated in place and a new
                    // one is added only when the pool is missing.
                    var targetItem = target.Elements.Find(item.BurdenPool);
                    if (targetItem == null)
                        targetItem = target.Elements.AddNew();
                    else
                        targetItem.BeginEdit();
                    // Each element is copied inside its own edit session. Elements completed
                    // before a failure stay copied; only the failing one is cancelled.
                    try
                    {
                      item.CopyTo(targetItem);
                      targetItem.EndEdit();
                    }
                    catch
                    {
                      targetItem.CancelEdit();
                      // Rethrows after cancelling, so the caller still sees the original
                      // exception.
                      throw;
                    }
                }
            }
        }

        private void EnsureCanOverwrite(BurdenRateTable target)
        {
            // Both tables must share a component context before one can overwrite the other.
            this.EnsureSameComponentContext(target);
            // A differing timescale or algorithm changes what the target's data means, so such an
            // overwrite is allowed only if the target is not used.
            if (dataBuffer.Timescale != target.dataBuffer.Timescale || dataBuffer.Algorithm != target.dataBuffer.Algorithm)
                target.EnsureIsNotUsed();
        }
        #endregion

        #region Core Event Handling

        private protected override void OnAlgorithmChangedCore(BusinessObject sender, Core.AlgorithmChangedContext context)
        {
            // Lets the elements react to the algorithm change; nothing happens if the element
            // collection was never created.
            this.elements?.OnAlgorithmChanged(this, context);
        }

        #endregion

        #region Descriptor

        /// <summary>
        /// Adds the Algorithm and AssetTable ids to the lookup of the general rate table
        /// descriptor; any other id falls back to it.
        /// </summary>
        private sealed class Descriptor : General.RateTable.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Algorithm)
                    return BurdenRateTable.Properties.AlgorithmProperty.GetDescriptor();
                else
                if (propertyId == PropertyIds.AssetTable)
                    return BurdenRateTable.Properties.AssetTableProperty.GetDescriptor();
                else
                    return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Items

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BurdenRateTableElementCollection Elements
        {
            // Resolved through the manager on every access, not cached in the elements field.
            get { return this.SubEntityManager.Element.ResolveCollection(this); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Combines the general rate table rules with an extra rule that makes Algorithm required.
        /// </summary>
        private static readonly General.BOValidationRule[] rules = VALNOTEC.Core.ArrayHelper.Combine(General.RateTable.Rules.GetRules(),
            new General.BOValidationRule[] { new General.Rules.BORequiredPropertyRule(Properties.AlgorithmProperty.GetDescriptor()) });

        #endregion
    }
    #endregion

    #region BurdenRateTableElementCollection

    /// <summary>
    /// Holds the elements of one rate table and keeps a burden-pool key index in step with the item
    /// storage, which is what makes Find fast.
    /// </summary>
    public sealed class BurdenRateTableElementCollection : VALNOTEC.ProPricer.Model.Core.EntityModels.BusinessEntity<BurdenRateTable, BurdenRateTableElementCollection, BurdenRateTableElement, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateTableElementData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableElementDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateTableElementDataBuffer>>.BMCollection
    {
        #region Fields
        /// <summary>
        /// Key index from burden pool to element. It is built, cleared and trimmed together with
        /// the item storage.
        /// </summary>
        internal BOKeyIndex<BurdenPool, BurdenRateTableElement> burdenPoolIndex;

        #endregion

        private BurdenRateTableElementCollection()
        { }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            // Recreated each time the storage is initialized, using the singleton controller that
            // reads keys and handles from the elements.
            burdenPoolIndex = new BOKeyIndex<BurdenPool, BurdenRateTableElement>(BurdenRateTableElementCollection.BurdenPoolIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();

            // Cleared together with the items, so Find cannot return an element that has been
            // removed.
            this.burdenPoolIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            // When the storage is disposed, the index is trimmed to zero to release its space, not
            // just cleared.
            this.burdenPoolIndex.TrimToZero();
        }

        protected override void CoreAddItem(BurdenRateTableElement item)
        {
            base.CoreAddItem(item);

            // Added after the base storage, so the index never holds an element the collection
            // lacks.
            this.burdenPoolIndex.Add(item);
        }

        protected override void CoreRemoveItem(BurdenRateTableElement item)
        {
            base.CoreRemoveItem(item);

            // Removed after the base storage, keeping the index and items in step.
            this.burdenPoolIndex.Remove(item);
        }

        public BurdenRateTableElement Find(BurdenPool burdenPool)
        {
            // A null pool never matches and returns null without searching.
            if (burdenPool == null)
                return null;

            using (var accessibility = this.OpenAccessibleScope())
            {
                // During an edit, pending index changes are applied first so a pool set on an
                // element is found right away.
                if (this.IsEditing())
                    this.EditManager.UpdateIndexes(this);
                // Returns the first element indexed under the pool, or null when none is found.
                foreach (var item in this.burdenPoolIndex.FindAll(burdenPool))
                    return item;
                return null;
            }
        }

        #region Helper Types

        #region BurdenPoolIndexController

        /// <summary>
        /// Tells the key index where each element stores its handle and what its key is: the burden
        /// pool in its data buffer.
        /// </summary>
        private sealed class BurdenPoolIndexController : IBOKeyIndexController<BurdenPool, BurdenRateTableElement>
        {
            #region Singleton implementation

            public static readonly BurdenRateTableElementCollection.BurdenPoolIndexController Instance = new BurdenRateTableElementCollection.BurdenPoolIndexController();

            private BurdenPoolIndexController()
            { }

            #endregion

            public BOKeyIndex<BurdenPool, BurdenRateTableElement>.Handle GetHandle(BurdenRateTableElement item)
            {
                // The handle is kept on the element itself, so the index can find its entry
                // without searching.
                return item.burdenPoolIndexHandle;
            }

            public void SetHandle(BurdenRateTableElement item, BOKeyIndex<BurdenPool, BurdenRateTableElement>.Handle value)
            {
                item.burdenPoolIndexHandle = value;
            }

            public BurdenPool GetKey(BurdenRateTableElement item)
            {
                // An element with no data buffer is indexed under a null key.
                if (item.DataBuffer == null)
                    return null;
                return item.DataBuffer.BurdenPool;
            }

            public int GetHashCode(BurdenPool key)
            {
                // A null key hashes to 0, matching the null key returned by GetKey.
                if (key == null)
                    return 0;
                return key.GetHashCode();
            }

            public bool Equals(BurdenPool x, BurdenPool y)
            {
                // Keys match when == on BurdenPool says so, and GetHashCode is taken from the same
                // key.
                return x == y;
            }
        }
        #endregion

        #endregion
    }

    #endregion
}
