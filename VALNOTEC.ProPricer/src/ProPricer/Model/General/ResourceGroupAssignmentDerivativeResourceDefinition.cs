/*
 * Describes a derivative resource definition row in a resource group assignment table, along with
 * how its properties are found, read, written and checked. Descriptor.GetPropertyDescriptor maps
 * each property id to a shared descriptor singleton in Properties. Each descriptor reads and
 * writes the entity's data buffer through GetDataBuffer, and most of them become read-only while
 * no resource is set. Rules supplies one static rule array, and its UniqueKeyRule compares the
 * row's key data with the key data of its siblings in the parent collection.
 * ProposalFactorResolver works out a factor once per proposal and factor, then averages the table
 * or override rates over the weighted rate periods of a time frame.
 */
using System;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>Defines a generic collection element for dealing with resource assignment tables.</summary>
    public abstract class ResourceGroupAssignmentDerivativeResourceDefinition : ChildEntity
    {
        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive concrete
        /// definitions.
        /// </summary>
        internal ResourceGroupAssignmentDerivativeResourceDefinition() { }

        /// <summary>
        /// Maps a property id to its descriptor. Plain ids get their shared singleton. The two
        /// field families are matched by base id through TryGetDescriptor, which also accepts
        /// Int32-indexed ids. Any id not handled here falls through to the base lookup.
        /// </summary>
        internal class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Resource)
                    return Properties.ResourceProperty.GetDescriptor();
                // An id with the ResourceField base but a non-Int32 index fails here and carries
                // on to the later checks, which end at the base lookup.
                if (Properties.ResourceFieldProperty.TryGetDescriptor(propertyId, out var result))
                    return result;
                if (Properties.ResourceAssignmentFieldProperty.TryGetDescriptor(propertyId, out result))
                    return result;
                if (propertyId == PropertyIds.BurdenPool)
                    return Properties.BurdenPoolProperty.GetDescriptor();
                if (propertyId == PropertyIds.Fee)
                    return Properties.FeeProperty.GetDescriptor();
                if (propertyId == PropertyIds.RateBand)
                    return Properties.RateBandProperty.GetDescriptor();
                if (propertyId == PropertyIds.Calendar)
                    return Properties.CalendarProperty.GetDescriptor();
                if (propertyId == PropertyIds.Currency)
                    return Properties.CurrencyProperty.GetDescriptor();
                if (propertyId == PropertyIds.DefaultFactor)
                    return Properties.DefaultFactorProperty.GetDescriptor();
                if (propertyId == PropertyIds.Factor)
                    return Properties.FactorProperty.GetDescriptor();
                // This is reached by every id not listed above, for example the ChildEntity and
                // BusinessObject properties that this type inherits.
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>Determines how to validate derivative resource definition objects.</summary>
        public abstract class Rules
        {
            /// <summary>
            /// Rules has no instance state. The private protected constructor only keeps it from
            /// being created outside derived types in this assembly.
            /// </summary>
            private protected Rules() { }

            /// <summary>
            /// Returns the same array instance on every call, so all callers share it and any
            /// change made to it would affect every caller.
            /// </summary>
            internal static BOValidationRule[] GetRules() => rules;

            /// <summary>
            /// Built once during type initialization. The rules take the same singleton descriptors
            /// that Descriptor returns, so a rule and a property lookup refer to the same
            /// descriptor instance. The resource rule is given both the resource and the rate band
            /// descriptors.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new General.Rules.BORequiredPropertyRule(Properties.ResourceProperty.GetDescriptor()),
                new UniqueKeyRule(),
                new General.Rules.BOProposalResourceRule(Properties.ResourceProperty.GetDescriptor(), Properties.RateBandProperty.GetDescriptor(), true),
                new General.Rules.BOResourceInfoMapRule(),
                new General.Rules.BOProposalRateBandRule(Properties.RateBandProperty.GetDescriptor()),
                new General.Rules.BOProposalBurdenPoolRule(Properties.BurdenPoolProperty.GetDescriptor()),
                new General.Rules.BOProposalFactorRule(Properties.FactorProperty.GetDescriptor())
            };

