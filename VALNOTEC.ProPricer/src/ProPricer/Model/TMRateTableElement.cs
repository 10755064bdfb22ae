/*
 * Represents one resource's entry in a time-and-materials rate table: a rate period (base date
 * plus extend), an optional fee and a fiscal year start month, from which a rate is derived. The
 * rate starts from the matching element of the parent's base rate table and, when a burden pool or
 * fee applies, is run through the burden rate table's algorithm. Content moves between the data
 * buffer and transfer objects through UpdateContent and PushContent, and master fields move only
 * when the Master flag is set. Public properties read and write through shared descriptor
 * singletons in the nested Properties class, which Descriptor maps by property id and Rules
 * validates. Copying and base-table changes first check that the resource, burden pool and rate
 * currency fit the target tables.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Pricing;
using VALNOTEC.Core;
using BaseDescriptor = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceRateTableElement<VALNOTEC.ProPricer.Model.TMRateTable, VALNOTEC.ProPricer.Model.TMRateTableElementCollection, VALNOTEC.ProPricer.Model.TMRateTableElement, VALNOTEC.ProPricer.Data.Core.DTO.TMRateTableElementData, VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer>>.BMObject.Descriptor;
using BaseRules = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceRateTableElement<VALNOTEC.ProPricer.Model.TMRateTable, VALNOTEC.ProPricer.Model.TMRateTableElementCollection, VALNOTEC.ProPricer.Model.TMRateTableElement, VALNOTEC.ProPricer.Data.Core.DTO.TMRateTableElementData, VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer>>.BMObject.Rules;
using BaseProperties = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceRateTableElement<VALNOTEC.ProPricer.Model.TMRateTable, VALNOTEC.ProPricer.Model.TMRateTableElementCollection, VALNOTEC.ProPricer.Model.TMRateTableElement, VALNOTEC.ProPricer.Data.Core.DTO.TMRateTableElementData, VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.TMRateTableElementDataBuffer>>.BMObject.Properties;

namespace VALNOTEC.ProPricer.Model
{
    /// <threadsafety static="true" instance="false"/>
    [BODescriptorType(typeof(Descriptor))]
    public sealed partial class TMRateTableElement : ResourceRateTableElement<TMRateTable, TMRateTableElementCollection, TMRateTableElement, TMRateTableElementData, TMRateTableElementDataBuffer, BOEditContext<TMRateTableElementDataBuffer>>.BMObject, ICoreDerivedResourceRateTableElement, ICopyProcessor<TMRateTableElement, CopyOptions>, IRateSource
    {
        #region Construction

        /// <exclude/>
        private TMRateTableElement()
        {
        }

        /// <exclude/>
        protected override void OnInitializeNew()
        {
            // The base initialization runs first, and then the fiscal start month is seeded from
            // the workspace system settings, so a new element begins with the workspace's fiscal
            // calendar rather than zero.
            base.OnInitializeNew();

            dataBuffer.FiscalYearStart = this.ParentWorkspace.SystemSettings.FiscalStartMonth;
        }

        #endregion

        #region Content

        /// <summary>
        /// Updates the component with the content of the specified data transfer object.
        /// </summary>
        /// <param name="source">The data transfer object containing the new content.</param>
        protected override void UpdateContent(TMRateTableElementData source)
        {
            base.UpdateContent(source);

            // Master fields are applied only when the transfer object carries the Master flag;
            // otherwise the buffer keeps its current rate period, fee and fiscal start.
            if(source.dataFlags[CoreDataFlags.Master])
                this.UpdateMasterContent(source);
        }

        private void UpdateMasterContent(TMRateTableElementData source)
        {
            // The rate period is read in the parent table's timescale, so the element needs a
            // parent before content can be updated.
            dataBuffer.RatePeriod.UpdateContent(source.RatePeriod, this.InternalTimescale);
            dataBuffer.Fee = source.Fee;
            dataBuffer.FiscalYearStart = source.FiscalYearStart;
        }

        /// <summary>
        /// Pushes the component data to the specified data transfer object.
        /// </summary>
        /// <param name="target">The target data transfer object.</param>
        protected override void PushContent(TMRateTableElementData target)
        {
            base.PushContent(target);

            if(target.dataFlags[CoreDataFlags.Master])
                this.PushMasterContent(target);
        }

        private void PushMasterContent(TMRateTableElementData target)
        {
            // Passed by reference so the buffer writes its rate period straight into the transfer
            // object's RatePeriod field.
            dataBuffer.RatePeriod.PushContent(ref target.RatePeriod);
            target.Fee = dataBuffer.Fee;
            target.FiscalYearStart = dataBuffer.FiscalYearStart;
        }

        /// <summary>
        /// Determines whether the master data of two data buffers is equal.
        /// </summary>
        /// <param name="x">The first data buffer.</param>
        /// <param name="y">The second data buffer.</param>
        /// <returns><see langword="true"/> if the master data is equal; otherwise, <see langword="false"/>.</returns>
        protected override bool MasterDataEquals(TMRateTableElementDataBuffer x, TMRateTableElementDataBuffer y)
        {
            // Master data is equal only when the base fields, rate period, fee and fiscal start
            // all match; a null fee and a fee of 0 compare as different.
            return base.MasterDataEquals(x, y)
                && x.RatePeriod.Equals(y.RatePeriod)
                && x.Fee == y.Fee
                && x.FiscalYearStart == y.FiscalYearStart;
        }

        /// <exclude/>
        protected override void UpdateModificationFlags()
        {
            // Adds nothing beyond the base behaviour.
            base.UpdateModificationFlags();
        }

        #endregion

        #region Validation

        /// <exclude/>
        protected override BOValidationRule[] GetValidationRules()
        {
            // Returns the single static array built by the nested Rules class, so every element
            // shares the same rule instances.
            return Rules.GetRules();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the BTL position of the resource in the reference  <see cref="BaseRateTable"/> .
        /// </summary>
        public new short BTLPosition { get { return base.BTLPosition; } }

        /// <summary>
        /// Exposes the parent table's timescale, read under the synchronization scope after
        /// checking that the element is accessible.
        /// </summary>
        public TimeUnit Timescale
        {
            get
            {
                using(this.OpenSynchronizationScope())
                {
                    this.EnsureIsAccessible();

                    return this.InternalTimescale;
                }
            }
        }

        /// <summary>
        /// Gets or sets the base date.
        /// </summary>
        /// <value>The base date.</value>
        public TimeFrame BaseDate
        {
            // Reads and writes go through the shared descriptor rather than the buffer, so the
            // descriptor's value handling applies, for example its unit and required setting.
            get { return Properties.BaseDateProperty.GetDescriptor().GetValue(this); }
            set { Properties.BaseDateProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the extend.
        /// </summary>
        /// <value>The extend.</value>
        public int Extend
        {
            // Through the descriptor, a stored extend of 0 is reported as an empty value.
            get { return Properties.ExtendProperty.GetDescriptor().GetValue(this); }
            set { Properties.ExtendProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the fiscal start.
        /// </summary>
        /// <value>The fiscal start.</value>
        public byte FiscalStart
        {
            // Backed by the FiscalYearStart descriptor, whose range is months 1 to 12 inclusive.
            get { return Properties.FiscalYearStartProperty.GetDescriptor().GetValue(this); }
            set { Properties.FiscalYearStartProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the fee.
        /// </summary>
        /// <value>The fee.</value>
        public double? Fee
        {
            // A null value means no fee is set on this element.
            get { return Properties.FeeProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.FeeProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        /// <summary>
        /// Gets the actual fee.
        /// </summary>
        /// <value>The actual fee.</value>
        public double? ActualFee
        {
            get
            {
                using(this.OpenSynchronizationScope())
                {
                    // Begins with the element's own fee, as read through the descriptor.
                    var actualValue = this.Fee;

                    // Falls back to the parent table's labor fee only when no own fee is set and
                    // the resource is labor; for example, a null fee on a labor resource with a
                    // parent labor fee of 0.1 gives 0.1, while a non-labor resource gives null.
                    if(actualValue == null && (dataBuffer.Resource != null && dataBuffer.Resource.Type == ResourceType.Labor))
                        actualValue = this.Parent.LaborFee;

                    return actualValue;
                }
            }
        }

        #endregion

        #region Copying

        /// <summary>
        /// Copies this component to the specified target.
        /// </summary>
        /// <param name="target">The target to which this component should be copied.</param>
        public void CopyTo(TMRateTableElement target)
        {
            // Uses the default copy options.
            this.DoCopyTo(target, CopyOptions.Default);
        }

        /// <summary>
        /// Copies this component to the specified target.
        /// </summary>
        /// <param name="target">The target to which this component should be copied.</param>
        /// <param name="options">The options to use when copying.</param>
        public void CopyTo(TMRateTableElement target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<TMRateTableElement, CopyOptions>.CopyTo(TMRateTableElement target, CopyOptions options)
        {
            // Nothing is copied unless the options request content.
            if(!options.Content)
                return;

            // All compatibility checks run before the target is changed, so a thrown check leaves
            // the target as it was.
            this.EnsureCanOverwrite(target);

            // The target's own resource is captured before the import and restored after it, so
            // the copy keeps the target's resource whenever it already had one.
            var resource = target.dataBuffer.Resource;

            // The whole content is exported from this element and imported into the target with no
            // data flags.
            target.ImportContent(this.ExportContent(), CoreDataFlags.None);

            if(resource != null)
                target.dataBuffer.Resource = resource;
        }

        /// <summary>
        /// Throws when the target's tables cannot accept this element's burden pool, resource or
        /// rate currency.
        /// </summary>
        private void EnsureCanOverwrite(TMRateTableElement target)
        {
            this.EnsureSameComponentContext(target);

            var targetBurdenRateTable = target.Parent.BurdenRateTable;

            // The burden pool is checked only when the target uses a different burden rate table
            // and this element has a pool.
            if(targetBurdenRateTable != this.Parent.BurdenRateTable && dataBuffer.BurdenPool != null)
            {
                if(targetBurdenRateTable.Elements.Find(dataBuffer.BurdenPool) == null)
                    throw new ProPricerException(BOPropertyExceptionMessage.BurdenPool_NotInRateTable);
            }

            // This element's resource must exist in the target parent's base rate table.
            var targetBaseElement = target.Parent.BaseRateTable.Elements.Find(this.dataBuffer.Resource);

            if(targetBaseElement == null)
                throw new ProPricerException(BOPropertyExceptionMessage.Resource_NotInBaseRateTable);

            // Currency compatibility is checked only for a persistent target.
            if(target.IsPersistent())
            {
                // For a cost rate, the currency is the target base element's rate currency, or the
                // library currency when that is null; otherwise it is null.
                var rateCurrency = this.dataBuffer.RateType.IsCostRate() ? targetBaseElement.RateCurrency ?? this.ParentLibrary.Currency : null;

                if(rateCurrency != target.RateCurrency)
                {
                    // A non-null currency is checked as a currency switch, and a null one as a
                    // switch of rate type.
                    if(rateCurrency != null)
                        General.ResourceRateTableElement.EnsureCanSwitchToCurrency(target, rateCurrency);
                    else
                        General.ResourceRateTableElement.EnsureCanSwitchToRateTypeCost(target);
                }
            }
        }

        #endregion

        #region IRateSource Members

        /// <summary>
        /// The element serves as its own rate provider.
        /// </summary>
        IRateProvider IRateSource.Provider { get { return this; } }

        #endregion

        #region ICoreDerivedResourceRateTableElement Members

        /// <summary>
        /// Returns false when the new table lacks this element's resource, or when a persistent
        /// element could not switch to the new element's rate currency; otherwise returns true.
        /// </summary>
        bool ICoreDerivedResourceRateTableElement.CanChangeBaseTable(IResourceRateTable newTable)
        {
            var resource = dataBuffer.Resource;

            var newElement = newTable.Elements.Find(resource);

            if(newElement == null)
                return false;

            if(this.IsPersistent())
            {
                var rateCurrency = this.RateCurrency;

                // With no rate currency on this element, no currency check is needed.
                if(rateCurrency != null)
                {
                    // The new element's rate currency falls back to the library currency.
                    var newElementRateCurrency = newElement.RateCurrency ?? ParentLibrary.Currency;

                    if(newElementRateCurrency != rateCurrency)
                    {
                        if(newElementRateCurrency != null)
                            return General.ResourceRateTableElement.CanSwitchToCurrency(this, newElementRateCurrency);

                        // Reached when both the new element's currency and the library currency
                        // are null.
                        return General.ResourceRateTableElement.CanSwitchToRateTypeCost(this);
                    }
                }
            }

            return true;
        }

        #endregion

        #region Rate Calculation

        /// <summary>
        /// The element has no timescale of its own; it always uses its parent table's.
        /// </summary>
        internal TimeUnit InternalTimescale { get { return this.Parent.InternalTimescale; } }

        internal override Rate InternalGetRate(TimeFrame period)
        {
            // The requested period is converted to the table's timescale before it is compared
            // against the rate period.
            period = period.ConvertTo(this.InternalTimescale);

            // Periods outside the element's rate period yield Rate.Undefined instead of a zero
            // rate.
            if(dataBuffer.RatePeriod.Defines(period))
                return new Rate(this, this.CalculateRate(period));
            else
                return Rate.Undefined;
        }

        /// <summary>
        /// Returns 0 without a resource or when the base rate is 0, and returns the base rate
        /// unchanged when there is no burden pool and no fee. In all other cases it runs the burden
        /// calculator for one hour.
        /// </summary>
        private double CalculateRate(TimeFrame period)
        {
            var cost = 0.0;

            var resource = dataBuffer.Resource;

            var burdenPool = dataBuffer.BurdenPool;

            if(resource != null)
            {
                // Assumes the parent's base rate table contains this resource.
                var baseElement = this.Parent.BaseRateTable.Elements.Find(resource).Value();

                var baseCost = baseElement.GetRate(period).Value;

                // A base cost of 0 skips the burden calculation, and the result stays 0.
                if(baseCost != 0.0)
                {
                    var fee = this.dataBuffer.Fee;

                    // The fee falls back to the parent table's labor fee, read from the parent's
                    // buffer, only for labor resources.
                    if(fee == null && resource.Type == ResourceType.Labor)
                        fee = this.Parent.DataBuffer.LaborFee;

                    // For example, a base cost of 50 with no burden pool and a null or zero fee
                    // returns 50.
                    if(burdenPool == null && fee.GetValueOrDefault() == 0.0)
                        return baseCost;

                    cost = 0.0;
                    
                    var burdenRateTable = this.Parent.BurdenRateTable;
                    // Assumes the burden rate table contains this element's burden pool when one
                    // is set.
                    var burdenElement = burdenPool == null ? null : burdenRateTable.Elements.Find(burdenPool).Value();

                    var algorithm = this.Parent.BurdenRateTable.Algorithm;

                    var calculator = algorithm.GetCalculator();

                    var buffer = calculator.CreateBuffer();

                    // Calculating a single hour at the base rate yields a per-hour burdened rate.
                    buffer.Hours = 1.0;
                    buffer.DirectRate = baseCost;

                    if(burdenElement != null)
                    {
                        // A burden table kept in years is read by fiscal year, using the workspace
                        // fiscal year definition and this element's fiscal start month; other
                        // timescales use the period as it is.
                        var bpPeriod = burdenRateTable.InternalTimescale == TimeUnit.Year ? period.ToFiscal(ParentWorkspace.SystemSettings.FiscalYearDefinition, dataBuffer.FiscalYearStart) : period;

                        burdenElement.GetRates(bpPeriod, buffer.BurdenRate);
                    }

                    buffer.ResourceType = resource.Type;
                    buffer.ResourceName = resource.Name;
                    buffer.BurdenPoolName = burdenPool?.Name;
                    buffer.ResourceClassName = this.ResourceClass?.Name;
                    buffer.ResourceFields.SetFrom(this);
                    // The fee may be null here, for a non-labor resource with a burden pool and no
                    // own fee.
                    buffer.FeeOverride = fee;
                    buffer.BTLPosition = baseElement.BTLPosition;

                    calculator.Calculate(buffer);

                    // The result is the burden cost at the position of the algorithm's total price
                    // element.
                    cost = buffer.BurdenCost[algorithm.TotalPriceElement.Position];
                }
            }

            return cost;
        }

        #endregion

        #region Descriptor

        /// <summary>
        /// Maps the base date, extend, fiscal start and fee ids to this class's descriptors,
        /// exposes no descriptor for BTLPosition, and passes every other id to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BaseDescriptor
        {
            #region IBMObjectDescriptor Members

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if(propertyId == PropertyIds.BaseDate)
                    return Properties.BaseDateProperty.GetDescriptor();

                if(propertyId == PropertyIds.Extend)
                    return Properties.ExtendProperty.GetDescriptor();

                if(propertyId == PropertyIds.FiscalYearStart)
                    return Properties.FiscalYearStartProperty.GetDescriptor();

                if(propertyId == PropertyIds.Fee)
                    return Properties.FeeProperty.GetDescriptor();

                // Returning null means the BTL position has no property descriptor on this
                // element.
                if(propertyId == PropertyIds.BTLPosition)
                    return null;

                return base.GetPropertyDescriptor(propertyId);
            }

            #endregion
        }

        #endregion

        #region Rules

        /// <summary>
        /// Provides rule information for the entity.
        /// </summary>
        /// <threadsafety static="true" instance="false"/>
        public sealed new class Rules : BaseRules
        {
            /// <summary>
            /// Built once: the base rules plus required base date, required extend, and a rule that
            /// checks the base date and extend together.
            /// </summary>
            private static readonly BOValidationRule[] rules = ArrayHelper.Combine(BaseRules.GetRules(), new BOValidationRule[] 
            {
			    new BORequiredPropertyRule(Properties.BaseDateProperty.GetDescriptor()),
                new BORequiredPropertyRule(Properties.ExtendProperty.GetDescriptor()),
                new BOBaseDateExtendRule(Properties.BaseDateProperty.GetDescriptor(), Properties.ExtendProperty.GetDescriptor()),
            });

            #region Getting Rules

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            #endregion
        }

        #endregion

        #region Properties Class

        /// <threadsafety static="true" instance="false"/>
        public new sealed class Properties : BaseProperties
        {
            /// <summary>
            /// Private, so the class serves only as a container for its static members and nested
            /// descriptors.
            /// </summary>
            private Properties()
            {
            }

            /// <summary>
            /// Returns the library currency when the base table lacks the resource or its base
            /// element is not a cost rate; otherwise returns that base element's currency.
            /// </summary>
            private static Currency GetRateCurrency(TMRateTableElement component)
            {
                var baseElement = component.Parent.BaseRateTable.Elements.Find(component.dataBuffer.Resource);

                if(baseElement == null || !baseElement.RateType.IsCostRate())
                    return component.GetLibrary().Currency;
                else
                    return baseElement.Currency;
            }

            /// <summary>
            /// Returns null when the base table lacks the resource; otherwise returns the base
            /// element's currency.
            /// </summary>
            private static Currency GetDefaultCurrency(TMRateTableElement component)
            {
                var baseElement = component.Parent.BaseRateTable.Elements.Find(component.dataBuffer.Resource);

                if(baseElement == null)
                    return null;
                else
                    return baseElement.Currency;
            }

            #region RateTypeProperty Inner Class

            /// <summary>
            /// Provides information about the business object property <see cref="BMObject.RateType"/> .
            /// </summary>
            /// <threadsafety static="true" instance="true"/>
            public sealed new class RateTypeProperty : ResourceRateTableElement<TMRateTableElement>.Properties.RateTypeProperty
            {
                internal RateTypeProperty()
                {
                }

                #region Value

                /// <summary>
                /// Determines what the default rate currency for the specified component is.
                /// </summary>
                /// <param name="component">The component in question.</param>
                /// <returns>The default rate currency.</returns>
                protected override Currency GetDefaultRateCurrency(TMRateTableElement component)
                {
                    // The default rate currency follows the base element's currency for cost
                    // rates, and the library currency otherwise.
                    return GetRateCurrency(component);
                }

                #endregion
            }

            #endregion

            #region CurrencyProperty Inner Class

            /// <summary>
            /// Provides information about the business object property <see cref="BMObject.Currency"/> .
            /// </summary>
            /// <threadsafety static="true" instance="true"/>
            public sealed new class CurrencyProperty : ResourceRateTableElement<TMRateTableElement>.Properties.CurrencyProperty
            {
                internal CurrencyProperty()
                {
                }

                #region Settings

                /// <summary>
                /// Determines whether a property is always calculated upon being retrieved.
                /// </summary>
                /// <param name="context">The context in which the property resides.</param>
                /// <returns><see langword="true"/> if the property is always calculable; otherwise, <see langword="false"/>.</returns>
                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    // The currency is always computed from the base element and is never stored.
                    return true;
                }

                /// <summary>
                /// Determines whether a property's value can be modified.
                /// </summary>
                /// <param name="context">The context in which the property resides.</param>
                /// <returns><see langword="true"/> if the property is always read-only; otherwise, <see langword="false"/>.</returns>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // It cannot be set, because it is derived.
                    return true;
                }

                #endregion

                #region Value

                /// <summary>
                /// Determines what the actual value of the specified component's property is.
                /// </summary>
                /// <param name="component">The component in which the property resides.</param>
                /// <returns>The actual value of the property.</returns>
                protected override Currency GetActualValueCore(TMRateTableElement component)
                {
                    // The actual value is the same as the computed current value.
                    return this.GetValueCore(component);
                }

                /// <summary>
                /// Determines what the current value of the specified component's property is.
                /// </summary>
                /// <param name="component">The component in which the property resides.</param>
                /// <returns>The current value of the property.</returns>
                protected override Currency GetValueCore(TMRateTableElement component)
                {
                    // A non-cost rate takes the base element's currency, or null when the resource
                    // is missing; a cost rate takes the currency chosen by GetRateCurrency.
                    if(!component.dataBuffer.RateType.IsCostRate())
                        return TMRateTableElement.Properties.GetDefaultCurrency(component);
                    else
                        return TMRateTableElement.Properties.GetRateCurrency(component);
                }

                #endregion
            }

            #endregion

            #region BaseDateProperty Inner Class

            /// <threadsafety static="true" instance="true"/>
            public sealed class BaseDateProperty : BOSystemDatePropertyDescriptor<TMRateTableElement>
            {
                /// <summary>
                /// One descriptor instance is shared by every element.
                /// </summary>
                private static readonly BaseDateProperty sharedDescriptor = new BaseDateProperty();

                /// <exclude/>
                public static BaseDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BaseDateProperty() : base(PropertyIds.BaseDate)
                {
                }

                #region Settings

                /// <param name="context">The context in which the property resides.</param>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                #endregion

                #region Value

                /// <param name="component">The component in which the property resides.</param>
                protected override TimeUnit CoreGetUnit(TMRateTableElement component)
                {
                    // The base date is expressed in the parent table's timescale.
                    return component.InternalTimescale;
                }

                /// <param name="component">The component in which the property resides.</param>
                protected override BOPropertyValue<TimeFrame> CoreGetValue(TMRateTableElement component)
                {
                    // Read from and written to the rate period's base date in the buffer.
                    return component.dataBuffer.RatePeriod.BaseDate.ToPropertyValue();
                }

                protected override void CoreSetValue(TMRateTableElement component, BOPropertyValue<TimeFrame> value)
                {
                    component.dataBuffer.RatePeriod.BaseDate = value.Value;
                }

                #endregion
            }

            #endregion

            #region ExtendProperty Inner Class

            /// <threadsafety static="true" instance="true"/>
            public sealed class ExtendProperty : BOIntegerPropertyDescriptor<TMRateTableElement, int>
            {
                private static readonly ExtendProperty sharedDescriptor = new ExtendProperty();

                /// <exclude/>
                public static ExtendProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ExtendProperty() : base(PropertyIds.Extend)
                {
                }

                #region Settings

                /// <param name="context">The context in which the property resides.</param>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <param name="context">The context in which the property resides.</param>
                protected override ValueRange<int> CoreGetRange(IComponentContext context)
                {
                    // Exclusive bounds on 0 and Int16.MaxValue, so the value can be narrowed to
                    // short when stored.
                    return Range(0, Int16.MaxValue, RangeBounds.Exclusive);
                }

                #endregion

                #region Value

                /// <param name="component">The component in which the property resides.</param>
                protected override BOPropertyValue<int> CoreGetValue(TMRateTableElement component)
                {
                    var value = component.dataBuffer.RatePeriod.Extend;

                    // A stored 0 counts as no value, so the required check treats it as missing.
                    if(value == 0)
                        return EmptyValue;

                    return value;
                }

                protected override void CoreSetValue(TMRateTableElement component, BOPropertyValue<int> value)
                {
                    // Narrowed to short to fit the rate period's Extend field.
                    component.dataBuffer.RatePeriod.Extend = (short)value.Value;
                }

                #endregion
            }

            #endregion

            #region FiscalYearStart Inner Class

            /// <threadsafety static="true" instance="true"/>
            public sealed class FiscalYearStartProperty : BOIntegerPropertyDescriptor<TMRateTableElement, byte>
            {
                private static readonly FiscalYearStartProperty sharedDescriptor = new FiscalYearStartProperty();

                /// <exclude/>
                public static FiscalYearStartProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private FiscalYearStartProperty() : base(PropertyIds.FiscalYearStart)
                {
                }

                #region Settings

                /// <param name="context">The context in which the property resides.</param>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <param name="context">The context in which the property resides.</param>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    // A calendar month number from 1 to 12.
                    return Range((byte)1, (byte)12, RangeBounds.Inclusive);
                }

                #endregion

                #region Value

                /// <param name="component">The component in which the property resides.</param>
                protected override BOPropertyValue<byte> CoreGetValue(TMRateTableElement component)
                {
                    return component.dataBuffer.FiscalYearStart;
                }

                protected override void CoreSetValue(TMRateTableElement component, BOPropertyValue<byte> value)
                {
                    component.dataBuffer.FiscalYearStart = value.Value;
                }

                #endregion
            }

            #endregion

            #region FeeProperty Inner Class

            /// <threadsafety static="true" instance="true"/>
            public sealed class FeeProperty : BOFeePropertyDescriptor<TMRateTableElement>
            {
                private static readonly FeeProperty sharedDescriptor = new FeeProperty();

                /// <exclude/>
                public static FeeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private FeeProperty() : base(PropertyIds.Fee)
                {
                }

                #region Value

                /// <param name="component">The component in which the property resides.</param>
                protected override BOPropertyValue<double> CoreGetValue(TMRateTableElement component)
                {
                    // A null buffer fee becomes an empty property value, and setting an empty
                    // value stores null.
                    return component.dataBuffer.Fee.ToPropertyValue();
                }

                protected override void CoreSetValue(TMRateTableElement component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.Fee = value.ToNullable();
                }

                #endregion
            }
            #endregion
        }
        #endregion
    }
}
