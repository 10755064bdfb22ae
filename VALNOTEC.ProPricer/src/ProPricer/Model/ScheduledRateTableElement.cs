/*
 * Models a scheduled rate table element: a named entry of a ScheduledRateTable with a description,
 * a discount factor, an optional effective date and a set of standard rates held in a nested
 * RateDefinition. The data buffer holds the master fields, and the RateDefinition receives each
 * lifecycle step the element goes through: initialization, content exchange, modification flags,
 * edit context, save, delete and dispose. Content moves between the buffer and a
 * ScheduledRateTableElementData object. Discount and effective date are exchanged only when the
 * Master data flag is set, while rates are always handed the object's flags to decide for
 * themselves. Published properties go through shared descriptors in the nested Properties class,
 * which Descriptor looks up by property id. The rate definition reads its timescale and precision
 * from the element, which takes them from its parent table and the workspace settings.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Security;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.ProPricer.Registration;

    /// <summary>
    /// Collection of elements inside one ScheduledRateTable; it adds nothing to the unique-named
    /// base collection.
    /// </summary>
    public sealed class ScheduledRateTableElementCollection :
        UniqueNamedEntity<
            ScheduledRateTable, ScheduledRateTableElementCollection, ScheduledRateTableElement,
            ScheduledRateTableElementData, ScheduledRateTableElementDataBuffer, BOEditContext<ScheduledRateTableElementDataBuffer>
        >.BMCollection
    {
        private ScheduledRateTableElementCollection()
        {
        }
    }

    [
    BODescriptorType(typeof(ScheduledRateTableElement.Descriptor)),
    BOBaseModelType(typeof(BOBaseModel.Element)),
    Data.Core.StandardRateDefinitionFlags(Data.Core.StandardRateDefinitionFlags.NoDefaultRate)
    ]
    public sealed partial class ScheduledRateTableElement :
        UniqueNamedEntity<
            ScheduledRateTable, ScheduledRateTableElementCollection, ScheduledRateTableElement,
            ScheduledRateTableElementData, ScheduledRateTableElementDataBuffer, BOEditContext<ScheduledRateTableElementDataBuffer>
        >.BMObject,
        IStandardRateContainer,
        ICopyable<ScheduledRateTableElement>,
        ICopyProcessor<ScheduledRateTableElement, CopyOptions>,
        ILibraryCurrencyChangeTarget,
        IAccessTagTarget, VALNOTEC.ProPricer.Data.INameProvider, VALNOTEC.ProPricer.Data.IDescriptionProvider
    {
        /// <summary>
        /// Built once and shared by every element. A name is required and must be unique, and the
        /// standard rate rules are appended after these two.
        /// </summary>
        private static readonly BOValidationRule[] rules = VALNOTEC.Core.ArrayHelper.Combine(new BOValidationRule[] {
            new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
            new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()) },
            StandardRateDefinition.Rules.GetRules());

        /// <summary>
        /// Stays null until OnPreInitialize creates it; every later override here dereferences it,
        /// and only DisposeEditContext guards against null.
        /// </summary>
        private RateDefinition rates;

        private ScheduledRateTableElement()
        {
        }

        /// <summary>
        /// The rate definition is created after base pre-initialization, so it exists before any
        /// content is initialized or loaded into it.
        /// </summary>
        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();

            this.rates = new RateDefinition(this);
        }

        /// <summary>
        /// The standard buffer fields are set up before the rates take their own defaults for a new
        /// element.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            BOStandardDataBuffer.InitializeNew(dataBuffer);

            this.rates.InitializeNew();
        }

        /// <summary>
        /// Standard fields are always copied. Discount and effective date are copied only when the
        /// source carries the Master flag, and the date is turned into a day-unit TimeFrame. The
        /// rates then pick which of their parts to load from the same flags.
        /// </summary>
        protected override void UpdateContent(ScheduledRateTableElementData source)
        {
            base.UpdateContent(source);

            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            if (source.dataFlags[CoreDataFlags.Master])
            {
                this.dataBuffer.Discount = source.Discount;
                this.dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Day);
            }

            this.rates.UpdateContent(source.Rates, source.DataFlags);
        }

        /// <summary>
        /// Mirrors UpdateContent in the other direction. The effective date is written as stored,
        /// with no unit conversion, because it was already converted when loaded.
        /// </summary>
        protected override void PushContent(ScheduledRateTableElementData target)
        {
            base.PushContent(target);

            BOStandardDataBuffer.PushContent(dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.Discount = dataBuffer.Discount;
                target.EffectiveDate = dataBuffer.EffectiveDate;
            }

            this.rates.PushContent(ref target.Rates, target.DataFlags);
        }

        /// <summary>
        /// The master flag is set when the discount, effective date or other master fields differ
        /// from the original buffer.
        /// </summary>
        /// <summary>
        /// Name and description, discount and effective date make up the master data.
        /// </summary>
        private static bool MasterDataEquals(ScheduledRateTableElementDataBuffer x, ScheduledRateTableElementDataBuffer y)
        {
            // Equal only when the standard fields, discount and effective date all match; the
            // discount is compared as an exact double, and two null effective dates count as
            // equal.
            return BOStandardDataBuffer.Equals(x, y) && x.Discount == y.Discount && x.EffectiveDate == y.EffectiveDate;
        }

        /// <summary>
        /// Sets Master whenever the master data differs from the original buffer. For example, a
        /// discount edited from 0 to 0.05 makes MasterDataEquals false, so Master is set. The rates
        /// then set their own flags.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();

            this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
            this.rates.UpdateModificationFlags();
        }

        /// <summary>
        /// Passes the commit on to the rate definition.
        /// </summary>
        protected override void OnEditCommited()
        {
            this.rates.OnEditCommited();
        }

        /// <summary>
        /// The rates are deleted under the same undo context before the base deletes the rest of
        /// the child content.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            this.rates.DeleteContent(undoContext);
            base.DeleteChildContent(undoContext);
        }

        /// <summary>
        /// Rates are disposed first, in the same order as deletion.
        /// </summary>
        protected override void DisposeChildContent()
        {
            this.rates.DisposeContent();
            base.DisposeChildContent();
        }

        /// <summary>
        /// Unlike deletion and disposal, the rates get their edit context before the base sets up
        /// the element's.
        /// </summary>
        protected override void InitializeEditContext()
        {
            this.rates.InitializeEditContext();
            base.InitializeEditContext();
        }

        /// <summary>
        /// The null check covers an element whose pre-initialization never created the rate
        /// definition.
        /// </summary>
        protected override void DisposeEditContext(BOEditOperationResult editResult)
        {
            if (this.rates != null)
                this.rates.DisposeEditContext(editResult);

            base.DisposeEditContext(editResult);
        }

        /// <summary>
        /// Rates are saved in the same transaction before the base saves the element itself.
        /// </summary>
        protected override void OnSave(Transaction transaction)
        {
            this.rates.OnSave(transaction);
            base.OnSave(transaction);
        }

        /// <summary>
        /// Opens an accessible scope for the duration of the lookup and returns the rate the
        /// definition holds for the given period.
        /// </summary>
        public Rate GetRate(TimeFrame period)
        {
            using (this.OpenAccessibleScope())
                return this.rates.GetRateInternal(period);
        }

        /// <summary>
        /// Returns the shared static array, so callers must not change it.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }
        #region Published Properties

        /// <summary>
        /// Like every published property here, reads and writes pass through the shared descriptor
        /// instead of touching the data buffer directly.
        /// </summary>
        public string Name
        {
            get
            {
                return Properties.NameProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.NameProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public string Description
        {
            get
            {
                return Properties.DescriptionProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.DescriptionProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// The descriptor declares an inclusive range of 0 to 1 for this value.
        /// </summary>
        public double Discount
        {
            get
            {
                return Properties.DiscountProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.DiscountProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// Null means no effective date is set; the descriptor converts between the nullable form
        /// and its property value.
        /// </summary>
        public TimeFrame? EffectiveDate
        {
            get
            {
                return Properties.EffectiveDateProperty.GetDescriptor().GetNullableValue(this);
            }
            set
            {
                Properties.EffectiveDateProperty.GetDescriptor().SetNullableValue(this, value);
            }
        }

        /// <summary>
        /// The same RateDefinition instance is returned every time, read inside a synchronization
        /// scope.
        /// </summary>
        public RateDefinition Rates
        {
            get
            {
                using (this.OpenSynchronizationScope())
                    return this.rates;
            }
        }

        /// <summary>
        /// The element has no currency of its own; it always reports its parent library's currency.
        /// </summary>
        public Currency Currency
        {
            get
            {
                return this.ParentLibrary.Currency;
            }
        }

        public void CopyTo(ScheduledRateTableElement target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(ScheduledRateTableElement target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing unless the options ask for content. Otherwise the full exported content of
        /// this element is imported into the target, with CoreDataFlags.None passed as the import
        /// flags.
        /// </summary>
        void ICopyProcessor<ScheduledRateTableElement, CopyOptions>.CopyTo(ScheduledRateTableElement target, CopyOptions options)
        {
            if (options.Content == false)
                return;

            target.ImportContent(this.ExportContent(), CoreDataFlags.None);
        }

        public AccessTagSet AccessTags
        {
            get
            {
                return this.CoreGetAccessTags();
            }
        }

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            this.CoreSetAccessTags(accessTags);
        }

        /// <summary>
        /// Gives the generic standard rate definition the timescale and precision it needs by
        /// asking its owning element.
        /// </summary>
        public sealed class RateDefinition : StandardRateDefinition<ScheduledRateTableElement>
        {
            internal RateDefinition(ScheduledRateTableElement parent) : base(parent)
            {
            }

            internal override TimeUnit InternalTimescale => this.Parent.InternalTimescale;

            /// <summary>
            /// The element's precision is a plain int, so through this path the nullable result is
            /// never null.
            /// </summary>
            internal override int? InternalRatePrecision => this.Parent.InternalRatePrecision;
        }

        /// <summary>
        /// Exposes the same Rates instance to the provider interface, hidden from debugger windows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        StandardRateDefinition IStandardRateProvider.StandardRates { get { return this.Rates; } }

        /// <summary>
        /// Only to be used by the <see cref="StandardRateDefinition"/>, since it can only find its parent, which is the owner of the definition (<see cref="ScheduledRateTableElement"/>) in its parent.
        /// </summary>
        internal TimeUnit InternalTimescale => base.Parent.InternalTimescale;

        /// <summary>
        /// Only to be used by the <see cref="StandardRateDefinition"/>, since it can only find its parent, which is the owner of the definition (<see cref="ScheduledRateTableElement"/>) in its parent.
        /// </summary>
        internal int InternalRatePrecision => this.ParentWorkspace.SystemSettings.ScheduledRateDisplayDecimals;

        /// <summary>
        /// Whether a library currency change is needed is decided by the rates alone, and Change
        /// applies the operation only to them.
        /// </summary>
        bool ILibraryCurrencyChangeTarget.NeedsChange()
        {
            return this.rates.NeedsLibraryCurrencyChange();
        }

        void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
        {
            this.rates.LibraryCurrencyChange(operation);
        }
        #endregion
    }

    partial class ScheduledRateTableElement
    {
        /// <summary>
        /// Names the generic detail flags for this entity: Detail1 carries discrete rates and
        /// Detail2 carries escalations.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            /// <summary>
            /// Master, access tags and both detail parts together request every kind of data the
            /// element exchanges.
            /// </summary>
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;

            private DataFlags()
            {
            }
        }

        /// <summary>
        /// Maps property ids to descriptors in a fixed order. The element's four own properties
        /// come first, then any standard rate property, and last the base lookup. For example, an
        /// id that matches none of the four but is a rate property is answered by
        /// StandardRateDefinition.Properties.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            private Descriptor()
            {
            }

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == (BOPropertyId)PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();

                if (propertyId == (BOPropertyId)PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();

                if (propertyId == (BOPropertyId)PropertyIds.Discount)
                    return Properties.DiscountProperty.GetDescriptor();

                if (propertyId == (BOPropertyId)PropertyIds.EffectiveDate)
                    return Properties.EffectiveDateProperty.GetDescriptor();

                IBOPropertyDescriptor descriptor;
                if ((descriptor = StandardRateDefinition.Properties.TryGetDescriptor(propertyId)) != null)
                    return descriptor;

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Holds one shared descriptor per published property. Each reads and writes the element's
        /// data buffer directly.
        /// </summary>
        public sealed class Properties : BusinessObject.Properties
        {
            private Properties()
            {
            }

            public sealed class NameProperty : BONamePropertyDescriptor<ScheduledRateTableElement>
            {
                /// <summary>
                /// Created once per type and returned by GetDescriptor, so every element shares the
                /// same descriptor instance.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NameProperty()
                {
                }

                protected override BOPropertyValue<string> CoreGetValue(ScheduledRateTableElement component)
                {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(ScheduledRateTableElement component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ScheduledRateTableElement>
            {
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty()
                {
                }

                protected override BOPropertyValue<string> CoreGetValue(ScheduledRateTableElement component)
                {
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(ScheduledRateTableElement component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Description = value.Value;
                }
            }

            public sealed class DiscountProperty : BOFactorPropertyDescriptor<ScheduledRateTableElement>
            {
                private static readonly DiscountProperty sharedDescriptor = new DiscountProperty();

                public static DiscountProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DiscountProperty() : base(PropertyIds.Discount)
                {
                }

                /// <summary>
                /// Limits the discount to 0 through 1 with both ends allowed, whatever the
                /// component context.
                /// </summary>
                protected override ValueRange<double> CoreGetRange(Model.General.IComponentContext context)
                {
                    return Range(0, 1, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<double> CoreGetValue(ScheduledRateTableElement component)
                {
                    return component.dataBuffer.Discount;
                }

                protected override void CoreSetValue(ScheduledRateTableElement component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.Discount = value.Value;
                }
            }

            public sealed class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<ScheduledRateTableElement>
            {
                private static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();

                public static EffectiveDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes null to the base constructor, unlike the discount descriptor, which
                /// passes its property id.
                /// </summary>
                private EffectiveDateProperty() : base(null)
                {
                }

                /// <summary>
                /// The stored nullable date is converted into a property value for the descriptor
                /// framework.
                /// </summary>
                protected override BOPropertyValue<TimeFrame> CoreGetValue(ScheduledRateTableElement component)
                {
                    return component.dataBuffer.EffectiveDate.ToPropertyValue();
                }

                protected override void CoreSetValue(ScheduledRateTableElement component, BOPropertyValue<TimeFrame> value)
                {
                    // The incoming value is stored through ToNullable, so the buffer keeps the
                    // date in its nullable form.
                    component.dataBuffer.EffectiveDate = value.ToNullable();
                }
            }
        }
    }
}