#pragma warning disable CA1034, RCS1220 // Nested types should not be visible

            /// <summary>Determines a derivative resource definition object has a unique key.</summary>
            public sealed class UniqueKeyRule : General.Rules.BOUniqueKeyRule
            {
                /// <summary>
                /// The constructor is internal, so instances come only from the shared rules array
                /// above.
                /// </summary>
                internal UniqueKeyRule() { }

                /// <summary>
                /// Lists the properties whose change should trigger this check again. It names the
                /// same seven properties that SetErrorInfo can report. Fee, Factor and
                /// DefaultFactor are not listed, so edits to those do not mark this rule as
                /// dependent.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(
                        PropertyIds.Resource,
                        PropertyIds.ResourceField,
                        PropertyIds.PrpResourceField,
                        PropertyIds.BurdenPool,
                        PropertyIds.RateBand,
                        PropertyIds.Calendar,
                        PropertyIds.Currency
                    );
                }

                /// <summary>
                /// Scans every item in the parent collection and fails at the first sibling whose
                /// buffer key data equals this row's, with currency compared by its actual value.
                /// The ReferenceEquals test skips the row itself; without it every row would match
                /// itself and always fail. Example: if two rows share the same key data, each one
                /// fails when validated, because each finds the other. Validating a whole
                /// collection this way costs n squared comparisons.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref VALNOTEC.ProPricer.Model.General.BOValidationRuleError errorInfo)
                {
                    // The cast needs the component to implement
                    // IResourceGroupAssignmentDerivativeResourceDefinition; any other
                    // BusinessObject throws InvalidCastException.
                    var resourceDefinition = (IResourceGroupAssignmentDerivativeResourceDefinition)component;
                    var assignment = resourceDefinition.ParentCollection;

                    foreach (var otherDefinition in assignment.ItemsCore())
                        if (!ReferenceEquals(otherDefinition, resourceDefinition) &&
                            otherDefinition.GetDataBuffer().KeyDataEquals(resourceDefinition.GetDataBuffer(), Core.DataBuffers.CurrencyComparison.ActualValue))
                        {
                            // Stops at the first duplicate found, so the remaining siblings are
                            // not inspected.
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }

                    return true;
                }

                 /// <summary>
                 /// Marks the key properties as invalid. Resource, both field sets and burden pool
                 /// are always added. Rate band is added only when the proposal has an actual band
                 /// rate table. Calendar is added only when it is defined and the rate type is
                 /// Hours. Currency is added only in a multi-currency proposal with a currency set.
                 /// Example: a Cost-rate row in a single-currency proposal with no band table
                 /// reports exactly four properties.
                 /// </summary>
                 internal override void SetErrorInfo(BusinessObject component, ref VALNOTEC.ProPricer.Model.General.BOValidationRuleError errorInfo, String errorMessage)
                {
                    // This cast targets the core interface because Resource, RateType,
                    // ParentProposal and the other values are read from it here.
                    var derivativeResourceDefinition = (Core.ICoreResourceGroupAssignmentDerivativeResourceDefinition)component;

                    errorInfo.Message = errorMessage;
                    errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource, derivativeResourceDefinition.Resource);
                    errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, derivativeResourceDefinition.ResourceFields);
                    errorInfo.InvalidProperties.Add(PropertyIds.PrpResourceField, BOPropertyDescription.PrpResourceField, derivativeResourceDefinition.ResourceAssignmentFields);
                    errorInfo.InvalidProperties.Add(PropertyIds.BurdenPool, BOPropertyDescription.BurdenPool, derivativeResourceDefinition.BurdenPool);

                    if (derivativeResourceDefinition.ParentProposal.ActualBandRateTable != null)
                        errorInfo.InvalidProperties.Add(PropertyIds.RateBand, BOPropertyDescription.RateBand, derivativeResourceDefinition.RateBand);
                    // Uses the same IsUndefined test that the calendar descriptor applies, so the
                    // calendar is reported only when it is meaningful for this row.
                    if (!Properties.CalendarProperty.GetDescriptor().IsUndefined(derivativeResourceDefinition) &&
                        derivativeResourceDefinition.RateType == Data.RateType.Hours)
                            errorInfo.InvalidProperties.Add(PropertyIds.Calendar, BOPropertyDescription.Calendar, derivativeResourceDefinition.Calendar);
                    if (derivativeResourceDefinition.ParentProposal.UseMultiCurrency &&
                        derivativeResourceDefinition.Currency != null)
                            errorInfo.InvalidProperties.Add(PropertyIds.Currency, BOPropertyDescription.Currency, derivativeResourceDefinition.Currency);
                }
            }

