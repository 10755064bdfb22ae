/*
 * Keeps one override of a factor's rate table element: an optional description and a set of rates
 * keyed by time frame. UpdateContent fills the data buffer from FactorRateOverrideData, in a
 * master part (factor, override flags, description) and a detail part (periods). PushContent
 * writes the same parts back out. Property descriptors read and write the buffer, and
 * RateCollection gives a lazily created view of the buffer's rates. Each rate change bumps that
 * view's version, so any enumeration already under way throws. Copying moves exported content
 * between overrides, and it refuses a timescale mismatch when the source has rates.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.RateOverride))]
    public sealed class FactorRateOverride : Core.EntityModels.RateOverride<FactorRateOverrideCollection, FactorRateOverride, FactorRateOverrideData, FactorRateOverrideDataBuffer, BOEditContext<FactorRateOverrideDataBuffer>>.BMObject,
        ICopyProcessor<FactorRateOverride, CopyOptions>,
        ICopyable<FactorRateOverride>,
        ILibraryReferenceContainer
    {
        /// <summary>
        /// Shared by every instance; GetValidationRules hands out this array, which holds no
        /// entity-level rules.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
        };

        /// <summary>
        /// Set only through the Factor setter, which routes through dataBuffer.SetReferenceField;
        /// it is the key that Source and the duplicate check use.
        /// </summary>
        private Factor factor;
        /// <summary>
        /// Stays null until the Rates getter first runs; OnDetailDataChanged skips notification
        /// while it is null.
        /// </summary>
        private RateCollection rates;

        //
        // Construction
        //
        private FactorRateOverride()
        {
        }

        protected override string GetComponentTitle()
        {
            return Factor.GetNameOrDefault();
        }

        /// <summary>
        /// A new override must be started with a FactorRateTableElement that belongs to the
        /// parent's FactorRateTable, and its factor is assigned before the base initialization
        /// runs.
        /// </summary>
        protected override void OnInitializeNew()
        {
            var state = (FactorRateTableElement)editContext.InitializationState;

            // A missing state, or an element from another table, is rejected with
            // InvalidOperationException.
            if (state == null || !ReferenceEquals(state.Parent, Parent.FactorRateTable))
                throw new InvalidOperationException();

            var factor = state.Factor;

            // The parent collection allows one override per factor, so a second one for the same
            // factor throws DuplicateKeyException.
            if (parentCollection.FindInternal(factor) != null)
                throw new VALNOTEC.Core.Collections.DuplicateKeyException();

            Factor = factor;

            base.OnInitializeNew();
        }

        //
        // Buffer
        //
        protected override void UpdateContent(FactorRateOverrideData source)
        {
            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                // The factor is resolved only while initializing, so later master updates keep the
                // factor fixed.
                if (StateIs(StateFlags.Initializing))
                {
                    Factor = Parent.Library.Factors.Resolve(source.FactorId);
                }

                dataBuffer.OverrideFlags = source.OverrideFlags;

                // Description text is kept only when its override flag is set; otherwise it is
                // nulled so no stale text sits behind a cleared flag.
                dataBuffer.Description = dataBuffer.GetOverrideFlags(FactorRateOverrideFlags.Description) ? (string)source.Description : null;
            }

            if (source.GetDataFlags(CoreDataFlags.Detail))
            {
                // Detail loading replaces the rates wholesale rather than merging them.
                dataBuffer.Rates.Clear();
                dataBuffer.Rates.EnsureCapacity(source.Periods.Count);

                // Timescale comes from Source, so the factor must already be set for the dates to
                // convert.
                var timescale = Timescale;

                foreach (var period in source.Periods)
                {
                    // Each period date becomes a TimeFrame in the source element's timescale and
                    // becomes the key for that rate.
                    dataBuffer.Rates.Add(period.Date.ToTimeFrame(timescale), period.Rate);
                }

                // Lets an existing RateCollection bump its version and raise Changed.
                OnDetailDataChanged();
            }
        }

        protected override void PushContent(FactorRateOverrideData target)
        {
            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.FactorId = Factor.Id;
                target.OverrideFlags = dataBuffer.OverrideFlags;

                // Without the Description flag, target.Description is left untouched rather than
                // cleared.
                if (dataBuffer.GetOverrideFlags(FactorRateOverrideFlags.Description))
                {
                    target.Description = dataBuffer.Description;
                }
            }

            if (target.GetDataFlags(CoreDataFlags.Detail))
            {
                // Periods are rebuilt from the buffer, with capacity set to the rate count, and
                // each key's Value becomes the period date.
                target.Periods = new DataContainer<FactorRateTableElementData.Period>(dataBuffer.Rates.Count);

                foreach (var rate in dataBuffer.Rates)
                    target.Periods.Add(new FactorRateTableElementData.Period(rate.Key.Value, rate.Value));
            }
        }

        /// <summary>
        /// Master and detail modification flags are set separately by comparing the working buffer
        /// with the original.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            // Master
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

            // Detail
            editContext.SetModificationFlags(CoreDataFlags.Detail, !RateDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        /// <summary>
        /// Descriptions count only when the flag is set, and the flags must match first. So two
        /// buffers without the Description flag but with different leftover text are equal.
        /// </summary>
        private static bool MasterDataEquals(FactorRateOverrideDataBuffer x, FactorRateOverrideDataBuffer y)
        {
            return x.OverrideFlags == y.OverrideFlags &&
                   (!x.GetOverrideFlags(FactorRateOverrideFlags.Description) || x.Description == y.Description);
        }

        /// <summary>
        /// Rates are compared only when both buffers hold detail data; if neither has it loaded,
        /// they count as equal.
        /// </summary>
        private static bool RateDataEquals(FactorRateOverrideDataBuffer x, FactorRateOverrideDataBuffer y)
        {
            return x.dataFlags[CoreDataFlags.Detail] == y.dataFlags[CoreDataFlags.Detail] &&
                   (!x.dataFlags[CoreDataFlags.Detail] || x.Rates.Equals(y.Rates));
        }

        /// <summary>
        /// Cleared means no override flag is set and no rate is present.
        /// </summary>
        protected override bool ContentCleared()
        {
            return dataBuffer.OverrideFlags == 0 &&
                   dataBuffer.Rates.Count == 0;
        }

        protected override void OnDataBufferChanged()
        {
            base.OnDataBufferChanged();

            // A replaced buffer changes the rates a RateCollection exposes, so it is notified the
            // same way as an edit.
            OnDetailDataChanged();
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        public FactorRateTableElement Source
        {
            // Looks up the table element for this factor through the parent collection.
            get { return ParentCollection.GetTableElement(factor); }
        }

        public Factor Factor
        {
            get { return factor; }
            private set { dataBuffer.SetReferenceField(ref factor, value); }
        }

        public override TimeUnit Timescale
        {
            // Rate keys are interpreted in this unit, taken from the source element.
            get { return Source.Timescale; }
        }

        public string Description
        {
            // Returns null when no description override is set; ActualDescription below falls back
            // to the factor's own description.
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        public string ActualDescription
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
        }

        //
        // Rates
        //
        public RateCollection Rates
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    // The access check runs before creation; detail data is made available only on
                    // the first call, when the collection is built.
                    EnsureIsAccessible();

                    if (rates == null)
                    {
                        EnsureDataIsAvailable(CoreDataFlags.Detail);

                        rates = new RateCollection(this);
                    }

                    return rates;
                }
            }
        }

        //
        // Copying
        //
        public void CopyTo(FactorRateOverride target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(FactorRateOverride target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<FactorRateOverride, CopyOptions>.CopyTo(FactorRateOverride target, CopyOptions options)
        {
            // Only content is copied; with options.Content false the call does nothing.
            if (!options.Content)
                return;

            EnsureCanOverwrite(target);

            // Content is exported from this override and imported into the target with
            // CoreDataFlags.None.
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        private void EnsureCanOverwrite(FactorRateOverride target)
        {
            this.EnsureSameComponentContext(target);

            // A timescale mismatch blocks the copy only when this override has rates. Example: a
            // source with 3 monthly rates and a yearly target throws, while a source with 0 rates
            // copies.
            if (Timescale != target.Timescale && Rates.Count != 0)
                throw new ProPricerException(BOPropertyExceptionMessage.FactorOverride_CannotCopyDifferentTimescale);
        }

        //
        // Debug
        //
        protected override string CoreDebugDisplay()
        {
            return "Factor: \"" + Factor.Name + "\" " + DebugDisplay_State();
        }

        //
        // Misc.
        //
        private void OnDetailDataChanged()
        {
            // Nothing to notify until the Rates getter has created the collection.
            if (rates == null)
                return;

            rates.OnChanged();
        }

        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            // The factor is the only library reference this override holds.
            resolver.Resolve(factor);
        }

        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Periods is another name for the detail part; All covers both master and detail.
            /// </summary>
            internal const CoreDataFlags Periods = CoreDataFlags.Detail;
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

            private DataFlags()
            {
            }
        }

        /// <summary>
        /// The Description id maps to the shared description descriptor, and rate ids, indexed or
        /// not, map to RateProperty; any other id goes to the base.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();

                IBOPropertyDescriptor result;

                if (Properties.RateProperty.TryGetDescriptor(propertyId, out result))
                    return result;

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new sealed class Properties : BusinessObject.Properties
        {
            private Properties()
            {
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<FactorRateOverride>
            {
                /// <summary>
                /// One shared instance serves all overrides because it keeps no per-component
                /// state.
                /// </summary>
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty()
                {
                }

                protected override bool CoreSupportsActualValue()
                {
                    return true;
                }

                protected override BOPropertyValue<string> CoreGetValue(FactorRateOverride component)
                {
                    return component.dataBuffer.GetOverrideFlags(FactorRateOverrideFlags.Description) ? component.dataBuffer.Description : null;
                }

                protected override BOPropertyValue<string> CoreGetActualValue(FactorRateOverride component)
                {
                    // With the override flag off, the actual value falls back to the factor's
                    // description.
                    return component.dataBuffer.GetOverrideFlags(FactorRateOverrideFlags.Description) ? component.dataBuffer.Description : component.Factor.Description;
                }

                protected override void CoreSetValue(FactorRateOverride component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Description = value.Value;
                    // Setting null or an empty string clears the flag. The text is still stored
                    // but ignored, since reads, UpdateContent and PushContent all check the flag.
                    component.dataBuffer.SetOverrideFlags(FactorRateOverrideFlags.Description, !string.IsNullOrEmpty(value.Value));
                }
            }

            /// <summary>
            /// The unindexed descriptor is shared, while each period-indexed descriptor is created
            /// anew on every request.
            /// </summary>
            public sealed class RateProperty : BOResourceGroupFactorPropertyDescriptor<FactorRateOverride>
            {
                internal static readonly BOCorePropertyId BaseId = PropertyIds.Rate;

                private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);

                public static RateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                public static RateProperty GetDescriptor(TimeFrame period)
                {
                    return new RateProperty(BaseId.Indexed(period));
                }

                /// <summary>
                /// An unindexed rate id yields the shared descriptor, a TimeFrame index yields a
                /// new descriptor, and any other index type returns false.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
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

                private RateProperty(BOPropertyId id)
                    : base(id)
                {
                }

                public TimeFrame? Period
                {
                    get
                    {
                        if (!Id.HasIndex)
                            return null;

                        return Id.GetIndexOfType<TimeFrame>();
                    }
                }

                /// <summary>
                /// Only an indexed descriptor carries a value, because the period selects which
                /// rate is meant.
                /// </summary>
                protected sealed override bool CoreSupportsValue()
                {
                    return Id.HasIndex;
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                /// <summary>
                /// An indexed rate is undefined when its period can't be converted to the
                /// override's timescale, or when the converted period lies outside the system
                /// period for its unit.
                /// </summary>
                protected override bool CoreIsUndefined(FactorRateOverride component)
                {
                    if (!Id.HasIndex)
                        return false;

                    TimeFrame period;

                    if (!Period.Value.TryConvertTo(component.Timescale, out period))
                        return true;

                    return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period);
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return false;
                }

                protected override CoreDataFlags CoreDataAvailableFlags
                {
                    get { return CoreDataFlags.Detail; }
                }

                protected override BOPropertyValue<double> CoreGetValue(FactorRateOverride component)
                {
                    double value;

                    // The period is first converted to the override's timescale; a missing key
                    // gives EmptyValue rather than zero.
                    if (!component.dataBuffer.Rates.TryGetValue(GetIndex(component.Timescale), out value))
                        return EmptyValue;

                    return value;
                }

                protected override void CoreSetValue(FactorRateOverride component, BOPropertyValue<double> value)
                {
                    var period = GetIndex(component.Timescale);

                    // An empty value removes the rate, any other value adds or replaces it, and
                    // both paths then notify the rate collection.
                    if (value.IsEmpty)
                    {
                        component.dataBuffer.Rates.Remove(period);
                    }
                    else
                    {
                        component.dataBuffer.Rates[period] = value.Value;
                    }

                    component.OnDetailDataChanged();
                }

                private TimeFrame GetIndex(TimeUnit periodTimeUnit)
                {
                    // Reading Period.Value needs an indexed descriptor; an unindexed one has a
                    // null Period, and reading Value then throws.
                    return Period.Value.ConvertTo(periodTimeUnit);
                }
            }
        }

        /// <summary>
        /// Period lookups go through RateProperty, so they get timescale conversion and empty
        /// handling. Count and positional reads go straight to the buffer.
        /// </summary>
        [DebuggerDisplay("Count = {Count}")]
        public sealed class RateCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimeFrame, double>>
        {
            private FactorRateOverride parent;
            /// <summary>
            /// Bumped on each change notification; enumerators compare it with the value they
            /// captured.
            /// </summary>
            private int version;

            internal RateCollection(FactorRateOverride parent)
            {
                this.parent = parent;
            }

            public FactorRateOverride Parent
            {
                get { return parent; }
            }

            public int Count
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

            public double? this[TimeFrame period]
            {
                // Builds an indexed descriptor for the period, so a read or write goes through the
                // same conversion as the property system.
                get { return Properties.RateProperty.GetDescriptor(period).GetNullableValue(parent); }
                set { Properties.RateProperty.GetDescriptor(period).SetNullableValue(parent, value); }
            }

            public KeyValuePair<TimeFrame, double> this[int index]
            {
                get
                {
                    using (Parent.OpenSynchronizationScope())
                    {
                        parent.EnsureIsAccessible();
                        // Reads by position in the buffer's rate store, with no timescale
                        // conversion.
                        return parent.dataBuffer.Rates.GetAt(index);
                    }
                }
            }

            public void Clear()
            {
                using (Parent.OpenSynchronizationScope())
                {
                    // Clearing needs the parent to be in edit mode, and an empty collection
                    // returns early without raising Changed.
                    parent.EnsureIsEditing();

                    if (parent.dataBuffer.Rates.Count == 0)
                        return;

                    parent.dataBuffer.Rates.Clear();
                    OnChanged();
                    // Validation results for every rate of this override are invalidated through
                    // the base rate id.
                    parent.ValidationManager.Invalidate(Properties.RateProperty.BaseId);
                }
            }

            public event CoreCollectionChangedEventHandler Changed;

            internal void OnChanged()
            {
                // Incremented even when no handler is attached, so enumerators still detect the
                // change.
                version++;

                if (Changed != null)
                    Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
            }

            /// <summary>
            /// As an iterator, these checks first run on the first MoveNext. The buffer and version
            /// are captured then, and each later step throws InvalidOperationException if either
            /// has changed.
            /// </summary>
            public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
            {
                parent.EnsureIsAccessible();
                var targetDataBuffer = parent.dataBuffer;
                var targetVersion = version;

                foreach (var rate in targetDataBuffer.Rates)
                {
                    parent.EnsureIsAccessible();

                    if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
                        throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

                    yield return rate;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
