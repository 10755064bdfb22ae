/*
 * Models one composite entry of a rate table, whose rate for a period is the sum of its base
 * elements' rates, each scaled by a factor. Each base element names a resource that must exist in
 * the parent table's base rate table, and its rate is looked up there. Content moves between data
 * objects and the internal data buffer through UpdateContent and PushContent, with master fields
 * (the rate period) and detail fields (the base elements) selected by data flags. Copy, base-table
 * change and currency-switch checks make sure every base element's resource exists in the relevant
 * base table and that cost-rate currencies agree. Nested descriptor, property and rule classes
 * expose BaseDate, Extend, Resource and Factor to the generic property and validation machinery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Operations;
using static VALNOTEC.ProPricer.Model.General.Extensions;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The rate is defined only inside the element's own rate period (base date plus extend) and is
    /// summed from the owned base element collection.
    /// </summary>
    [BODescriptorTypeAttribute(typeof(Descriptor))]
    public sealed class CompositeRateTableElement : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement,
        CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMObject,
        IMultiBaseResourceRateTableElementAssociation, IDerivedResourceRateTableElement, ICoreDerivedResourceRateTableElement, ICopyProcessor<CompositeRateTableElement, CopyOptions>, IRateSource, ICoreBaseResourceRateTableElement
    {
        /// <summary>
        /// Created in OnPreInitialize and released in DisposeChildContent; every content, copy and
        /// rate path reads it.
        /// </summary>
        private BaseElementCollection baseElements;

        #region Construction

        private CompositeRateTableElement() { }

        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            // Passed by ref so the collection helper can assign the field and bind the collection
            // to this element as its parent.
            BaseElementCollection.Initialize(ref baseElements, this);
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
        }

        #endregion
        #region Content

        /// <summary>
        /// Each flag loads only its own part. Master loads the rate period, converted with the
        /// parent table's timescale. Detail replaces the base elements.
        /// </summary>
        protected override void UpdateContent(CompositeRateTableElementData source)
        {
            base.UpdateContent(source);
            if (source.GetDataFlags(CoreDataFlags.Master))
                dataBuffer.RatePeriod.UpdateContent(source.Rates.Period, InternalTimescale);
            if (source.GetDataFlags(CoreDataFlags.Detail))
                baseElements.UpdateContent(source.Rates.BaseElements);
        }

        /// <summary>
        /// Mirrors UpdateContent, so a data object requested with only Master or only Detail gets
        /// only that part filled.
        /// </summary>
        protected override void PushContent(CompositeRateTableElementData target)
        {
            base.PushContent(target);
            if (target.GetDataFlags(CoreDataFlags.Master))
                dataBuffer.RatePeriod.PushContent(ref target.Rates.Period);
            if (target.GetDataFlags(CoreDataFlags.Detail))
                target.Rates.BaseElements = baseElements.GetContent();
        }

        /// <summary>
        /// Adds the rate period to the inherited master comparison, so a change to base date or
        /// extend alone still counts as a master change.
        /// </summary>
        protected override bool MasterDataEquals(CompositeRateTableElementDataBuffer x, CompositeRateTableElementDataBuffer y) =>
            base.MasterDataEquals(x, y) && x.RatePeriod.Equals(y.RatePeriod);

        #endregion 
        #region Data

        protected override void UpdateModificationFlags() => base.UpdateModificationFlags();

        /// <summary>
        /// Any add, remove or edit in the base element collection marks the detail part as
        /// modified. It also invalidates the Bases property, which makes BasesRequiredRule run
        /// again on the new item count.
        /// </summary>
        protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
        {
            editContext.SetModificationFlags(CoreDataFlags.Detail, true);
            ValidationManager.Invalidate(PropertyIds.Bases);
        }

        internal sealed class DataFlags : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement,
            CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMObject.DataFlags
        {
            /// <summary>
            /// Base elements travel as detail data, matching the Detail checks in UpdateContent and
            /// PushContent.
            /// </summary>
            internal const CoreDataFlags BaseElements = CoreDataFlags.Detail;
            /// <summary>
            /// Covers every part this element stores: master fields, resource fields and the base
            /// element detail.
            /// </summary>
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.Detail;
            private DataFlags() { }
        }

        /// <summary>
        /// Base elements are deleted with the same undo context as the element itself, so undoing
        /// the deletion restores them too.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            base.DeleteChildContent(undoContext);
            CoreComponent.DeleteChildContent(baseElements, undoContext);
        }

        protected override void DisposeChildContent()
        {
            base.DisposeChildContent();
            // The ref call lets the helper dispose the collection and clear the field, after the
            // inherited child content is disposed.
            CoreComponent.Dispose(ref baseElements);
        }

        protected override BOValidationRule[] GetValidationRules() => Rules.GetRules();

        #endregion
        #region Public interface

        /// <summary>
        /// Public access takes the synchronization scope and checks accessibility. Internal code
        /// uses InternalTimescale directly to skip both.
        /// </summary>
        public TimeUnit Timescale { [System.Diagnostics.DebuggerStepThrough]get { using (this.OpenSynchronizationScope()) { EnsureIsAccessible(); return InternalTimescale; } } }
        public TimeFrame BaseDate { get => Properties.BaseDateProperty.GetDescriptor().GetValue(this); set => Properties.BaseDateProperty.GetDescriptor().SetValue(this, value); }
        public int Extend { get => Properties.ExtendProperty.GetDescriptor().GetValue(this); set => Properties.ExtendProperty.GetDescriptor().SetValue(this, value); }
        public BaseElementCollection BaseElements { [System.Diagnostics.DebuggerStepThrough]get { using (this.OpenSynchronizationScope()) { EnsureIsAccessible(); return baseElements; } } }
        /// <summary>
        /// Yields one resource per base element, in collection order, and may include null for an
        /// element whose resource is not yet set.
        /// </summary>
        public IEnumerable<Resource> GetBaseResources() => BaseElements.ItemsCore().Select(e => e.Resource);

        #endregion
        #region Copying

        public void CopyTo(CompositeRateTableElement target) => this.DoCopyTo(target, CopyOptions.Default);
        public void CopyTo(CompositeRateTableElement target, CopyOptions options) => this.DoCopyTo(target, options);

        /// <summary>
        /// Does nothing unless content copying is requested. After validation, the target's current
        /// resource is saved and put back after the import, so the target keeps its own identity
        /// and takes only rates and bases. The currency is dropped when the target table is not
        /// multi-currency. For example, a source priced in a foreign currency copied into a
        /// single-currency table arrives with no currency of its own.
        /// </summary>
        void ICopyProcessor<CompositeRateTableElement, CopyOptions>.CopyTo(CompositeRateTableElement target, CopyOptions options)
        {
            if (!options.Content) return;
            EnsureCanOverwrite(target);
            var identity = target.dataBuffer.Resource;
            var source = ExportContent();
            if (source.CurrencyId.HasValue && !target.Parent.MultiCurrency) source.CurrencyId = null;
            target.ImportContent(source, CoreDataFlags.None);
            if (identity != null) target.dataBuffer.Resource = identity;
        }

        /// <summary>
        /// Throws before any data is written, so a failed copy leaves the target unchanged. Burden
        /// pool and base resources are checked only when the target table points at a different
        /// burden table or base rate table than this one.
        /// </summary>
        private void EnsureCanOverwrite(CompositeRateTableElement target)
        {
            this.EnsureSameComponentContext(target);

            var targetTable = target.Parent.BurdenRateTable;
            if (targetTable != Parent.BurdenRateTable)
            {
                if (dataBuffer.BurdenPool != null && targetTable.Elements.Find(dataBuffer.BurdenPool) == null)
                    throw new ProPricerException(BOPropertyExceptionMessage.BurdenPool_NotInRateTable);
            }

            var currentCurrency = RateCurrency;
            var targetBaseRateTable = target.Parent.BaseRateTable;
            if (targetBaseRateTable != Parent.BaseRateTable)
            {
                // Starts from this element's own currency. The first base element with a non-null
                // currency fills it if it is still empty, and any later mismatch throws. For
                // example, with no own currency and bases in USD, USD, EUR, the third element
                // throws; elements without a currency are skipped.
                var firstCurrency = currentCurrency;
                foreach (var item in BaseElements.items)
                {
                    // A resource missing from the target's base rate table throws here, because
                    // the copied composite could not compute a rate from it.
                    var element = (IRateCurrencyProvider)targetBaseRateTable.Elements.Find(item.DataBuffer.Resource);
                    if (element == null) throw new ProPricerException(BOPropertyExceptionMessage.Resource_NotInBaseRateTable);
                    var currency = element.RateCurrency;
                    if (currency != null)
                        if (firstCurrency == null) firstCurrency = currency;
                        else if (currency != firstCurrency) throw new ProPricerException(BOPropertyExceptionMessage.CompositeBaseElementsCurrencyNotMatch);
                }
            }
            // A currency other than the library currency cannot be carried into a table with
            // multi-currency disabled. Otherwise, a persisted target whose currency differs must
            // pass the same checks as a manual switch: to the new currency, or to a cost rate when
            // the source has none.
            if (currentCurrency != null && currentCurrency != target.GetLibrary().Currency && !target.Parent.MultiCurrency)
                throw new ProPricerException(BOExceptionMessage.Currency_CannotCopyToMultiDisabled);
            else if (target.IsPersistent() && currentCurrency != target.RateCurrency)
            {
                if (currentCurrency != null) ResourceRateTableElement.EnsureCanSwitchToCurrency(target, currentCurrency);
                else ResourceRateTableElement.EnsureCanSwitchToRateTypeCost(target);
            }
        }

        #endregion 
        #region IRateSource Members

        IRateProvider IRateSource.Provider => this;

        #endregion
        #region ICoreBaseResourceRateTableElement Members

        /// <summary>
        /// Multi-currency can be turned off only while this element has no explicit currency of its
        /// own.
        /// </summary>
        bool ICoreBaseResourceRateTableElement.CanDisableMultiCurrency()
        {
            return this.dataBuffer.Currency == null;
        }

        #endregion
        #region ICoreDerivedResourceRateTableElement Members

        /// <summary>
        /// Same rules as the copy check in EnsureCanOverwrite, but it reports failure by returning
        /// false instead of throwing. Each base resource must exist in the new table, and the
        /// non-null currencies of the new table's elements must agree with each other and with this
        /// element's currency.
        /// </summary>
        bool ICoreDerivedResourceRateTableElement.CanChangeBaseTable(IResourceRateTable newTable)
        {
            if (dataBuffer.Currency != null && !newTable.MultiCurrency) return false;

            var currency = RateCurrency;
            foreach (var item in BaseElements.items)
            {
                var identity = item.DataBuffer.Resource;
                var element = (IRateCurrencyProvider)newTable.Elements.Find(identity);
                if (element == null) return false;
                var currencyNeu = element.RateCurrency;
                if (currencyNeu != null)
                {
                    if (currency == null) currency = currencyNeu;
                    else if (currencyNeu != currency) return false;
                }
            }
            return true;
        }

        #endregion
        #region Internal interface

        /// <summary>
        /// The timescale belongs to the parent table, so every element of one table interprets
        /// periods in the same unit.
        /// </summary>
        internal TimeUnit InternalTimescale => Parent.InternalTimescale;
        /// <summary>
        /// The default rate path hands each base element's own CalculateRate to the general
        /// overload below.
        /// </summary>
        internal override Rate InternalGetRate(TimeFrame period) => InternalGetRate(period, (item, date) => item.CalculateRate(period));

        /// <summary>
        /// The delegate lets callers change how each base element is valued while keeping the same
        /// period check and summing.
        /// </summary>
        internal Rate InternalGetRate(TimeFrame period, Func<BaseElement, TimeFrame, double> calculateRate)
        {
            // Conversion comes first so the defined-range test compares periods in the table's
            // unit; a period outside the rate period gives Rate.Undefined instead of zero.
            period = period.ConvertTo(InternalTimescale);
            if (dataBuffer.RatePeriod.Defines(period))
                return new Rate(this, CalculateRate(period, calculateRate));
            return Rate.Undefined;
        }

        /// <summary>
        /// Plain sum over the base elements with no division or normalization; an empty collection
        /// gives 0.0.
        /// </summary>
        internal double CalculateRate(TimeFrame period, Func<BaseElement, TimeFrame, double> calculateRate)
        {
            var rate = 0.0;
            foreach (var item in baseElements.GetInternalIterator())
                rate += calculateRate(item, period);
            return rate;
        }

        #endregion
        /// <summary>
        /// One weighted part of a composite rate: a resource from the base rate table and the
        /// factor applied to its rate.
        /// </summary>
        [BODescriptorTypeAttribute(typeof(BaseElement.Descriptor))]
        public sealed class BaseElement : ChildEntity<CompositeRateTableElement, BaseElementCollection, BaseElement,
            CompositeRateDefinitionData.BaseElement, CompositeRateTableElementDataBuffer.BaseElement, BOEditContext<CompositeRateTableElementDataBuffer.BaseElement>>.BMObject
        {
            private BaseElement() { }

            /// <summary>
            /// The title is the resource's name, or a default when no resource is set.
            /// </summary>
            protected override String GetComponentTitle() => Resource.GetNameOrDefault();

            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();
                // A new base element starts with factor 1, so it contributes its base rate
                // unchanged until edited.
                dataBuffer.Factor = 1;
            }

            protected override void UpdateContent(CompositeRateDefinitionData.BaseElement source)
            {
                // The stored item id is resolved against the owning library's resources to get the
                // live Resource object.
                dataBuffer.Resource = ParentLibrary.Resources.Resolve(source.ItemId);
                dataBuffer.Factor = source.Factor;
            }

            protected override void PushContent(ref CompositeRateDefinitionData.BaseElement target)
            {
                // Reads dataBuffer.Resource.Id, so a resource must be set when content is pushed;
                // the required-property rule enforces this.
                target.ItemId = dataBuffer.Resource.Id;
                target.Factor = dataBuffer.Factor;
            }

            protected override bool DataEquals(CompositeRateTableElementDataBuffer.BaseElement x, CompositeRateTableElementDataBuffer.BaseElement y) =>
                x.Resource == y.Resource && x.Factor == y.Factor;

            protected override BOValidationRule[] GetValidationRules() => rules;
            /// <summary>
            /// Shared by all instances. Resource and Factor must both be set, and a resource may
            /// appear only once within the collection.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new General.Rules.BORequiredPropertyRule(Properties.ResourceProperty.GetDescriptor()),
                new General.Rules.BORequiredPropertyRule(Properties.FactorProperty.GetDescriptor()),
                new General.Rules.BOUniqueKeyRule<Resource>(Properties.ResourceProperty.GetDescriptor())
            };

            public Resource Resource
            {
                get => Properties.ResourceProperty.GetDescriptor().GetValue(this);
                set => Properties.ResourceProperty.GetDescriptor().SetValue(this, value);
            }
            /// <summary>
            /// Looked up on each access in the parent table's current base rate table; null when
            /// the resource is not there.
            /// </summary>
            public IResourceRateTableElement Element { get { using (OpenAccessibleScope()) return GetElement(); } }
            public double Factor { get => Properties.FactorProperty.GetDescriptor().GetValue(this); set => Properties.FactorProperty.GetDescriptor().SetValue(this, value); }
            public CompositeRateTable ParentTable => Parent.Parent;
            /// <summary>
            /// Parent.Parent is the composite table, since this object's parent is the composite
            /// element and that element's parent is the table.
            /// </summary>
            private IResourceRateTableElement GetElement() => ParentTable.BaseRateTable.Elements.Find(dataBuffer.Resource);

            /// <summary>
            /// Contributes zero when no resource is set or the base element's rate is undefined for
            /// the period. Otherwise it returns rate times factor; for example, a base rate of 40
            /// with factor 1.5 gives 60.
            /// </summary>
            internal double CalculateRate(TimeFrame period)
            {
                var rate = 0.0;
                if (dataBuffer.Resource != null)
                {
                    var element = GetElement();
                    var elementRate = element.GetRate(period);
                    if (elementRate.IsDefined)
                        rate = elementRate.Value * dataBuffer.Factor;
                }
                return rate;
            }

            /// <summary>
            /// Routes the Resource and Factor property ids to their shared descriptors; all other
            /// ids go to the base descriptor.
            /// </summary>
            private sealed class Descriptor : BODescriptor
            {
                public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
                {
                    if (propertyId == PropertyIds.Resource) return Properties.ResourceProperty.GetDescriptor();
                    if (propertyId == PropertyIds.Factor) return Properties.FactorProperty.GetDescriptor();
                    return base.GetPropertyDescriptor(propertyId);
                }
            }

            public sealed new class Properties : BusinessObject.Properties
            {
                private Properties() { }

                public new sealed class ResourceProperty : BOReferencePropertyDescriptor<BaseElement, Resource>
                {
                    [System.Diagnostics.DebuggerStepThrough]
                    public static ResourceProperty GetDescriptor() => sharedDescriptor;
                    private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
                    private ResourceProperty() : base(PropertyIds.Resource) { }

                    protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;
                    protected override BOPropertyValue<Resource> CoreGetValue(BaseElement component) => component.dataBuffer.Resource;

                    /// <summary>
                    /// Resolves the candidate resource in the base rate table first, and rejects it
                    /// if absent. The currency checks apply only when the candidate is a cost rate
                    /// and the table is multi-currency. A cost-rate composite needs the candidate's
                    /// currency to equal its own. Otherwise the candidate is compared only with the
                    /// first other base element whose element is a cost rate: a match ends the loop
                    /// and accepts, a mismatch throws.
                    /// </summary>
                    protected override void EnsureValidValue(BaseElement component, BOPropertyValue<Resource> value)
                    {
                        base.EnsureValidValue(component, value);

                        var element = component.ParentTable.BaseRateTable.Elements.Find(value.Value);
                        if (element == null)
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Resource_NotInBaseRateTable, false);
                        if (element.RateType.IsCostRate() && component.ParentTable.MultiCurrency)
                        {
                            if (component.Parent.RateType.IsCostRate())
                            {
                                if (element.RateCurrency != component.Parent.RateCurrency)
                                    throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.InvalidCompositeBaseElementCurrency, false);
                            }
                            else
                                foreach (BaseElement item in component.ParentCollection.items)
                                    if (item != component)
                                    {
                                        // Element can be null for a sibling whose resource is not
                                        // in the base table, so such siblings are skipped.
                                        var itemElement = item.Element;
                                        if (itemElement != null && itemElement.RateType.IsCostRate())
                                        {
                                            if (element.RateCurrency == itemElement.RateCurrency) break;
                                            else throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.InvalidCompositeBaseElementCurrency, false);
                                        }
                                    }
                        }
                    }

                    protected override void CoreSetValue(BaseElement component, BOPropertyValue<Resource> value) => component.dataBuffer.Resource = value.Value;
                }

                public sealed class FactorProperty : BOFactorPropertyDescriptor<BaseElement>
                {
                    [System.Diagnostics.DebuggerStepThrough]
                    public static FactorProperty GetDescriptor() => sharedDescriptor;
                    private static readonly FactorProperty sharedDescriptor = new FactorProperty();
                    /// <summary>
                    /// Unlike ResourceProperty, this passes null instead of a PropertyIds value to
                    /// the base constructor.
                    /// </summary>
                    private FactorProperty() : base(null) { }

                    /// <summary>
                    /// An empty factor is treated as 0.
                    /// </summary>
                    protected override Double? CoreGetEmptySubstitute() => 0;
                    /// <summary>
                    /// Valid factors lie between 0 and 10, with the bounds marked
                    /// RangeBounds.Exclusive.
                    /// </summary>
                    protected override ValueRange<Double> CoreGetRange(IComponentContext context) =>
                        Range(0, 10, RangeBounds.Exclusive);

                    protected override BOPropertyValue<Double> CoreGetValue(BaseElement component) => component.dataBuffer.Factor;
                    protected override void CoreSetValue(BaseElement component, BOPropertyValue<Double> value) => component.dataBuffer.Factor = value.Value;
                }
            }
        }

        /// <summary>
        /// Adds BaseDate and Extend to the property ids handled by the inherited element
        /// descriptor.
        /// </summary>
        private sealed new class Descriptor : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement,
            CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMObject.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.BaseDate) return Properties.BaseDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.Extend) return Properties.ExtendProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public sealed new class Rules : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement,
            CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMObject.Rules
        {
            internal static new BOValidationRule[] GetRules() => rules;
            /// <summary>
            /// Built once from the inherited element rules plus four composite rules: BaseDate and
            /// Extend are required, they are checked together, and at least one base element must
            /// exist.
            /// </summary>
            private static readonly BOValidationRule[] rules = ArrayHelper.Combine(ResourceRateTableElement<CompositeRateTableElement>.Rules.GetRules(),
                new BOValidationRule[]
                {
                    new General.Rules.BORequiredPropertyRule(Properties.BaseDateProperty.GetDescriptor()),
                    new General.Rules.BORequiredPropertyRule(Properties.ExtendProperty.GetDescriptor()),
                    new General.Rules.BOBaseDateExtendRule(Properties.BaseDateProperty.GetDescriptor(), Properties.ExtendProperty.GetDescriptor()),
                    new BasesRequiredRule()
                }
            );

            /// <summary>
            /// Fails when the collection has no permanent items and reports the error against the
            /// Bases property.
            /// </summary>
            public sealed class BasesRequiredRule : BOValidationRule
            {
                internal BasesRequiredRule() { }

                /// <summary>
                /// Reacting to Bases ties this rule to the invalidation done in
                /// OnChildCollectionEdited.
                /// </summary>
                protected override Boolean CoreIsDependentOf(BOPropertyId propertyId) => propertyId.IsAnyOf(PropertyIds.Bases);

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    if (((CompositeRateTableElement)component).BaseElements.PermanentItemCount == 0)
                    {
                        errorInfo.InvalidProperties.Add(PropertyIds.Bases, BOPropertyDescription.CompositeRateBases);
                        errorInfo.Message = BOExceptionMessage.CompositeRate_BasesRequired;
                        return false;
                    }
                    return true;
                }
            }
        }

        public new sealed class Properties : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement,
            CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMObject.Properties
        {
            private Properties() { }

            public new sealed class RateTypeProperty : ResourceRateTableElement<CompositeRateTableElement>.Properties.RateTypeProperty
            {
                internal RateTypeProperty() { }

                /// <summary>
                /// In a multi-currency table, switching this element to a currency is blocked if
                /// any cost-rate base element has a different currency. The inherited checks then
                /// still run. Item.Element is dereferenced directly, so every base resource is
                /// expected to exist in the base table.
                /// </summary>
                protected override void EnsureCanSwitchToCurrency(CompositeRateTableElement component, Currency value)
                {
                    if (component.Parent.MultiCurrency)
                        foreach (var item in component.BaseElements.items)
                        {
                            var element = item.Element;
                            if (element.RateType.IsCostRate() && ((IRateCurrencyProvider)element).RateCurrency != value)
                                throw new BOException(component, BOPropertyExceptionMessage.CompositeElement_CannotSwitchToCostRateType);
                        }
                    base.EnsureCanSwitchToCurrency(component, value);
                }
            }

            public sealed new class CurrencyProperty : ResourceRateTableElement<CompositeRateTableElement>.Properties.CurrencyProperty
            {
                internal CurrencyProperty() { }
                /// <summary>
                /// While the composite is a cost rate with at least one base element, its currency
                /// cannot be edited directly, because it must match the bases' cost-rate currency.
                /// </summary>
                protected override bool CoreIsReadOnly(CompositeRateTableElement component) =>
                    component.dataBuffer.RateType.IsCostRate() && component.BaseElements.Count != 0;
            }

            public sealed class BaseDateProperty : BOSystemDatePropertyDescriptor<CompositeRateTableElement>
            {
                public static BaseDateProperty GetDescriptor() => sharedDescriptor;
                private static readonly BaseDateProperty sharedDescriptor = new BaseDateProperty();
                private BaseDateProperty() : base(PropertyIds.BaseDate) { }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

                /// <summary>
                /// The base date is read and written in the parent table's timescale, the same unit
                /// used when the rate period is loaded.
                /// </summary>
                protected override TimeUnit CoreGetUnit(CompositeRateTableElement component) => component.InternalTimescale;
                protected override BOPropertyValue<TimeFrame> CoreGetValue(CompositeRateTableElement component) => component.dataBuffer.RatePeriod.BaseDate.ToPropertyValue();
                protected override void CoreSetValue(CompositeRateTableElement component, BOPropertyValue<TimeFrame> value) => component.dataBuffer.RatePeriod.BaseDate = value.Value;
            }

            public sealed class ExtendProperty : BOIntegerPropertyDescriptor<CompositeRateTableElement, int>
            {
                public static ExtendProperty GetDescriptor() => sharedDescriptor;
                private static readonly ExtendProperty sharedDescriptor = new ExtendProperty();
                private ExtendProperty() : base(PropertyIds.Extend) { }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;
                /// <summary>
                /// Extend is limited by Int16.MaxValue, which keeps the Int16 cast in CoreSetValue
                /// in range.
                /// </summary>
                protected override ValueRange<int> CoreGetRange(IComponentContext context) => Range(0, (int)Int16.MaxValue, RangeBounds.Exclusive);
                protected override BOPropertyValue<int> CoreGetValue(CompositeRateTableElement component)
                {
                    var value = component.dataBuffer.RatePeriod.Extend;
                    // A stored extend of 0 is shown as empty, so the required-property rule
                    // reports a zero extend as missing.
                    if (value == 0) return EmptyValue;
                    else return value;
                }
                /// <summary>
                /// The period stores extend as Int16; the range check above keeps values small
                /// enough for this narrowing cast.
                /// </summary>
                protected override void CoreSetValue(CompositeRateTableElement component, BOPropertyValue<int> value) => component.dataBuffer.RatePeriod.Extend = (Int16)value.Value;
            }
        }

        public sealed class BaseElementCollection : ChildEntity<CompositeRateTableElement, BaseElementCollection, BaseElement, 
            CompositeRateDefinitionData.BaseElement, CompositeRateTableElementDataBuffer.BaseElement, BOEditContext<CompositeRateTableElementDataBuffer.BaseElement>>.BMCollection
        {
            private BaseElementCollection() { }

            /// <summary>
            /// Linear scan by reference equality of Resource inside an accessibility scope; returns
            /// null when no base element uses the resource.
            /// </summary>
            public BaseElement Find(Resource resource)
            {
                using (OpenAccessibleScope())
                    foreach (var element in items)
                        if (element.Resource == resource) return element;
                return null;
            }
        }
    }
}
