/*
 * Represents one currency's override inside an exchange rate table. It holds an optional default
 * rate and a map of per-period rates, and falls back to the table element for the same currency
 * when neither is set. UpdateContent and PushContent move data between the data buffer and the
 * ExchangeRateOverrideData DTO, gated by the Master flag (currency and default rate) and the
 * Detail flag (rates). UpdateModificationFlags compares the buffer against the edit context's
 * original buffer. Property descriptors in Properties perform every read and write of DefaultRate
 * and of individual period rates. RateCollection is a lazily created live view over the buffer's
 * rate map, and its version counter invalidates open enumerators.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using BOD = VALNOTEC.ProPricer.Model.Core.BOBaseModel.RateOverride;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
#pragma warning disable 1591, 0108, 0114

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Exposes the <i>overridden</i> exchange rates and periods that are currently
    /// defined within the corresponding exchange rate table element.
    /// </summary>
    [BOBaseModelType(typeof(BOD)), BODescriptorType(typeof(Descriptor))]
    public sealed partial class ExchangeRateOverride : RateOverride<ExchangeRateOverrideCollection, ExchangeRateOverride, ExchangeRateOverrideData, ExchangeRateOverrideDataBuffer, BOEditContext<ExchangeRateOverrideDataBuffer>>.BMObject, ICopyProcessor<ExchangeRateOverride, CopyOptions>, ICopyable<ExchangeRateOverride>, ILibraryReferenceContainer
    {
        /// <summary>
        /// Assigned only through the private Currency setter, which routes the change through the
        /// data buffer's SetReferenceField.
        /// </summary>
        private Currency currency;

        /// <summary>
        /// Stays null until Rates is first read, so OnRatesDataChanged has nothing to notify before
        /// then.
        /// </summary>
        private RateCollection rates;

        private ExchangeRateOverride() { }

        protected override String GetComponentTitle()
        {
            return Currency.GetNameOrDefault();
        }

        protected override void OnInitializeNew()
        {
            // The initialization state must be an element of this override's own parent table;
            // null or an element of another table throws.
            var initState = (ExchangeRateTableElement) editContext.InitializationState;
            if (initState == null || initState.Parent != Parent.ExchangeRateTable)
            {
                throw new InvalidOperationException();
            }

            var currency = initState.Currency;
            // A collection holds at most one override per currency, so a second override for the
            // same currency is rejected before any field is set.
            if (parentCollection.FindInternal(currency) != null)
            {
                throw new VALNOTEC.Core.Collections.DuplicateKeyException();
            }

            Currency = currency;

            base.OnInitializeNew();
        }

        protected override void UpdateContent(ExchangeRateOverrideData source)
        {
            // The currency is resolved from its id only while initializing, so later Master
            // updates change the default rate but keep the existing currency.
            if (source.dataFlags[CoreDataFlags.Master])
            {
                if (StateIs(StateFlags.Initializing))
                {
                    Currency = ParentWorkspace.Currencies.Resolve(source.CurrencyId);
                }

                dataBuffer.DefaultRate = source.DefaultRate;
            }

            if (source.dataFlags[CoreDataFlags.Detail])
            {
                // Detail data rebuilds the rate map from scratch, converting each record's period
                // to the internal timescale read once before the loop.
                TimeUnit timescale = InternalTimescale;
                dataBuffer.Rates.Clear();
                dataBuffer.Rates.EnsureCapacity(source.Rates.Count);
                foreach (DiscreteRateData dataRecord in source.Rates)
                {
                    dataBuffer.Rates.Add(dataRecord.Period.ToTimeFrame(timescale), dataRecord.Value.Value);
                }

                // Tells the RateCollection view, if one exists, that the rates changed.
                OnRatesDataChanged();
            }
        }

        protected override void PushContent(ExchangeRateOverrideData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                // Mirrors UpdateContent, with one difference: the Rates container is replaced
                // rather than merged, and keys are written in the internal timescale they are
                // stored in.
                target.CurrencyId = Currency.Id;
                target.DefaultRate = dataBuffer.DefaultRate;
            }

            if (target.dataFlags[CoreDataFlags.Detail])
            {
                target.Rates = new DataContainer<DiscreteRateData>(dataBuffer.Rates.Count);
                foreach (var entry in dataBuffer.Rates)
                {
                    target.Rates.Add(new DiscreteRateData(entry.Key.Value, entry.Value));
                }
            }
        }

        private static Boolean MasterDataEquals(ExchangeRateOverrideDataBuffer x, ExchangeRateOverrideDataBuffer y)
        {
            // Nullable.Equals treats two nulls as equal and a null against a value as different.
            return Nullable.Equals
            (
                x.DefaultRate,
                y.DefaultRate
            );
        }

        private static Boolean RateDataEquals(ExchangeRateOverrideDataBuffer x, ExchangeRateOverrideDataBuffer y)
        {
            // A buffer with Detail loaded never equals one without it; when neither has Detail,
            // the rates are not compared and count as equal.
            if (x.dataFlags[CoreDataFlags.Detail] != y.dataFlags[CoreDataFlags.Detail])
            {
                return false;
            }

            if (x.dataFlags[CoreDataFlags.Detail])
            {
                if (!x.Rates.Equals(y.Rates))
                {
                    return false;
                }
            }

            return true;
        }

        protected override void UpdateModificationFlags()
        {
            // Master and Detail are flagged separately, each compared against the original buffer
            // held by the edit context.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(CoreDataFlags.Detail, !RateDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        protected override Boolean ContentCleared()
        {
            // The currency is not considered; an override with no default rate and no period rates
            // counts as cleared.
            return
            (
                dataBuffer.DefaultRate == null &&
                dataBuffer.Rates.Count == 0
            );
        }

        protected override void OnDataBufferChanged()
        {
            // A replaced buffer also bumps the RateCollection version, so enumerators over the old
            // buffer throw on their next step.
            base.OnDataBufferChanged();
            OnRatesDataChanged();
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            // The rule array is empty, so no validation rules are registered for this type.
            return Rules.GetRules();
        }

        public ExchangeRateTableElement Source
        {
            // The table element with the same currency; it supplies the fallback default rate and
            // period rates.
            [DebuggerStepThrough]
            get { return parentCollection.GetTableElement(Currency); }
        }

        public override TimeUnit Timescale
        {
            // The public timescale comes from the parent's table object, while InternalTimescale
            // reads the parent's data buffer.
            [DebuggerStepThrough]
            get { return Parent.ExchangeRateTable.Timescale; }
        }

        /// <inheritdoc cref="ExchangeRateOverrideData.CurrencyId" />
        public Currency Currency
        {
            [DebuggerStepThrough]
            get { return currency; }
            private set { dataBuffer.SetReferenceField(ref currency, value); }
        }

        /// <inheritdoc cref="ExchangeRateOverrideData.DefaultRate" />
        public Double? DefaultRate
        {
            [DebuggerStepThrough]
            get { return Properties.DefaultRateProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.DefaultRateProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        /// <inheritdoc cref="ExchangeRateOverrideData.DefaultRate" />
        public Double ActualDefaultRate
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();

                    var rate = DataBuffer.DefaultRate;
                    // Only the default is considered here, never period rates: with no own default
                    // and a table element default of 1.2, the result is 1.2.
                    return rate.HasValue ? rate.GetValueOrDefault() : Source.DefaultRate;
                }
            }
        }

        /// <inheritdoc cref="ExchangeRateOverrideData.Rates" />
        public RateCollection Rates
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();

                    // Detail data must be loaded before the view is created; the same instance is
                    // then returned on every later read.
                    if (rates == null)
                    {
                        EnsureDataIsAvailable(CoreDataFlags.Detail);
                        rates = new RateCollection(this);
                    }

                    return rates;
                }
            }
        }

        /// <summary>
        /// A null period skips the per-period lookup and yields the default rate or the table
        /// element's rate.
        /// </summary>
        public Double GetActualRate(TimeFrame? period = null)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                return GetActualRateInternal(period);
            }
        }

        public void CopyTo(ExchangeRateOverride target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(ExchangeRateOverride target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<ExchangeRateOverride, CopyOptions>.CopyTo(ExchangeRateOverride target, CopyOptions options)
        {
            // Nothing is copied unless options.Content is set; both overrides must share a
            // component context, and content is imported with no data flags.
            if (!options.Content)
            {
                return;
            }

            this.EnsureSameComponentContext(target);
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        protected override String CoreDebugDisplay()
        {
            // Debug text is built from the currency name plus the base state description.
            return "Currency: \"" + Currency.Name + "\" " + DebugDisplay_State();
        }

        internal TimeUnit InternalTimescale
        {
            [DebuggerStepThrough]
            get { return Parent.DataBuffer.ExchangeRateTable.InternalTimescale; }
        }

        /// <summary>
        /// The period's own rate comes first, then the default rate; without either the table
        /// element's rate applies.
        /// </summary>
        internal Double GetActualRateInternal(TimeFrame? period)
        {
            // Example: if the period converts to the internal timescale and has 1.1 stored, the
            // result is 1.1. If it has no entry but DefaultRate is 1.3, the result is 1.3.
            // Otherwise Source.GetRateInternal(period) decides. A period that cannot be converted
            // is treated like one with no entry.
            EnsureDataIsAvailable(CoreDataFlags.Detail);
            TimeFrame index;
            Double value;
            if (period.HasValue && period.Value.TryConvertTo(InternalTimescale, out index) && dataBuffer.Rates.TryGetValue(index, out value))
            {
                return value;
            }

            return dataBuffer.DefaultRate ?? Source.GetRateInternal(period);
        }

        void OnRatesDataChanged()
        {
            if (rates != null)
            {
                rates.OnChanged();
            }
        }

        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            // The currency is the only library reference this override holds.
            resolver.Resolve(currency);
        }

        internal sealed new class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Rates live in the Detail part of the data; All covers both Master and Detail.
            /// </summary>
            internal const CoreDataFlags Rates = CoreDataFlags.Detail;

            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

            private DataFlags() { }
        }

        private sealed new class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // The DefaultRate id maps to its shared descriptor, and rate ids (plain or indexed
                // by period) map to RateProperty; any other id goes to the base descriptor.
                if (propertyId == PropertyIds.DefaultRate)
                {
                    return Properties.DefaultRateProperty.GetDescriptor();
                }

                IBOPropertyDescriptor descriptor;
                if (Properties.RateProperty.TryGetDescriptor(propertyId, out descriptor))
                {
                    return descriptor;
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Rules
        {
            internal Rules() { }

            /// <summary>
            /// No rules are defined, so GetValidationRules returns an empty array.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
            };

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }
        }

        public new sealed class Properties : BusinessObject.Properties
        {
            private Properties() { }

            /// <inheritdoc cref="ExchangeRateOverrideData.DefaultRate" />
            public sealed class DefaultRateProperty : BOFactorPropertyDescriptor<ExchangeRateOverride>
            {
                /// <summary>
                /// One descriptor instance serves every override, because it keeps no per-component
                /// state beyond its id.
                /// </summary>
                private static readonly DefaultRateProperty sharedDescriptor = new DefaultRateProperty();
                [DebuggerStepThrough]
                public static DefaultRateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DefaultRateProperty() : base(PropertyIds.DefaultRate) { }

                protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
                {
                    // The default rate is optional; while it is null, rates fall back to the table
                    // element.
                    return false;
                }

                protected override BOPropertyValue<Double> CoreGetValue(ExchangeRateOverride component)
                {
                    return component.dataBuffer.DefaultRate.ToPropertyValue();
                }

                protected override void CoreSetValue(ExchangeRateOverride component, BOPropertyValue<Double> value)
                {
                    component.dataBuffer.DefaultRate = value.ToNullable();
                }
            }

            /// <inheritdoc cref="ExchangeRateOverrideData.Rates" />
            public sealed class RateProperty : BODecimalPropertyDescriptor<ExchangeRateOverride>
            {
                /// <summary>
                /// The unindexed rate id; per-period descriptors are built from it by adding the
                /// period as index.
                /// </summary>
                internal static readonly BOCorePropertyId BaseId = PropertyIds.Rate;

                private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);
                [DebuggerStepThrough]
                public static RateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                [DebuggerStepThrough]
                public static RateProperty GetDescriptor(TimeFrame period)
                {
                    // Each call builds a new descriptor whose id carries the period as index.
                    return new RateProperty(BaseId.Indexed(period));
                }

                internal static Boolean TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    // An id with another base returns false. A bare base id returns the shared
                    // descriptor, and a TimeFrame index gives a new descriptor; an index of any
                    // other type returns false.
                    if (propertyId.Base == BaseId)
                    {
                        if (!propertyId.HasIndex)
                        {
                            value = GetDescriptor();
                            return true;
                        }

                        if (propertyId.HasIndexOfType<TimeFrame>())
                        {
                            value = new RateProperty(propertyId);
                            return true;
                        }
                    }

                    value = null;
                    return false;
                }

                private RateProperty(BOPropertyId id) : base(id) { }

                public TimeFrame? Period
                {
                    get
                    {
                        if (!Id.HasIndex)
                        {
                            return null;
                        }

                        return Id.GetIndexOfType<TimeFrame>();
                    }
                }

                protected sealed override Boolean CoreSupportsValue()
                {
                    // Only an indexed descriptor carries a value; the unindexed one with BaseId,
                    // which Clear also uses to invalidate validation, supports none.
                    return Id.HasIndex;
                }

                protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
                {
                    // Undefinedness cannot be decided without a component, so it is reported as
                    // dynamic and resolved per override below.
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override Boolean CoreIsUndefined(ExchangeRateOverride component)
                {
                    // A rate is undefined while the table has no internal timescale, when the
                    // indexed period cannot be converted to it, or when the converted period lies
                    // outside the workspace's system period for that unit.
                    TimeUnit periodTimeUnit = component.InternalTimescale;
                    if (periodTimeUnit == TimeUnit.Undefined)
                    {
                        return true;
                    }

                    if (Id.HasIndex)
                    {
                        TimeFrame period;
                        if (!Period.GetValueOrDefault().TryConvertTo(periodTimeUnit, out period))
                        {
                            return true;
                        }

                        return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period);
                    }

                    return false;
                }

                protected override ValueRange<Double> CoreGetRange(IComponentContext context)
                {
                    // Rates must be greater than zero; zero is excluded and no upper bound is set.
                    return Range(0, null, RangeBounds.Exclusive);
                }

                protected override Int32? CoreGetPrecision(IComponentContext context)
                {
                    // Rates carry six digits of precision.
                    return 6;
                }

                protected override CoreDataFlags CoreDataAvailableFlags
                {
                    get { return CoreDataFlags.Detail; }
                }

                protected override void EnsureCanSetValue(ExchangeRateOverride component)
                {
                    base.EnsureCanSetValue(component);
                    // Setting a rate also needs the Detail data loaded, beyond the base checks.
                    EnsureDataIsAvailable(component);
                }

                protected override BOPropertyValue<Double> CoreGetValue(ExchangeRateOverride component)
                {
                    Double value;
                    // A period without its own entry reads as EmptyValue; the fallbacks are
                    // applied only by GetActualRateInternal.
                    if (!component.dataBuffer.Rates.TryGetValue(GetIndex(component.InternalTimescale), out value))
                    {
                        return EmptyValue;
                    }

                    return value;
                }

                protected override void CoreSetValue(ExchangeRateOverride component, BOPropertyValue<Double> value)
                {
                    TimeFrame index = GetIndex(component.InternalTimescale);
                    // An empty value removes the entry, so the period falls back again; any other
                    // value adds or overwrites it. Listeners are notified either way.
                    if (value.IsEmpty)
                    {
                        component.dataBuffer.Rates.Remove(index);
                    }
                    else
                    {
                        component.dataBuffer.Rates[index] = value.Value;
                    }

                    component.OnRatesDataChanged();
                }

                private TimeFrame GetIndex(TimeUnit periodTimeUnit)
                {
                    // Uses ConvertTo rather than TryConvertTo, and Period.Value throws on the
                    // unindexed descriptor, so this serves indexed descriptors only.
                    return Period.Value.ConvertTo(periodTimeUnit);
                }
            }
        }

        /// <summary>
        /// Keys are the stored periods in the internal timescale, not in the public Timescale.
        /// </summary>
        [DebuggerDisplay("Count = {Count}")]
        public sealed class RateCollection :
            ICoreObservableCollection,
            IReadOnlyList<KeyValuePair<TimeFrame, Double>>,
            IReadOnlyCollection<KeyValuePair<TimeFrame, Double>>,
            IEnumerable<KeyValuePair<TimeFrame, Double>>,
            System.Collections.IEnumerable
        {
            private ExchangeRateOverride parent;
            /// <summary>
            /// Incremented on every change and compared by running enumerators to detect
            /// modification.
            /// </summary>
            private Int32 version;

            internal RateCollection(ExchangeRateOverride parent)
            {
                this.parent = parent;
            }

            public ExchangeRateOverride Parent
            {
                [DebuggerStepThrough]
                get { return parent; }
            }

            public Int32 Count
            {
                get
                {
                    using (Parent.OpenSynchronizationScope())
                    {
                        parent.EnsureIsAccessible();
                        return parent.DataBuffer.Rates.Count;
                    }
                }
            }

            public Double? this[TimeFrame period]
            {
                // The period indexer goes through a per-period RateProperty descriptor, so it
                // reads only this override's own entries, never fallbacks.
                get { return Properties.RateProperty.GetDescriptor(period).GetNullableValue(parent); }
                set { Properties.RateProperty.GetDescriptor(period).SetNullableValue(parent, value); }
            }

            public KeyValuePair<TimeFrame, Double> this[Int32 index]
            {
                get
                {
                    using (Parent.OpenSynchronizationScope())
                    {
                        parent.EnsureIsAccessible();
                        // Positional access follows the order of the buffer's rate map via GetAt.
                        return parent.dataBuffer.Rates.GetAt(index);
                    }
                }
            }

            public void Clear()
            {
                using (Parent.OpenSynchronizationScope())
                {
                    // The override must be in edit mode. Clearing an already empty map raises no
                    // event and invalidates nothing.
                    parent.EnsureIsEditing();

                    if (parent.dataBuffer.Rates.Count != 0)
                    {
                        parent.dataBuffer.Rates.Clear();
                        OnChanged();

                        parent.ValidationManager.Invalidate(Properties.RateProperty.BaseId);
                    }
                }
            }

            public event CoreCollectionChangedEventHandler Changed;

            internal void OnChanged()
            {
                unchecked
                {
                    // The unchecked block lets the counter wrap instead of throwing in a checked
                    // build.
                    version++;
                }
                if (Changed != null)
                {
                    // A single Refresh notification is sent instead of per-item changes.
                    Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
                }
            }

            public IEnumerator<KeyValuePair<TimeFrame, Double>> GetEnumerator()
            {
                // The checks run lazily on the first MoveNext, and the buffer and version are
                // captured. Each later step throws if the version moved or the buffer was
                // replaced.
                parent.EnsureIsAccessible();
                ExchangeRateOverrideDataBuffer targetDataBuffer = parent.dataBuffer;
                Int32 targetVersion = version;

                foreach (KeyValuePair<TimeFrame, Double> entry in targetDataBuffer.Rates)
                {
                    parent.EnsureIsAccessible();
                    if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
                    {
                        throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);
                    }
                    yield return entry;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