#pragma warning restore CA1034, RCS1220
        }

        /// <summary>Describes available properties of derivative resource definition objects.</summary>
        public abstract class Properties : BusinessObject.Properties
        {
            /// <summary>
            /// The constructor is internal, so Properties serves only as a holder for the nested
            /// descriptor types.
            /// </summary>
            internal Properties() { }

            /// <summary>
            /// Shared by both field descriptors for their context-level read-only state. It
            /// resolves the descriptor's field definition in the given context. If the proposal's
            /// resource info map binds that field, it returns a dynamic true. Otherwise it returns
            /// a fixed false, so unbound fields never become read-only at context level.
            /// </summary>
            private static BOPropertyAttribute<bool> IsPropertyReadOnly(Core.ResourceFieldValueRulePropertyDescriptorBase<IResourceGroupAssignmentDerivativeResourceDefinition> property, IComponentContext context)
            {
                var fieldDefinition = property.InternalGetFieldDefinition(context);
                return context.Proposal.ResourceInfoMap.IsResourceBoundInternal(fieldDefinition)
                    ? BOPropertyAttribute.Dynamic(true)
                    : BOPropertyAttribute.Fixed(false);
            }

#pragma warning disable CA1034, RCS1220 // Nested types should not be visible

            /// <summary>Identifies the Resource that was used as the source of Resource Info for a WorkPackage Resource Definition object.</summary>
            public sealed class ResourceProperty : Model.Core.BOProposalResourcePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                /// <summary>
                /// Returns the single instance that Descriptor, the rules and the other callers all
                /// share.
                /// </summary>
                public static ResourceProperty GetDescriptor() => sharedDescriptor;

                private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();

                private ResourceProperty() : base(PropertyIds.Resource) { }

                /// <summary>
                /// Reads the resource straight from the data buffer.
                /// </summary>
                protected override BOPropertyValue<Resource> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().Resource;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<Resource> value)
                {
                    // Writes through the buffer's SetResource method instead of assigning a
                    // property, with true passed as the second argument.
                    component.GetDataBuffer().SetResource(value.Value, true);
                }
                /// <summary>
                /// Supplies the row's current rate band to the base resource descriptor.
                /// </summary>
                protected override RateBand GetRateBandValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().RateBand;
                }
            }

            public sealed class BurdenPoolProperty : Model.Core.BOProposalBurdenPoolOverridePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static BurdenPoolProperty GetDescriptor() => sharedDescriptor;

                private static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();

                private BurdenPoolProperty() : base(null) { }

                /// <summary>
                /// At context level, read-only is built from the data model's
                /// SupportsBurdenRateOverride flag, so the model setting decides whether burden
                /// pools can be overridden at all.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Create(true, Data.DataModel.SupportsBurdenRateOverride == false);
                }
                /// <summary>
                /// At row level, the burden pool is read-only until a resource is assigned. Fee,
                /// rate band, currency and both field descriptors use the same test.
                /// </summary>
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetResource() == null;
                }
                protected override BOPropertyValue<BurdenPool> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().BurdenPool;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<BurdenPool> value)
                {
                    component.GetDataBuffer().BurdenPool = value.Value;
                }
            }

            public sealed class CalendarProperty : Model.Core.BOCalendarOverridePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static CalendarProperty GetDescriptor() => sharedDescriptor;

                private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();

                private CalendarProperty() : base(null) { }

                /// <summary>
                /// The context level reports a dynamic true, so the row-level overload below
                /// decides.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    // The calendar is editable only when a resource is set and the rate type is
                    // Hours. Example: a row with a resource but the Cost rate type stays
                    // read-only.
                    return component.GetResource() == null || component.GetDataBuffer().RateType != Data.RateType.Hours;
                }
                protected override BOPropertyValue<AccountingCalendar> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().Calendar;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<AccountingCalendar> value)
                {
                    component.GetDataBuffer().Calendar = value.Value;
                }

                protected override bool CoreSupportsActualValue() => true;
                /// <summary>
                /// The actual value is computed by the core entity through GetActualCalendar rather
                /// than read from the buffer, so it can differ from the stored value.
                /// </summary>
                protected override BOPropertyValue<AccountingCalendar> CoreGetActualValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.ToCore().GetActualCalendar();
                }
            }

            public sealed class FeeProperty : Model.Core.BOProposalFeeOverridePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static FeeProperty GetDescriptor() => sharedDescriptor;

                private static readonly FeeProperty sharedDescriptor = new FeeProperty();

                private FeeProperty() : base(null) { }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component) => component.GetResource() == null;
                /// <summary>
                /// The buffer holds the fee as a nullable double. ToPropertyValue converts it on
                /// read and ToNullable converts it back on write, so an absent fee survives the
                /// round trip.
                /// </summary>
                protected override BOPropertyValue<Double> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return BOPropertyValue.ToPropertyValue(component.GetDataBuffer().Fee);
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<Double> value)
                {
                    component.GetDataBuffer().Fee = BOPropertyValue.ToNullable(value);
                }

                protected override bool CoreSupportsActualValue() => true;
                protected override BOPropertyValue<Double> CoreGetActualValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    // Like the calendar, the actual fee comes from the core entity, not from the
                    // buffer field.
                    return BOPropertyValue.ToPropertyValue(component.ToCore().GetActualFee());
                }
            }

            public sealed class RateBandProperty : Model.Core.BOProposalRateBandOverridePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static RateBandProperty GetDescriptor() => sharedDescriptor;

                private static readonly RateBandProperty sharedDescriptor = new RateBandProperty();

                private RateBandProperty() : base(null) { }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component) => component.GetResource() == null;
                protected override BOPropertyValue<RateBand> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().RateBand;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<RateBand> value)
                {
                    // Goes through SetRateBand instead of a plain assignment, the same pattern
                    // that SetResource uses.
                    component.GetDataBuffer().SetRateBand(value.Value);
                }
            }

            public sealed class CurrencyProperty : Model.Core.BOProposalCurrencyPropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static CurrencyProperty GetDescriptor() => sharedDescriptor;

                private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

                private CurrencyProperty() : base(null) { }

                /// <summary>
                /// A currency exists only for the Cost rate type. An Hours row, for example,
                /// reports its currency as undefined.
                /// </summary>
                protected override bool CoreIsUndefined(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.RateType != Data.RateType.Cost;
                }
                /// <summary>
                /// Unlike the other descriptors, this one has no context-level override here, so
                /// the context-level read-only state comes from the base descriptor.
                /// </summary>
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetResource() == null;
                }
                protected override Currency GetValueCore(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().Currency;
                }

                protected override Currency GetActualValueCore(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    // Gives null for rows that are not Cost. This matches CoreIsUndefined, so no
                    // actual currency appears where none is defined.
                    return component.RateType == Data.RateType.Cost ? base.GetActualValueCore(component) : null;
                }

                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<Currency> value)
                {
                    component.GetDataBuffer().Currency = value.Value;
                }
            }

            /// <summary>Identifies a resource field value assignment item of a derivative resource definition object.</summary>
            /// <remarks>Note that this property is a "constructed" property, and therefore returns an individual instance for each occurrence.</remarks>
            /// <seealso cref="PropertyIds.ResourceField" />
            public sealed class ResourceFieldProperty : Model.Core.ResourceFieldValueRulePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                #region Factory

                public static ResourceFieldProperty GetDescriptor() => sharedDescriptor;

                /// <summary>
                /// Makes a new descriptor on each call with an indexed id, so two calls with the
                /// same index give distinct instances.
                /// </summary>
                public static ResourceFieldProperty GetDescriptor(int index) => new ResourceFieldProperty(BaseId.Indexed(index));

                /// <summary>
                /// Accepts an id whose base equals BaseId. With no index it returns the shared
                /// descriptor; with an Int32 index it returns a new indexed descriptor. Any other
                /// index type, or another base, returns false with a null value.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    if (propertyId.Base == BaseId)
                    {
                        if (propertyId.HasIndex == false) { value = sharedDescriptor; return true; }
                        else if (propertyId.HasIndexOfType<Int32>()) { value = new ResourceFieldProperty(propertyId); return true; }
                    }

                    value = null;
                    return false;
                }

                #endregion

                private ResourceFieldProperty(BOPropertyId id) : base(id) { }

                /// <summary>
                /// Context-level read-only comes from the shared helper, so a field bound through
                /// the resource info map is marked dynamic.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => IsPropertyReadOnly(this, context);
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetResource() == null;
                }

                /// <summary>
                /// The field values live in the buffer's ResourceFields rule buffer; the base
                /// descriptor reads and writes through it.
                /// </summary>
                internal override Core.DataBuffers.ResourceFieldsRuleBuffer CoreGetValueBuffer(
                        IResourceGroupAssignmentDerivativeResourceDefinition component) =>
                    component.GetDataBuffer().ResourceFields;

                /// <summary>
                /// Static initializers run in textual order, so BaseId is set before
                /// sharedDescriptor is built from it. Moving sharedDescriptor above this line would
                /// build it with an unset id.
                /// </summary>
                public static readonly BOCorePropertyId BaseId = DefaultBaseId;
                private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);
            }

            /// <summary>Identifies a resource assignment field value assignment item of a derivative resource definition object.</summary>
            /// <remarks>Note that this property is a "constructed" property, and therefore returns an individual instance for each occurrence.</remarks>
            /// <seealso cref="PropertyIds.PrpResourceField" />
            public sealed class ResourceAssignmentFieldProperty : Model.Core.PrpResourceFieldValueRulePropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                #region Factory

                /// <summary>
                /// Works like ResourceFieldProperty, but its values come from the buffer's
                /// ResourceAssignmentFields.
                /// </summary>
                public static ResourceAssignmentFieldProperty GetDescriptor() => sharedDescriptor;

                public static ResourceAssignmentFieldProperty GetDescriptor(int index) => new ResourceAssignmentFieldProperty(BaseId.Indexed(index));

                /// <summary>
                /// Uses the same matching rules as ResourceFieldProperty.TryGetDescriptor, against
                /// this type's own BaseId.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    if (propertyId.Base == BaseId)
                    {
                        if (propertyId.HasIndex == false) { value = sharedDescriptor; return true; }
                        else if (propertyId.HasIndexOfType<Int32>()) { value = new ResourceAssignmentFieldProperty(propertyId); return true; }
                    }

                    value = null;
                    return false;
                }

                #endregion

                private ResourceAssignmentFieldProperty(BOPropertyId id) : base(id) { }

                /// <summary>
                /// Uses the same resource-binding check as the resource field descriptor.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => IsPropertyReadOnly(this, context);
                protected override bool CoreIsReadOnly(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetResource() == null;
                }

                internal override Core.DataBuffers.ResourceFieldsRuleBuffer CoreGetValueBuffer(
                        IResourceGroupAssignmentDerivativeResourceDefinition component) =>
                    component.GetDataBuffer().ResourceAssignmentFields;

                /// <summary>
                /// Declared before sharedDescriptor for the same initialization-order reason as in
                /// ResourceFieldProperty.
                /// </summary>
                public static readonly BOCorePropertyId BaseId = DefaultBaseId;
                private static readonly ResourceAssignmentFieldProperty sharedDescriptor = new ResourceAssignmentFieldProperty(BaseId);
            }

            public sealed class DefaultFactorProperty : Model.Core.BOResourceGroupDefaultFactorPropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static DefaultFactorProperty GetDescriptor() => sharedDescriptor;

                private static readonly DefaultFactorProperty sharedDescriptor = new DefaultFactorProperty();

                private DefaultFactorProperty() : base(null) { }

                /// <summary>
                /// Returns the stored default factor from the buffer unchanged.
                /// </summary>
                protected override BOPropertyValue<Double> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().DefaultFactor;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<Double> value)
                {
                    // Stores value.Value directly, with no nullable conversion of the kind the fee
                    // uses.
                    component.GetDataBuffer().DefaultFactor = value.Value;
                }
            }

            public sealed class FactorProperty : Model.Core.BOProposalFactorPropertyDescriptor<IResourceGroupAssignmentDerivativeResourceDefinition>
            {
                public static FactorProperty GetDescriptor() => sharedDescriptor;

                private static readonly FactorProperty sharedDescriptor = new FactorProperty();

                /// <summary>
                /// Like ResourceProperty, this passes its property id to the base, whereas most of
                /// the other descriptors pass null.
                /// </summary>
                private FactorProperty() : base(PropertyIds.Factor) { }

                protected override BOPropertyValue<Factor> CoreGetValue(IResourceGroupAssignmentDerivativeResourceDefinition component)
                {
                    return component.GetDataBuffer().Factor;
                }
                protected override void CoreSetValue(IResourceGroupAssignmentDerivativeResourceDefinition component, BOPropertyValue<Factor> value)
                {
                    component.GetDataBuffer().Factor = value.Value;
                }
            }

