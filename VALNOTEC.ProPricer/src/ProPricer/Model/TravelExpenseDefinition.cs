/*
 * Models two library entities: travel expense definitions and resource set tables.
 * TravelExpenseDefinition keeps its name and default quantity formula in a data buffer and its
 * type in a property. It copies these to and from a data object, marks master changes by comparing
 * against the original buffer, and tells its collection's change listeners when it is attached,
 * detached or changed. It also decides which rate and quantity columns apply in a travel rate
 * table or a proposal, and which label each column gets. ResourceSetTable maps its name,
 * description, parent folder and access tags the same way, and can copy its content and child
 * elements into another table according to copy options. Property values go through shared static
 * descriptors, which the nested Descriptor classes look up by property id.
 */
using System;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{

    #region TravelExpenseDefinition

    /// <summary>
    /// A named library entity whose Name is required and must be unique within its collection. Only
    /// user-defined types are editable. Its Type comes from the data object but sits outside the
    /// data buffer.
    /// </summary>
    [BOBaseModelType(typeof(BOBaseModel.List))]
    [BODescriptorType(typeof(Descriptor))]
    public sealed class TravelExpenseDefinition : UniqueNamedEntity<Library, TravelExpenseDefinitionCollection, TravelExpenseDefinition, TravelExpenseDefinitionData, TravelExpenseDefinitionDataBuffer, BOEditContext<TravelExpenseDefinitionDataBuffer>>.BMObject, IEditableNameProvider
    {

        #region static definitions

        /// <summary>
        /// One array is shared by every instance and is returned unchanged by GetValidationRules.
        /// Building it calls NameProperty.GetDescriptor(), so the nested descriptor's static field
        /// is initialized before this array.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
            new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
        };

        #endregion

        #region serialization

        #endregion

        #region construction and initialization

        /// <summary>
        /// Private, so code outside the class cannot construct instances directly.
        /// </summary>
        private TravelExpenseDefinition()
            : base()
        {
        }

        #endregion

        #region finalization and destruction

        #endregion

        #region internal properties

        /// <summary>
        /// The manager is cast from the parent collection's manager. The cast throws if that
        /// manager is of another type, and the property needs parentCollection to be set.
        /// </summary>
        internal TravelExpenseDefinitionManager Manager
        {
            get { return (TravelExpenseDefinitionManager)parentCollection.Manager; }
        }

        #endregion

        #region overridable methods

        /// <summary>
        /// Base initialization runs first, so the values set next override anything it put in
        /// place. A new definition becomes UserDefined with an empty name, which makes it editable
        /// through IsEditableCore.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            // Type has a private setter, so only this method and UpdateContent change it.
            this.Type = TravelExpenseType.UserDefined;

            this.dataBuffer.Name = string.Empty;
        }

        /// <summary>
        /// Copies the data object into this instance. Type goes to the property and not the buffer,
        /// Name is cast from the data layer's Text to string, and QtyFormula is copied as is.
        /// </summary>
        protected override void UpdateContent(TravelExpenseDefinitionData source)
        {
            Type = source.Type;
            dataBuffer.Name = (string)source.Name;
            dataBuffer.QtyFormula = source.QtyFormula;
        }

        /// <summary>
        /// The reverse of UpdateContent. Name is cast back to Text, and Type is written from the
        /// property.
        /// </summary>
        protected override void PushContent(TravelExpenseDefinitionData target)
        {
            target.Type = Type;
            target.Name = (Text)dataBuffer.Name;
            target.QtyFormula = dataBuffer.QtyFormula;
        }

        /// <summary>
        /// Sets the Master flag when Name or QtyFormula differs from the buffer captured when
        /// editing started. Type is not compared, so changing only the type does not set the flag.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        /// <summary>
        /// Uses string == for names, which is an ordinal, case-sensitive comparison: "Taxi" against
        /// "taxi" counts as changed.
        /// </summary>
        private static bool MasterDataEquals(TravelExpenseDefinitionDataBuffer x, TravelExpenseDefinitionDataBuffer y)
        {
            return x.Name == y.Name
                && x.QtyFormula == y.QtyFormula;
        }

        /// <summary>
        /// System-defined and other non-user-defined types are reported as not editable.
        /// </summary>
        protected override bool IsEditableCore()
        {
            return Type.IsUserDefined();
        }

        /// <summary>
        /// Listeners are told before the base handling runs. The same order is used in OnDetached
        /// and OnChanged.
        /// </summary>
        internal override void OnAttached()
        {
            foreach (ITravelExpenseDefinitionChangeListener listener in parentCollection.changeListeners)
                listener.OnAttached(this);

            base.OnAttached();
        }

        internal override void OnDetached()
        {
            foreach (ITravelExpenseDefinitionChangeListener listener in parentCollection.changeListeners)
                listener.OnDetached(this);

            base.OnDetached();
        }

        protected override void OnChanged()
        {
            foreach (ITravelExpenseDefinitionChangeListener listener in parentCollection.changeListeners)
                listener.OnChanged(this);

            base.OnChanged();
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Kept outside the data buffer, so it plays no part in MasterDataEquals. Most rate and
        /// quantity checks below depend on it.
        /// </summary>
        public TravelExpenseType Type { get; private set; }

        /// <summary>
        /// Zero-based position held by the base class. Position adds one to it.
        /// </summary>
        public int Index { get { return index; } }

        /// <summary>
        /// Gets a 1-based position of this instance within its parent collection 
        /// <para>The position is equal to <see cref="Index"/> + 1.</para>
        /// </summary>
        public int Position { get { return index + 1; } }

        /// <summary>
        /// <para>Property descriptor for <see cref="Name"/>.</para>
        /// </summary>
        /// <seealso cref="Name"/>
        /// <seealso cref="Properties.NameProperty"/>
        public string Name
        {
            // Reads and writes go through the shared NameProperty descriptor rather than touching
            // the buffer directly. The descriptor's CoreGetValue and CoreSetValue do the buffer
            // access.
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// <para>Property descriptor for <see cref="DefaultQtyFormula"/>.</para>
        /// </summary>
        /// <seealso cref="DefaultQtyFormula"/>
        /// <seealso cref="Properties.DefaultQtyFormulaProperty"/>
        public TravelExpenseQtyFormula DefaultQtyFormula
        {
            // Goes through the shared DefaultQtyFormulaProperty descriptor, whose CoreSupports
            // limits which formulas a definition accepts.
            get { return Properties.DefaultQtyFormulaProperty.GetDescriptor().GetValue(this); }
            set { Properties.DefaultQtyFormulaProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Returns 4 for mileage types and 2 for every other type.
        /// </summary>
        public int RatePrecision
        {
            get { return Type.IsMileage() ? 4 : 2; }
        }

        #region LibraryTravelRateTable context

        /// <summary>
        /// Without a context, the default rate is always supported, and the other rate types only
        /// for rental cars. The overloads that take a context also check that context's enable
        /// flags.
        /// </summary>
        public bool SupportsRate(TravelRateType type)
        {
            return type.IsDefault() || SupportsMultiRate();
        }

        /// <summary>
        /// Depends only on the type being a rental car. The context-free SupportsRate2 and
        /// SupportsRate3 below use the same test.
        /// </summary>
        public bool SupportsMultiRate()
        {
            return Type.IsRentalCar();
        }

        public bool SupportsRate2()
        {
            return Type.IsRentalCar();
        }

        public bool SupportsRate3()
        {
            return Type.IsRentalCar();
        }

        /// <summary>
        /// For a definition that is not a rental car, this can be true only for the default rate
        /// type, because SupportsRate returns false for the other types.
        /// </summary>
        public bool SupportsTimescaledRate(TravelRateType type, TravelRateTable context)
        {
            // A rate is timescaled only when the table has a timescale (not Undefined) and the
            // rate type itself is supported.
            return context.Timescale != TimeUnit.Undefined && SupportsRate(type, context);
        }

        /// <summary>
        /// Default gives true, Rate2 checks the weekly flag, and any other type is treated as Rate3
        /// and checks the monthly flag. Example: a rental car in a table with weekly enabled and
        /// monthly disabled supports Rate2 but not Rate3.
        /// </summary>
        public bool SupportsRate(TravelRateType type, TravelRateTable context)
        {
            return type.IsDefault() ? true : type.IsRate2() ? SupportsRate2(context) : SupportsRate3(context);
        }

        /// <summary>
        /// Needs both a rental car type and the table's multi-rate flag. This result picks between
        /// the daily and generic labels in GetRateDescription.
        /// </summary>
        public bool SupportsMultiRate(TravelRateTable context)
        {
            return Type.IsRentalCar() && context.EnableMultiRentalCarRate;
        }

        public bool SupportsRate2(TravelRateTable context)
        {
            return Type.IsRentalCar() && context.EnableWeeklyRentalCarRate;
        }

        public bool SupportsRate3(TravelRateTable context)
        {
            return Type.IsRentalCar() && context.EnableMonthlyRentalCarRate;
        }

        /// <summary>
        /// Returns the descriptions of this definition with reference to the given context.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GetRateDescription(TravelRateType type, TravelRateTable context)
        {
            // Dispatches on rate type in the same way as SupportsRate(type, context). Each branch
            // picks the specific label when the matching table flag is on, and the generic label
            // otherwise.
            return type.IsDefault() ? GetRateDescription(context) : type.IsRate2() ? GetRate2Description(context) : GetRate3Description(context);
        }

        /// <summary>
        /// Multi-rate support turns the default rate into the daily rate. Example: a rental car
        /// with EnableMultiRentalCarRate gets the DailyRate text, and anything else gets the plain
        /// Rate text.
        /// </summary>
        public string GetRateDescription(TravelRateTable context)
        {
            return GetRateDescription(SupportsMultiRate(context));
        }

        public string GetRate2Description(TravelRateTable context)
        {
            return GetRate2Description(SupportsRate2(context));
        }

        public string GetRate3Description(TravelRateTable context)
        {
            return GetRate3Description(SupportsRate3(context));
        }

        /// <summary>
        /// Returns the description of this definition and the rate type with reference to the given context.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GetRateTypeDescription(TravelRateType type, TravelRateTable context)
        {
            // Only the default rate without multi-rate support shows the bare name. Every other
            // case adds a suffix.
            if (type.IsDefault() && !SupportsMultiRate(context))
                return Name;

            // For Rate2 and Rate3 the suffix is added whether or not the table supports that rate.
            // Example: Name "Car" with Rate2 gives "Car (" + Weekly text + ")".
            string rateDescription = type.IsDefault() ? MiscTexts.Daily.Value : type.IsRate2() ? MiscTexts.Weekly.Value : MiscTexts.Monthly.Value;

            return $"{Name} ({rateDescription})";
        }

        #endregion

        #region Proposal context

        /// <summary>
        /// Uses the proposal's own TravelRateTimescale rather than a rate table's Timescale.
        /// Otherwise it mirrors the table overload.
        /// </summary>
        public bool SupportsTimescaledRate(TravelRateType type, Proposal context)
        {
            // A proposal with TravelRateTimescale Undefined never has timescaled travel rates.
            return context.TravelRateTimescale != TimeUnit.Undefined && SupportsRate(type, context);
        }

        /// <summary>
        /// Same dispatch as the table overload, but it reads the proposal's rate flags.
        /// </summary>
        public bool SupportsRate(TravelRateType type, Proposal context)
        {
            return type.IsDefault() ? true : type.IsRate2() ? SupportsRate2(context) : SupportsRate3(context);
        }

        public bool SupportsMultiRate(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableMultiRentalCarRate;
        }

        public bool SupportsRate2(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableWeeklyRentalCarRate;
        }

        public bool SupportsRate3(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableMonthlyRentalCarRate;
        }

        /// <summary>
        /// Same dispatch as SupportsRate(type, Proposal), but it reads the proposal's quantity
        /// flags. These are separate from its rate flags, so a rate type and its quantity can be
        /// enabled independently.
        /// </summary>
        public bool SupportsQty(TravelRateType type, Proposal context)
        {
            return type.IsDefault() ? true : type.IsRate2() ? SupportsQty2(context) : SupportsQty3(context);
        }

        /// <summary>
        /// Needs both a rental car type and the proposal's EnableMultiRentalCarQty flag.
        /// </summary>
        public bool SupportsMultiQty(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableMultiRentalCarQty;
        }

        public bool SupportsQty2(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableWeeklyRentalCarQty;
        }

        public bool SupportsQty3(Proposal context)
        {
            return Type.IsRentalCar() && context.EnableMonthlyRentalCarQty;
        }

        /// <summary>
        /// Returns the descriptions of this definition with reference to the given context.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GetRateDescription(TravelRateType type, Proposal context)
        {
            // Dispatches to the Proposal overloads below, which choose labels from quantity flags.
            return type.IsDefault() ? GetRateDescription(context) : type.IsRate2() ? GetRate2Description(context) : GetRate3Description(context);
        }

        /// <summary>
        /// In a proposal, rate labels follow the quantity flags (SupportsMultiQty, SupportsQty2,
        /// SupportsQty3), not the rate flags that SupportsRate(type, Proposal) checks. The rate and
        /// quantity columns of one type therefore share the daily, weekly or monthly wording.
        /// </summary>
        public string GetRateDescription(Proposal context)
        {
            return GetRateDescription(SupportsMultiQty(context));
        }

        public string GetRate2Description(Proposal context)
        {
            return GetRate2Description(SupportsQty2(context));
        }

        public string GetRate3Description(Proposal context)
        {
            return GetRate3Description(SupportsQty3(context));
        }

        /// <summary>
        /// Returns the descriptions of this definition with reference to the given context.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GetQtyDescription(TravelRateType type, Proposal context)
        {
            // Dispatches like GetRateDescription(type, Proposal). Default maps to the daily
            // quantity label or the generic one, Rate2 to weekly or Quantity2, and any other type
            // to monthly or Quantity3.
            return type.IsDefault() ? GetQtyDescription(context) : type.IsRate2() ? GetQty2Description(context) : GetQty3Description(context);
        }

        public string GetQtyDescription(Proposal context)
        {
            return GetQtyDescription(SupportsMultiQty(context));
        }

        public string GetQty2Description(Proposal context)
        {
            return GetQty2Description(SupportsQty2(context));
        }

        public string GetQty3Description(Proposal context)
        {
            return GetQty3Description(SupportsQty3(context));
        }

        #endregion

        /// <summary>
        /// A true argument picks the period-specific text, and false picks the generic numbered
        /// text. The five helpers below follow the same pattern for Rate2, Rate3 and the three
        /// quantities.
        /// </summary>
        private static string GetRateDescription(bool isDaily)
        {
            return isDaily ? BOPropertyDescription.DailyRate.Value : BOPropertyDescription.Rate.Value;
        }

        private static string GetRate2Description(bool isWeekly)
        {
            return isWeekly ? BOPropertyDescription.WeeklyRate.Value : BOPropertyDescription.Rate2.Value;
        }

        private static string GetRate3Description(bool isMonthly)
        {
            return isMonthly ? BOPropertyDescription.MonthlyRate.Value : BOPropertyDescription.Rate3.Value;
        }

        private static string GetQtyDescription(bool isDaily)
        {
            return isDaily ? BOPropertyDescription.DailyQuantity.Value : BOPropertyDescription.Quantity.Value;
        }

        private static string GetQty2Description(bool isWeekly)
        {
            return isWeekly ? BOPropertyDescription.WeeklyQuantity.Value : BOPropertyDescription.Quantity2.Value;
        }

        private static string GetQty3Description(bool isMonthly)
        {
            return isMonthly ? BOPropertyDescription.MonthlyQuantity.Value : BOPropertyDescription.Quantity3.Value;
        }

        #endregion

        #region public methods

        #endregion

        #region BOPropertyDescriptor nested root

        /// <summary>
        /// Maps Name and DefaultQtyFormula ids to their shared descriptors. Any other id falls
        /// through to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.DefaultQtyFormula)
                    return Properties.DefaultQtyFormulaProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Properties nested class

        /// <summary>
        /// Defines built-in business object properties.
        /// </summary>
        public new sealed class Properties : BusinessObject.Properties
        {
            #region static definitions

            /// <summary>
            /// Private constructor. The class only holds nested descriptor types and is never
            /// instantiated from outside.
            /// </summary>
            private Properties()
            {

            }

            #endregion

            /// <summary>
            /// Name descriptor limited to 20 characters. It reads and writes dataBuffer.Name
            /// directly, so it bypasses the Name property on the entity.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<TravelExpenseDefinition>
            {
                /// <summary>
                /// Returns one shared instance. The static field is initialized before this method
                /// first reads it.
                /// </summary>
                public static NameProperty GetDescriptor() => sharedDescriptor;

                private NameProperty() : base() { }

                /// <summary>
                /// Returns the maximum number of characters the <see cref="Name"/> property can have.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context) => 20;

                /// <summary>
                /// Returns the value of <see cref="Name"/> from the given component
                /// </summary>
                /// <param name="component"></param>
                /// <returns></returns>
                protected override BOPropertyValue<string> CoreGetValue(TravelExpenseDefinition component)
                {
                    return component.dataBuffer.Name;
                }

                /// <summary>
                /// Sets the value of <see cref="Name"/> on the given component
                /// </summary>
                /// <param name="component"></param>
                /// <param name="value"></param>
                protected override void CoreSetValue(TravelExpenseDefinition component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }

                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            /// <summary>
            /// Enum descriptor for the default quantity formula. CoreSupports decides which enum
            /// values a given definition may use.
            /// </summary>
            public sealed class DefaultQtyFormulaProperty : BOEnumPropertyDescriptor<TravelExpenseDefinition, TravelExpenseQtyFormula>
            {
                public static DefaultQtyFormulaProperty GetDescriptor() => sharedDescriptor;

                private DefaultQtyFormulaProperty() : base(PropertyIds.DefaultQtyFormula)
                {
                }

                protected override bool CoreSupports(TravelExpenseQtyFormula value, TravelExpenseDefinition component)
                {
                    // A system-defined definition accepts every formula. Any other definition
                    // accepts only formulas that are not reserved. Example: a user-defined
                    // definition offered a reserved formula gets false.
                    return component.Type.IsSystemDefined() || !value.IsReserved();
                }

                protected override BOPropertyValue<TravelExpenseQtyFormula> CoreGetValue(TravelExpenseDefinition component)
                {
                    // Reads the formula straight from the buffer. This is the same field that
                    // MasterDataEquals compares for change tracking.
                    return component.dataBuffer.QtyFormula;
                }

                protected override void CoreSetValue(TravelExpenseDefinition component, BOPropertyValue<TravelExpenseQtyFormula> value)
                {
                    component.dataBuffer.QtyFormula = value.Value;
                }

                private static readonly DefaultQtyFormulaProperty sharedDescriptor = new DefaultQtyFormulaProperty();
            }
        }

        #endregion
    }

    #endregion

    #region ResourceSetTableCollection

    /// <summary>
    /// Collection type for ResourceSetTable entities in a library. The private constructor keeps
    /// outside code from creating it directly.
    /// </summary>
    public sealed class ResourceSetTableCollection : UniqueNamedEntity<Library, ResourceSetTableCollection, ResourceSetTable, ResourceSetTableData, ResourceSetTableDataBuffer, BOEditContext<ResourceSetTableDataBuffer>>.BMCollection
    {
        private ResourceSetTableCollection()
        {

        }
    }

    #endregion

    #region ResourceSetTable

    /// <summary>
    /// A named, described table stored in a folder and carrying access tags. It owns a collection
    /// of elements, each matched by its ResourceSet. Name is required and unique within the
    /// collection.
    /// </summary>
    [BOBaseModelType(typeof(BOBaseModel.Table))]
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ResourceSetTable : UniqueNamedEntity<Library, ResourceSetTableCollection, ResourceSetTable, ResourceSetTableData, ResourceSetTableDataBuffer, BOEditContext<ResourceSetTableDataBuffer>>.BMObject, ITable, IEditableDescriptionProvider, ICopyProcessor<ResourceSetTable, ResourceSetTableCopyOptions>, ICopyable<ResourceSetTable>, IFolderItem, IAccessTagTarget
    {
        /// <summary>
        /// Child entities for this entity.
        /// </summary>
        internal ResourceSetTableElementCollection elements;

        #region static definitions

        /// <summary>
        /// Shared by all instances and returned from GetValidationRules.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
            new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
        };

        #endregion

        #region internal DataFlags nested class

        /// <summary>
        /// Hides the base flag set. All here covers Master plus AccessTags.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

            internal new const CoreDataFlags
            All = CoreDataFlags.Master | AccessTags;
        }

        #endregion

        #region serialization
        #endregion

        #region construction and initialization

        /// <summary>
        /// Private, so code outside the class cannot construct instances directly.
        /// </summary>
        private ResourceSetTable()
            : base()
        {
        }

        #endregion

        #region internal properties

        /// <summary>
        /// The double cast goes through object, so the compiler accepts a conversion between types
        /// it cannot relate statically. It throws at run time if the manager is not a
        /// ResourceSetTableManager.
        /// </summary>
        internal ResourceSetTableManager SubEntityManager
        {
            get { return (ResourceSetTableManager)(object)parentCollection.Manager; }
        }

        #endregion

        #region overridable methods

        /// <summary>
        /// Standard buffer fields are given their defaults before the base class runs its own
        /// new-object initialization.
        /// </summary>
        protected override void OnInitializeNew()
        {
            BOStandardDataBuffer.InitializeNew(dataBuffer);

            base.OnInitializeNew();
        }

        /// <summary>
        /// Sets only the Master flag here. The base call then updates whatever flags the base class
        /// tracks.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

            base.UpdateModificationFlags();
        }

        /// <summary>
        /// Treats the tables as equal only if the parent folder matches by == and every standard
        /// buffer field matches.
        /// </summary>
        private static bool MasterDataEquals(ResourceSetTableDataBuffer x, ResourceSetTableDataBuffer y)
        {
            return x.ParentFolder == y.ParentFolder && BOStandardDataBuffer.Equals(x, y);
        }

        /// <summary>
        /// Standard fields are copied every time. OriginalName and the folder are copied only when
        /// the source carries Master data.
        /// </summary>
        protected override void UpdateContent(ResourceSetTableData source)
        {
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.OriginalName = source.OriginalName;
                // A missing FolderId leaves the table with no parent folder. A present id is
                // resolved through the owning library's folders, so ParentLibrary must be set.
                dataBuffer.ParentFolder = source.FolderId.HasValue ? this.ParentLibrary.Folders.Resolve(source.FolderId.Value) : null;
            }

            base.UpdateContent(source);
        }

        /// <summary>
        /// Standard fields are pushed first, and master-only fields only when the target asks for
        /// Master data.
        /// </summary>
        protected override void PushContent(ResourceSetTableData target)
        {
            BOStandardDataBuffer.PushContent(dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.OriginalName = dataBuffer.OriginalName;
                // With no parent folder, FolderId is not written, so the target keeps whatever
                // FolderId it already had.
                if (dataBuffer.ParentFolder != null)
                    target.FolderId = dataBuffer.ParentFolder.Id;
            }

            base.PushContent(target);
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region public properties

        /// <summary>
        /// <para>Property descriptor for <see cref="Name"/>.</para>
        /// </summary>
        /// <seealso cref="Name"/>
        /// <seealso cref="Properties.NameProperty"/>
        public string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// <para>Property descriptor for <see cref="Description"/>.</para>
        /// </summary>
        /// <seealso cref="Description"/>
        /// <seealso cref="Properties.DescriptionProperty"/>
        public string Description
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Returns the value indicating the type of user folders supported by the entity.
        /// </summary>
        public FolderCategory ParentFolderType => FolderCategory.ResourceSetTable;

        /// <summary>
        /// <para>Property descriptor for <see cref="ParentFolder"/>.</para>
        /// </summary>
        /// <seealso cref="ParentFolder"/>
        /// <seealso cref="ParentFolderProperty"/>
        public Folder ParentFolder
        {
            get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
            set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Access tags are read and written through the base class's core methods.
        /// DataFlags.AccessTags groups them with master data under All.
        /// </summary>
        public AccessTagSet AccessTags
        {
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }

        /// <summary>
        /// Copies the configuration of this instance to the passed target object
        /// using <see cref="ResourceSetTableCopyOptions.Default"/>.
        /// </summary>
        /// <param name="target"></param>
        public void CopyTo(ResourceSetTable target)
        {
            // Passes the default options to DoCopyTo, as the overload below passes caller options.
            this.DoCopyTo(target, ResourceSetTableCopyOptions.Default);
        }

        /// <summary>
        /// Copies the configuration of this instance to the passed target object
        /// using the given options.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="options"></param>
        public void CopyTo(ResourceSetTable target, ResourceSetTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Copies in two optional phases, content then elements. With neither option set, nothing
        /// is changed. The content phase prunes target elements first, so the element phase only
        /// updates or adds.
        /// </summary>
        void ICopyProcessor<ResourceSetTable, ResourceSetTableCopyOptions>.CopyTo(ResourceSetTable target, ResourceSetTableCopyOptions options)
        {
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                // && binds tighter than ||, so a target element is removed when the source has no
                // element for its ResourceSet, or a filter exists and rejects the source element.
                // Example: source has A and B, the filter rejects B, the target has A, B and C.
                // Then C and B are deleted, and A is kept to be overwritten.
                if (options.Elements)
                    target.Elements.Delete(targetElement =>
                    {
                        var sourceElement = this.Elements.Find(targetElement.ResourceSet);
                        return sourceElement == null || options.ElementFilter != null && !options.ElementFilter(sourceElement);
                    });
                else
                    target.Elements.DeleteAll();

                // OriginalName is cleared before import so the source's value is not carried into
                // the target.
                var content = ExportContent();
                content.OriginalName = null;

                // Imported with CoreDataFlags.None.
                target.ImportContent(content, CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // The filter applies here as well, so rejected source elements are neither deleted
                // from nor added to the target in this phase.
                var sourceElements = this.Elements.ItemsToCopy();
                if (options.ElementFilter != null)
                    sourceElements = sourceElements.Where(options.ElementFilter);

                foreach (var sourceElement in sourceElements)
                {
                    // Elements are matched by ResourceSet. A missing one is added as new, and an
                    // existing one is opened for editing.
                    var targetElement = target.Elements.Find(sourceElement.ResourceSet);

                    if (targetElement == null)
                        targetElement = target.Elements.AddNew();
                    else
                        targetElement.BeginEdit();

                    // If one element fails, its edit is cancelled and the exception is rethrown.
                    // That stops the loop, while content already imported and elements already
                    // committed stay in the target.
                    try
                    {
                        sourceElement.CopyTo(targetElement);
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

        #region Elements

        /// <summary>
        /// Child entity collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceSetTableElementCollection Elements
        {
            // Resolved through the manager's Element accessor on every read, rather than returned
            // from the elements field.
            [DebuggerStepThrough]
            get { return SubEntityManager.Element.ResolveCollection(this); }
        }

        #endregion

        #endregion

        #region BOPropertyDescriptor nested root

        /// <summary>
        /// Builds on RateTable.Descriptor. It resolves Name, Description and ParentFolder here and
        /// passes all other ids to that base.
        /// </summary>
        private sealed class Descriptor : RateTable.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.ParentFolder)
                    return ParentFolderProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Properties nested class

        /// <summary>
        /// Defines built-in business object properties.
        /// </summary>
        public new sealed class Properties : BusinessObject.Properties
        {
            #region static definitions

            /// <summary>
            /// Private constructor. The class only holds nested descriptor types and is never
            /// instantiated from outside.
            /// </summary>
            private Properties()
            {

            }

            #endregion

            /// <summary>
            /// Name descriptor that reads and writes dataBuffer.Name directly. It sets no maximum
            /// length here, unlike the travel expense one.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<ResourceSetTable>
            {
                /// <summary>
                /// Returns the single shared instance created by the static field at the end of
                /// this class.
                /// </summary>
                [DebuggerStepThrough]
                public static NameProperty GetDescriptor() => sharedDescriptor;

                private NameProperty() : base() { }

                /// <summary>
                /// Returns the value of <see cref="Name"/> from the given component
                /// </summary>
                /// <param name="component"></param>
                /// <returns></returns>
                protected override BOPropertyValue<string> CoreGetValue(ResourceSetTable component)
                {
                    return component.dataBuffer.Name;
                }

                /// <summary>
                /// Sets the value of <see cref="Name"/> on the given component
                /// </summary>
                /// <param name="component"></param>
                /// <param name="value"></param>
                protected override void CoreSetValue(ResourceSetTable component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }

                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            /// <summary>
            /// Defines the <see cref="BOPropertyDescriptor{TComponent, TValue}"/> for the <see cref="Description"/> property.
            /// </summary>
            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceSetTable>
            {
                /// <summary>
                /// Returns the single shared Description descriptor. Get and set go straight to
                /// dataBuffer.Description, which the standard buffer comparison covers.
                /// </summary>
                [DebuggerStepThrough]
                public static DescriptionProperty GetDescriptor() => sharedDescriptor;

                private DescriptionProperty() : base() { }

                /// <summary>
                /// Returns the value of <see cref="Description"/> from the given component
                /// </summary>
                /// <param name="component"></param>
                /// <returns></returns>
                protected override BOPropertyValue<string> CoreGetValue(ResourceSetTable component)
                {
                    return component.dataBuffer.Description;
                }

                /// <summary>
                /// Sets the value of <see cref="Description"/> on the given component
                /// </summary>
                /// <param name="component"></param>
                /// <param name="value"></param>
                protected override void CoreSetValue(ResourceSetTable component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Description = value.Value;
                }

                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }
        }

        #endregion
    }

    #endregion

}
