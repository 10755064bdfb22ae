/*
 * Stores rate overrides for a parent business object as a buffer of discrete rates keyed by time
 * frame plus a collection of escalation overrides. A period's rate comes from its discrete rate
 * when one is stored, otherwise from the escalations, otherwise from a default. During an edit,
 * the original buffer is kept in the edit context and a clone is edited; cancelling restores the
 * original, and saving pushes an undo command that can put the original discrete rates back.
 * Property descriptors expose one discrete rate per time frame, and a validation rule checks
 * stored and escalated rates against the definition's rate range. Read-only descriptors for base
 * resources share the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Base for a parent's rate overrides. The subclass supplies the parent, provider, timescale
    /// and precision, and may mark the definition undefined.
    /// </summary>
    public abstract class StandardRateOverrideDefinition : IBOComponent, IRateSource
    {
        /// <summary>
        /// Working buffer of discrete rates. During an edit it holds the clone made by
        /// InitializeEditContext, and the original sits in editContext.OriginalDataBuffer.
        /// </summary>
        internal StandardRateDefinitionOverrideDataBuffer dataBuffer = new StandardRateDefinitionOverrideDataBuffer(0);
        internal RateEscalationOverrideCollection escalations;
        internal DiscreteRateOverrideCollection discreteRates;
        /// <summary>
        /// Set only between InitializeEditContext and DisposeEditContext, and only when the parent
        /// is not new and the definition is defined; null otherwise.
        /// </summary>
        internal StandardRateDefinitionOverrideEditContext editContext;





        private protected StandardRateOverrideDefinition()
        {
        }

        /// <summary>
        /// Both collections take this instance, so this must run after the subclass has set Parent,
        /// as the generic constructor does.
        /// </summary>
        protected void PreInitialize()
        {
            this.discreteRates = new DiscreteRateOverrideCollection(this);
            this.escalations = new RateEscalationOverrideCollection(this);
        }



        protected abstract BusinessObject GetParent();

        public BusinessObject Parent
        {
            get { return this.GetParent(); }
        }



        protected abstract IRateProvider GetProvider();

        public IRateProvider Provider
        {
            get { return this.GetProvider(); }
        }



        /// <summary>
        /// Undefined either when the parent is not accessible or when the subclass reports it
        /// undefined. The check runs inside the parent's synchronization scope.
        /// </summary>
        public bool IsUndefined()
        {
            using (this.OpenSynchronizationScope())
            {
                return !this.Parent.IsAccessible() || this.CoreIsUndefined();
            }
        }

        public TimeUnit Timescale
        {
            get
            {
                using (var scope = this.OpenAccessibleScope())
                {
                    return this.InternalTimescale;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal abstract TimeUnit InternalTimescale { get; }

        public RateEscalationOverrideCollection Escalations
        {
            get
            {
                using (var scope = this.OpenAccessibleScope())
                {
                    return this.escalations;
                }
            }
        }

        public DiscreteRateOverrideCollection DiscreteRates
        {
            get
            {
                using (var scope = this.OpenAccessibleScope())
                {
                    return this.discreteRates;
                }
            }
        }


        public bool ContainsDetailDefinitions()
        {
            using (var scope = this.OpenAccessibleScope())
            {
                return this.ContainsDetailDefinitionsCore();
            }
        }

        /// <summary>
        /// Same test without opening a scope, for callers such as ClearDetailDefinitionsCore that
        /// already run under one.
        /// </summary>
        internal bool ContainsDetailDefinitionsCore()
        {
            return this.discreteRates.CoreCount > 0
                || this.escalations.CoreCount > 0;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal abstract int? InternalRatePrecision { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal virtual int? InternalRateInputPrecision
        {
            get { return null; }
        }



        /// <summary>
        /// Subclasses return true to mark the definition undefined. PushContent then writes
        /// nothing, no edit context is created, and EnsureIsDefined fails.
        /// </summary>
        internal virtual bool CoreIsUndefined()
        {
            return false;
        }

        internal Workspace.SynchronizationScope OpenSynchronizationScope()
        {
            return this.Parent.OpenSynchronizationScope();
        }

        internal Workspace.SynchronizationScope OpenAccessibleScope()
        {
            return this.Parent.OpenAccessibleScope();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        CoreObject IBOComponent.Component
        {
            get { return this.Parent; }
        }

        internal virtual int GetFactorPrecision()
        {
            return 4;
        }

        /// <summary>
        /// Both bounds are null; RateRangeRule tests every rate against whatever range an override
        /// returns here.
        /// </summary>
        internal virtual ValueRange<double> GetRateRange()
        {
            return new ValueRange<double>(null, null);
        }



        protected void EnsureIsAccessible()
        {
            this.Parent.EnsureIsAccessible();
        }

        protected void EnsureIsDefined()
        {
            this.Parent.EnsureStateCondition(!this.CoreIsUndefined());
        }

        /// <summary>
        /// The parent must be in edit mode first, then the definition must be defined.
        /// </summary>
        protected void EnsureCanModify()
        {
            this.Parent.EnsureIsEditing();
            this.EnsureIsDefined();
        }



        protected void DiscreteRatesChanged()
        {
            this.discreteRates.ContentChanged();
        }

        /// <summary>
        /// Converts the frame to the definition's timescale before the lookup, so callers may pass
        /// frames of another unit. Missing means no override is stored (GetRateInternal falls back
        /// to escalations); Empty means an override was stored as null.
        /// </summary>
        private BOPropertyValue<double> GetDiscreteRateValue(TimeFrame period)
        {
            period = period.ConvertTo(this.InternalTimescale);

            double? rate;
            if (!this.dataBuffer.DiscreteRates.TryGetValue(period, out rate))
            {
                return BOPropertyValue<double>.Missing;
            }

            if (!rate.HasValue)
            {
                return BOPropertyValue<double>.Empty;
            }

            return rate.Value;
        }

        /// <summary>
        /// Stores a value only when it differs from what the escalations already yield for the
        /// period; otherwise it removes the key so the escalated rate shows through. Example:
        /// escalations give 10.0; setting 10.0 removes the entry, while setting 10.5 stores 10.5.
        /// </summary>
        private void SetDiscreteRateValue(TimeFrame period, BOPropertyValue<double> value)
        {
            period = period.ConvertTo(this.InternalTimescale);

            var escalatedRate = this.escalations.GetRate(period);
            bool isOverride;
            // An empty value is kept as a null override only when escalations would give a rate;
            // with no escalated rate there is nothing to blank out, so the key is removed.
            if (value.IsEmpty)
            {
                isOverride = escalatedRate.IsDefined;
            }
            else
            {
                // Differences below 5e-13 count as equal, so float noise does not create
                // overrides.
                isOverride = !escalatedRate.IsDefined || Math.Abs(escalatedRate.Value - value.Value) >= 5e-13;
            }

            if (isOverride)
            {
                this.dataBuffer.DiscreteRates[period] = BOPropertyValue.ToNullable(value);
            }
            else
            {
                this.dataBuffer.DiscreteRates.Remove(period);
            }

            // Rules are invalidated before the collection is told of the change.
            this.Parent.InvalidateRules(PropertyIds.DiscreteRates);
            this.DiscreteRatesChanged();
        }

        internal void ClearDiscreteRates()
        {
            if (this.dataBuffer.DiscreteRates.Count != 0)
            {
                this.dataBuffer.DiscreteRates.Clear();
                this.DiscreteRatesChanged();
            }
        }

        /// <summary>
        /// Removes only keys that the given period includes. The loop walks backwards so RemoveAt
        /// does not shift entries not yet visited. Once any entries exist, the change notice is
        /// raised even if none matched.
        /// </summary>
        internal void ClearDiscreteRates(TimePeriod period)
        {
            if (this.dataBuffer.DiscreteRates.Count == 0)
            {
                return;
            }

            for (int i = this.dataBuffer.DiscreteRates.Count - 1; i >= 0; i--)
            {
                if (period.Includes(this.dataBuffer.DiscreteRates.GetAt(i).Key))
                {
                    this.dataBuffer.DiscreteRates.RemoveAt(i);
                }
            }

            this.DiscreteRatesChanged();
        }

        /// <summary>
        /// Returns true only if there were discrete rates or escalations to clear.
        /// </summary>
        internal bool ClearDetailDefinitionsCore()
        {
            if (!this.ContainsDetailDefinitionsCore())
            {
                return false;
            }

            this.ClearDiscreteRates();
            this.escalations.Clear();
            return true;
        }

        /// <summary>
        /// Order of precedence: the escalated rate when no discrete entry exists or the escalation
        /// for the period is in edit mode; otherwise the stored discrete value. A stored null
        /// leaves the rate undefined. Any undefined result then falls back to GetDefaultRate.
        /// </summary>
        internal Rate GetRateInternal(TimeFrame period)
        {
            var rate = Rate.Undefined;
            var discreteRate = this.GetDiscreteRateValue(period);
            if (discreteRate.IsMissing || this.escalations.IsPeriodInEditMode(period))
            {
                rate = this.escalations.GetRate(period);
            }
            else if (!discreteRate.IsEmpty)
            {
                rate = new Rate(this.discreteRates, discreteRate.Value);
            }

            if (!rate.IsDefined)
            {
                rate = this.GetDefaultRate();
            }

            return rate;
        }

        protected virtual Rate GetDefaultRate()
        {
            return Rate.Undefined;
        }



        internal void InitializeNew()
        {
        }

        /// <summary>
        /// Only the parts whose flags are set are reloaded from the source.
        /// </summary>
        internal void UpdateContent(StandardRateDefinitionOverrideData source, CoreDataFlags dataFlags)
        {
            if ((dataFlags & DataFlags.DiscreteRates) != 0)
            {
                this.discreteRates.UpdateContent(source.DiscreteRates);
            }

            if ((dataFlags & DataFlags.Escalations) != 0)
            {
                this.escalations.UpdateContent(source.Escalations);
            }
        }

        /// <summary>
        /// An undefined definition writes nothing and leaves target unchanged. Each key is cast to
        /// DateTime for the data record.
        /// </summary>
        internal void PushContent(ref StandardRateDefinitionOverrideData target, CoreDataFlags dataFlags)
        {
            if (this.CoreIsUndefined())
            {
                return;
            }

            if ((dataFlags & DataFlags.DiscreteRates) != 0)
            {
                target.DiscreteRates = new DataContainer<DiscreteRateData>(this.dataBuffer.DiscreteRates.Count);
                foreach (var item in this.dataBuffer.DiscreteRates)
                {
                    target.DiscreteRates.Add(new DiscreteRateData((DateTime)item.Key, item.Value));
                }
            }

            if ((dataFlags & DataFlags.Escalations) != 0)
            {
                target.Escalations = this.escalations.GetContent();
            }
        }

        /// <summary>
        /// Outside an edit, each detail flag just tells whether that part has content. In an edit,
        /// the discrete flag tells whether the working buffer differs from the original; when
        /// undefined, it tells whether the original had any entries. The escalations flag keeps the
        /// value set by EscalationsEdited.
        /// </summary>
        internal void UpdateModificationFlags()
        {
            DataFlagSet flags;
            if (this.editContext == null)
            {
                flags = (DataFlagSet)CoreDataFlags.None;
                if (!this.CoreIsUndefined())
                {
                    flags[DataFlags.DiscreteRates] = this.dataBuffer.DiscreteRates.Count != 0;
                    flags[DataFlags.Escalations] = this.escalations.Count != 0;
                }
            }
            else
            {
                flags = this.editContext.ModificationFlags;
                if (this.CoreIsUndefined())
                {
                    flags[DataFlags.DiscreteRates] = this.editContext.OriginalDataBuffer.DiscreteRates.Count != 0;
                }
                else
                {
                    flags[DataFlags.DiscreteRates] = !this.dataBuffer.DiscreteRates.Equals(this.editContext.OriginalDataBuffer.DiscreteRates);
                }

                this.editContext.ModificationFlags = flags;
            }

            // Both detail flags are copied to the parent's edit context. Master is only ever
            // raised there, never cleared.
            var parentContext = this.Parent.EditContext;
            parentContext.ModificationFlags[DataFlags.DiscreteRates] = flags[DataFlags.DiscreteRates];
            parentContext.ModificationFlags[DataFlags.Escalations] = flags[DataFlags.Escalations];
            if (flags[CoreDataFlags.Master])
            {
                parentContext.ModificationFlags[CoreDataFlags.Master] = true;
            }
        }

        internal void OnEditCommited()
        {
        }

        internal void DeleteContent(IUndoContext undoContext)
        {
            this.escalations.DeleteContent(undoContext);
        }

        internal void DisposeContent()
        {
            CoreComponent.Dispose(ref this.escalations);
        }

        /// <summary>
        /// Marks escalations modified and invalidates the escalation rules. When an item was
        /// edited, the discrete overrides inside its period are cleared so the edited escalation's
        /// rates take effect.
        /// </summary>
        internal void EscalationsEdited(BOCollectionEditEventArgs e)
        {
            if (this.editContext != null)
            {
                this.editContext.ModificationFlags[DataFlags.Escalations] = true;
            }

            this.Parent.InvalidateRules(PropertyIds.EscalationSets);

            if (e.Action == BOCollectionEditAction.ItemEdit)
            {
                var escalation = e.Item as RateEscalationOverride;
                this.discreteRates.Clear(escalation.Period);
            }
        }

        /// <summary>
        /// The current buffer becomes the original held by the edit context, and the clone becomes
        /// the working buffer, so edits never touch the original. New parents and undefined
        /// definitions get no edit context.
        /// </summary>
        internal void InitializeEditContext()
        {
            if (!this.Parent.IsNew() && !this.CoreIsUndefined())
            {
                var workingBuffer = this.dataBuffer.Clone();
                this.editContext = new StandardRateDefinitionOverrideEditContext(this.dataBuffer);
                this.dataBuffer = workingBuffer;
            }
        }

        /// <summary>
        /// Only Cancel swaps the original buffer back; any other result keeps the edited working
        /// buffer.
        /// </summary>
        internal void DisposeEditContext(BOEditOperationResult editResult)
        {
            if (this.editContext != null)
            {
                if (editResult == BOEditOperationResult.Cancel)
                {
                    this.dataBuffer = this.editContext.OriginalDataBuffer;
                    this.DiscreteRatesChanged();
                }

                this.editContext = null;
            }
        }

        /// <summary>
        /// An undo command is pushed only when master data or discrete rates were modified during
        /// the edit.
        /// </summary>
        internal void OnSave(Transaction transaction)
        {
            if (this.editContext != null
                && this.editContext.ModificationFlags.ContainsAny(CoreDataFlags.Master | DataFlags.DiscreteRates))
            {
                transaction.Push(new UndoUpdateCommand(this), false);
            }
        }



        /// <summary>
        /// Maps this component's two detail parts onto the generic detail slots of CoreDataFlags.
        /// </summary>
        internal abstract class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal const CoreDataFlags All = CoreDataFlags.Master | DiscreteRates | Escalations;

            protected DataFlags()
            {
            }
        }

        /// <summary>
        /// Captures the edit's modification flags and, if discrete rates changed, the original
        /// discrete rates. Execute writes those back unless the parent has been disposed.
        /// </summary>
        private sealed class UndoUpdateCommand : UndoCommand
        {
            private StandardRateOverrideDefinition target;
            private DataFlagSet modificationFlags;
            private StandardRateDefinitionOverrideDataBuffer originalData;

            internal UndoUpdateCommand(StandardRateOverrideDefinition target)
            {
                this.target = target;
                this.modificationFlags = target.editContext.ModificationFlags;
                if (this.modificationFlags[DataFlags.DiscreteRates])
                {
                    this.originalData.DiscreteRates = target.editContext.OriginalDataBuffer.DiscreteRates;
                }
            }

            public override void Execute()
            {
                if (this.target != null
                    && !this.target.Parent.IsDisposed()
                    && this.modificationFlags[DataFlags.DiscreteRates])
                {
                    this.target.dataBuffer.DiscreteRates = this.originalData.DiscreteRates;
                    this.target.DiscreteRatesChanged();
                }
            }

            /// <summary>
            /// When the target's parent is a child of the given parent, the command disposes itself
            /// and returns false; otherwise it returns true and is kept.
            /// </summary>
            internal override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
            {
                if (!this.target.Parent.IsChildOf(parent))
                {
                    return true;
                }

                this.Dispose();
                return false;
            }
        }

        public static class Properties
        {
            /// <summary>
            /// Only discrete-rate ids are recognised; any other id yields null.
            /// </summary>
            internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
            {
                return DiscreteRateProperty.TryGetDescriptor(propertyId);
            }

            /// <summary>
            /// Rate descriptor that finds the definition for a component. Without a component,
            /// precision is 6; with one, precision, input precision and range come from the
            /// definition.
            /// </summary>
            public abstract class RateProperty<TObject> : BODecimalPropertyDescriptor<TObject>
                where TObject : IBOComponent
            {
                private protected RateProperty(BOPropertyId id)
                    : base(id)
                {
                }

                protected abstract StandardRateOverrideDefinition GetDefiniton(TObject component);

                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 6;
                }

                protected sealed override int? CoreGetPrecision(TObject component)
                {
                    return this.GetDefiniton(component).InternalRatePrecision;
                }

                protected sealed override int? CoreGetInputPrecision(TObject component)
                {
                    return this.GetDefiniton(component).InternalRateInputPrecision;
                }

                protected override ValueRange<double> CoreGetRange(TObject component)
                {
                    return this.GetDefiniton(component).GetRateRange();
                }
            }

            public abstract class RateProperty : RateProperty<StandardRateOverrideDefinition>
            {
                private protected RateProperty(BOPropertyId id)
                    : base(id)
                {
                }

                protected sealed override StandardRateOverrideDefinition GetDefiniton(StandardRateOverrideDefinition component)
                {
                    return component;
                }

                /// <summary>
                /// Resolves a container to its StandardRates definition, which becomes the
                /// component for the other overrides here.
                /// </summary>
                protected override StandardRateOverrideDefinition CoreGetActualComponent(IBOComponent source)
                {
                    return ((IStandardRateOverrideContainer)source).StandardRates;
                }

                /// <summary>
                /// Reported as dynamic at context level, so undefinedness is decided per component.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsUndefined(StandardRateOverrideDefinition component)
                {
                    return component.CoreIsUndefined();
                }
            }

            /// <summary>
            /// The unindexed shared instance describes the property in general and supports no
            /// value. An instance indexed by a TimeFrame addresses one period, and a new one is
            /// created per call.
            /// </summary>
            public sealed class DiscreteRateProperty : RateProperty
            {
                public static readonly BOCorePropertyId BaseId = PropertyIds.DiscreteRate;

                public static DiscreteRateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                public static DiscreteRateProperty GetDescriptor(TimeFrame period)
                {
                    return new DiscreteRateProperty(BaseId.Indexed(period));
                }

                /// <summary>
                /// Returns null for another base id or for an index that is not a TimeFrame.
                /// </summary>
                internal static DiscreteRateProperty TryGetDescriptor(BOPropertyId propertyId)
                {
                    if (propertyId.Base == BaseId)
                    {
                        if (!propertyId.HasIndex)
                        {
                            return GetDescriptor();
                        }
                        else if (propertyId.HasIndexOfType<TimeFrame>())
                        {
                            return new DiscreteRateProperty(propertyId);
                        }
                    }

                    return null;
                }

                private static readonly DiscreteRateProperty sharedDescriptor = new DiscreteRateProperty(BaseId);

                private DiscreteRateProperty(BOPropertyId id)
                    : base(id)
                {
                }

                public TimeFrame? Period
                {
                    get { return this.Id.HasIndex ? this.Id.GetIndexOfType<TimeFrame>() : (TimeFrame?)null; }
                }

                protected sealed override bool CoreSupportsValue()
                {
                    return this.Id.HasIndex;
                }

                /// <summary>
                /// An indexed rate is undefined when the definition is, when its frame cannot be
                /// converted to the definition's timescale, or when the converted frame falls
                /// outside the workspace's system period for that unit. The unindexed descriptor is
                /// defined whenever the definition is.
                /// </summary>
                protected override bool CoreIsUndefined(StandardRateOverrideDefinition component)
                {
                    if (!base.CoreIsUndefined(component))
                    {
                        if (this.Id.HasIndex)
                        {
                            if (this.Period.Value.TryConvertTo(component.Timescale, out var period))
                            {
                                return !component.Parent.ComponentContext.Workspace.SystemSettings
                                    .GetSystemPeriod(period.Unit).Includes(period);
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }

                /// <summary>
                /// Period.Value throws on the unindexed descriptor, which reports no value support;
                /// both accessors assume an index.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(StandardRateOverrideDefinition component)
                {
                    return component.GetDiscreteRateValue(this.Period.Value);
                }

                protected override void CoreSetValue(StandardRateOverrideDefinition component, BOPropertyValue<double> value)
                {
                    component.SetDiscreteRateValue(this.Period.Value, value);
                }
            }
        }

        public static class Rules
        {
            /// <summary>
            /// One shared rule instance serves every definition.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new RateRangeRule(),
            };

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            public sealed class RateRangeRule : BOValidationRule
            {
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.EscalationSets, PropertyIds.DiscreteRates);
                }

                /// <summary>
                /// Every discrete rate, and every rate the escalations give over the runs of
                /// periods they cover, must lie in the rate range of the definition. The first
                /// rate outside it is reported against its period.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var definition = ((IStandardRateOverrideContainer)component).StandardRates;
                    var range = definition.GetRateRange();
                    // Stored nulls are blank overrides with no rate, so they are skipped.
                    foreach (var item in definition.dataBuffer.DiscreteRates)
                    {
                        if (item.Value.HasValue && !range.Contains(item.Value.Value))
                            return SetErrorInfo(definition, item.Key, item.Value.Value, ref errorInfo);
                    }
                    // Each merged run of escalation periods is walked frame by frame from its
                    // start; the first defined rate outside the range stops validation.
                    foreach (var period in GetPeriodRanges(definition))
                    {
                        for (var i = 0; i < period.Duration; i++)
                        {
                            var frame = period.Start.Value + i;
                            var rate = definition.escalations.GetRate(frame);
                            if (rate.IsDefined && !range.Contains(rate.Value))
                                return SetErrorInfo(definition, frame, rate.Value, ref errorInfo);
                        }
                    }
                    return true;
                }

                /// <summary>
                /// The error is filed under the indexed discrete-rate property for the offending
                /// frame. The method returns false so Validate can return its result directly.
                /// </summary>
                private static bool SetErrorInfo(StandardRateOverrideDefinition definition, TimeFrame period, double rate, ref BOValidationRuleError errorInfo)
                {
                    var property = Properties.DiscreteRateProperty.GetDescriptor(period);
                    errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(definition), rate);
                    errorInfo.Message = VALNOTEC.ProPricer.General.ExceptionMessage.Format(BOExceptionMessage.RateOutOfRange);
                    return false;
                }

                /// <summary>
                /// Sorts escalation periods by start and merges neighbours that IsAdjacentTo
                /// reports adjacent into single runs. Example: frames 1–3 and 4–6 yield one run
                /// 1–6, while 1–3 and 6–8 yield two. No escalations yields nothing.
                /// </summary>
                private static IEnumerable<TimePeriod> GetPeriodRanges(StandardRateOverrideDefinition target)
                {
                    var ranges = target.escalations.items
                        .Select(x => x.Period)
                        .OrderBy(x => x.Start.Value);

                    TimePeriod? currentRange = null;
                    foreach (var range in ranges)
                    {
                        if (currentRange == null)
                        {
                            currentRange = range;
                        }
                        else
                        {
                            if (currentRange.Value.IsAdjacentTo(range))
                            {
                                currentRange = currentRange.Value.Combine(range);
                            }
                            else
                            {
                                yield return currentRange.Value;
                                currentRange = range;
                            }
                        }

                    }

                    if (currentRange != null)
                    {
                        yield return currentRange.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Typed variant that sets Parent before calling PreInitialize, since the collections need the
    /// parent. The parent is also the rate provider.
    /// </summary>
    public abstract class StandardRateOverrideDefinition<TParent> : StandardRateOverrideDefinition
        where TParent : BusinessEntity, IStandardRateOverrideContainer
    {
        private protected StandardRateOverrideDefinition(TParent parent)
        {
            this.Parent = parent;
            this.PreInitialize();
        }

        /// <summary>
        /// Hides the base Parent with a typed one; the base property still reaches this value
        /// through GetParent.
        /// </summary>
        public new TParent Parent { get; }

        protected sealed override BusinessObject GetParent()
        {
            return this.Parent;
        }

        protected sealed override IRateProvider GetProvider()
        {
            return this.Parent;
        }

        /// <summary>
        /// Both overloads pass the escalation with this definition's calculation-source escalations
        /// to the shared helper.
        /// </summary>
        public double GetActualBaseRate(RateEscalation escalation)
        {
            return RateEscalationCalcHelper.GetActualBaseRate(escalation,
                this.Escalations.GetCalcSourceEscalations());
        }

        public double GetActualBaseRate(RateEscalationOverride escalation)
        {
            return RateEscalationCalcHelper.GetActualBaseRate(escalation,
                this.Escalations.GetCalcSourceEscalations());
        }
    }

    /// <summary>
    /// Resource descriptions for a proposal, with read-only descriptors for a base resource's name,
    /// description, type and calendar.
    /// </summary>
    public static class BaseResourceDescriptor
    {
        /// <summary>
        /// Precedence: the proposal's rate card element when rate cards are supported, then the
        /// resource's override for the proposal, then the source's own description or default. A
        /// null target goes straight to the last step.
        /// </summary>
        public static string GetDescription(this IBaseResource source, Proposal target)
        {
            if (target != null)
            {
                if (DataModel.SupportsRateCard)
                {
                    var element = target.RateCardElements.Find(source);
                    if (element != null)
                    {
                        return element.ActualDescription;
                    }
                }

                var @override = (source as Resource).GetOverride(target);
                if (@override != null)
                {
                    return @override.ActualDescription;
                }
            }

            return source.GetDescriptionOrDefault();
        }

        /// <summary>
        /// Shared read-only descriptor; GetDescriptor always returns the same instance.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<IBaseResource>
        {
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private NameProperty()
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(IBaseResource component)
            {
                return component.Name;
            }
        }

        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<IBaseResource>
        {
            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DescriptionProperty()
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(IBaseResource component)
            {
                return component.Description;
            }
        }

        public sealed class TypeProperty : BOEnumPropertyDescriptor<IBaseResource, ResourceType>
        {
            private static readonly TypeProperty sharedDescriptor = new TypeProperty();

            public static TypeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private TypeProperty()
                : base(PropertyIds.Type)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<ResourceType> CoreGetValue(IBaseResource component)
            {
                return component.Type;
            }
        }

        public sealed class CalendarProperty : BOReferencePropertyDescriptor<IBaseResource, AccountingCalendar>
        {
            private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();

            public static CalendarProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private CalendarProperty()
                : base(PropertyIds.Calendar)
            {
            }

            /// <summary>
            /// The calendar is undefined when the data model does not support accounting calendars.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return !DataModel.SupportsAccountingCalendar;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<AccountingCalendar> CoreGetValue(IBaseResource component)
            {
                return component.Calendar;
            }
        }
    }
}