#pragma warning restore CA1034, RCS1220
        }

#region Element Collections

        /// <summary>
        /// A rules collection for resource field values, tied to the shared ResourceFieldProperty
        /// descriptor so that its entries use that descriptor's field definitions.
        /// </summary>
        internal sealed class ResourceFieldCollection : Model.Core.ResourceFieldsRules<IResourceGroupAssignmentDerivativeResourceDefinition>
        {
            internal ResourceFieldCollection(IResourceGroupAssignmentDerivativeResourceDefinition parent) : base(parent) { }

            protected override Model.Core.ResourceFieldValueRulePropertyDescriptorBase<IResourceGroupAssignmentDerivativeResourceDefinition> GetFieldDescriptor()
            {
                return Properties.ResourceFieldProperty.GetDescriptor();
            }
        }

        /// <summary>
        /// The same arrangement for resource assignment field values, using the shared
        /// ResourceAssignmentFieldProperty descriptor.
        /// </summary>
        internal sealed class ResourceAssignmentFieldCollection : Model.Core.PrpResourceFieldsRules<IResourceGroupAssignmentDerivativeResourceDefinition>
        {
            internal ResourceAssignmentFieldCollection(IResourceGroupAssignmentDerivativeResourceDefinition parent) : base(parent) { }

            protected override Model.Core.ResourceFieldValueRulePropertyDescriptorBase<IResourceGroupAssignmentDerivativeResourceDefinition> GetFieldDescriptor()
            {
                return Properties.ResourceAssignmentFieldProperty.GetDescriptor();
            }
        }

#endregion
    }

    /// <summary>
    /// Holds what is needed to turn a factor into a number. If the factor or the proposal's factor
    /// rate table is missing, provider stays null and every result is the default factor.
    /// </summary>
    public struct ProposalFactorResolver
    {
        private Proposal proposal;
        private double defaultFactor;
        private FactorRateTableElement provider;
        private FactorRateOverride overrideProvider;

        internal ProposalFactorResolver(Proposal proposal, Factor factor, double defaultFactor)
        {
            // Clears every field first, so the struct is fully assigned even when the constructor
            // returns early.
            this = default;
            this.defaultFactor = defaultFactor;

            if (factor == null)
                return;
            // This point is reached only with a non-null factor, and it reads from proposal, so
            // proposal must not be null by then.
            var frt = proposal.FactorRateTable;
            if (frt == null)
                return;

            // proposal is kept only when a table exists. GetFactor reads it only when provider is
            // non-null, which can happen only on this path.
            this.proposal = proposal;
            // Find may fail to locate the factor. In that case provider stays null and the factor
            // acts as the constant default.
            provider = frt.Elements.Find(factor);
            // The override is looked up on its own, so a factor can have table rates with or
            // without an override.
            overrideProvider = proposal.FactorRateOverrides.Find(factor);
        }

        public FactorRateTableElement Provider => provider;
        public FactorRateOverride OverrideProvider => overrideProvider;
        public double DefaultFactor => defaultFactor;
        /// <summary>
        /// Gives the default factor when there is no provider. Otherwise it gives null, because the
        /// factor then depends on the period.
        /// </summary>
        public double? ConstantFactor => provider == null ? (double?)defaultFactor : null;

        /// <summary>
        /// Averages the rates over the weighted rate periods of the given time frame. Each period
        /// takes its override rate when one is present and not null, otherwise the table rate.
        /// Every weight counts toward the divisor, but only periods with a rate add to the sum.
        /// Example: weights 2 and 3 with rates 1.1 and none give 2.2 divided by 5, which is 0.44.
        /// If no period has a rate, the result is the default factor.
        /// </summary>
        public double GetFactor(Data.TimeFrame period)
        {
            if (provider != null)
            {
                var ts = provider.Timescale;
                double? weightedSum = null;
                Int32 numPeriods = 0;
                foreach (var pair in proposal.GetWeightedRatePeriods(period, ts))
                {
                    // The null-conditional together with ?? means a missing override, or an
                    // override with no rate for that period, falls back to the table's rate.
                    double? element = overrideProvider?.Rates[pair.Key] ?? provider.Rates[pair.Key];
                    numPeriods += pair.Value;
                    if (element.HasValue)
                    {
                        // weightedSum starts as null, not 0, so that the case where no period has
                        // a value can be told apart at the end.
                        if (weightedSum == null) weightedSum = 0;
                        weightedSum += element.Value * pair.Value;
                    }
                }
                // If every weight is zero but some period has a value, this divides 0 by 0 and
                // gives NaN.
                if (weightedSum != null)
                    return weightedSum.Value / numPeriods;
            }
            // Reached when there is no provider or no period had a rate.
            return defaultFactor;
        }
    }
}
