/*
 * Holds the rate settings of a parent business object: an optional default rate, a map of discrete
 * rates keyed by time frame, and a collection of rate escalations. GetRateInternal resolves a
 * period's rate in this order: the escalation-computed rate when no discrete entry exists or the
 * period's escalation is being edited, then the discrete entry, then the default rate. Access,
 * editing, loading and rule invalidation all go through the parent object. The flag
 * CoreDataFlags.Master covers the default rate, Detail1 the discrete rates and Detail2 the
 * escalations, in loading, DTO transfer and modification tracking. An edit starts with
 * InitializeEditContext, which snapshots the buffer, and ends with DisposeEditContext, which
 * restores the snapshot on cancel; OnSave records an undo command for changed parts.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.Operations;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Subclasses supply the parent, provider, timescale, precision and whether a default rate
    /// exists; PreInitialize must run before the collections are used, since both fields stay null
    /// until then.
    /// </summary>
    public abstract class StandardRateDefinition : IBOComponent, IRateSource, IEditableDefaultRateProvider, IDefaultRateProvider
    {
        internal RateEscalationCollection escalations;
        internal DiscreteRateCollection discreteRates;

        /// <summary>
        /// Holds the default rate and the discrete-rate map. While an edit is open, this is the
        /// working copy and the edit context keeps the original buffer object.
        /// </summary>
        internal StandardRateDefinitionDataBuffer dataBuffer = new StandardRateDefinitionDataBuffer(0);
        /// <summary>
        /// Null when no edit is open, and also during edits of a new parent or of an undefined
        /// definition, because InitializeEditContext creates nothing in those cases.
        /// </summary>
        internal StandardRateDefinitionEditContext editContext;

        public abstract bool SupportsDefaultRate();
        protected abstract BusinessObject GetParent();
        protected abstract IRateProvider GetProvider();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal abstract int? InternalRatePrecision { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal abstract TimeUnit InternalTimescale { get; }

        private protected StandardRateDefinition()
        {
        }

        private protected void PreInitialize()
        {
            discreteRates = new DiscreteRateCollection(this);
            escalations = new RateEscalationCollection(this);
        }

        public BusinessObject Parent => GetParent();
        public IRateProvider Provider => GetProvider();

        #region BO API

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        CoreObject IBOComponent.Component => Parent;

        /// <summary>
        /// An inaccessible parent also counts as undefined, so this never throws for access
        /// reasons.
        /// </summary>
        public bool IsUndefined()
        {
            using (OpenSynchronizationScope())
            {
                return !Parent.IsAccessible() || CoreIsUndefined();
            }
        }

        public TimeUnit Timescale
        {
            get
            {
                using (OpenAccessibleScope())
                {
                    return this.InternalTimescale;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal virtual int? InternalRateInputPrecision => null;

        /// <summary>
        /// Detail data is loaded only for a defined definition; an undefined one returns the
        /// collection as it stands.
        /// </summary>
        public RateEscalationCollection Escalations
        {
            get
            {
                using (OpenSynchronizationScope())
                {
                    EnsureIsAccessibleAndLoaded();
                    return escalations;
                }
            }
        }

        public DiscreteRateCollection DiscreteRates
        {
            get
            {
                using (OpenSynchronizationScope())
                {
                    EnsureIsAccessibleAndLoaded();
                    return discreteRates;
                }
            }
        }

        /// <summary>
        /// Reads and writes go through the shared DefaultRateProperty descriptor, which in turn
        /// calls GetDefaultRateValue and SetDefaultRateValue.
        /// </summary>
        public double? DefaultRate
        {
            get
            {
                return Properties.DefaultRateProperty.GetDescriptor().GetNullableValue(this);
            }
            set
            {
                Properties.DefaultRateProperty.GetDescriptor().SetNullableValue(this, value);
            }
        }

        /// <summary>
        /// Replaces every discrete rate with an explicit empty (null) entry for each period an
        /// escalation spans. Example: base date P with Extend 3 yields entries P, P.Shift(1) and
        /// P.Shift(2), all null. GetDiscreteRateValue reports such entries as Empty rather than
        /// Missing, so outside edit mode GetRateInternal skips the escalation and falls back to the
        /// default rate. Overlapping escalations write the same keys again, which the indexer
        /// simply overwrites.
        /// </summary>
        public void EnsureDefaultRates()
        {
            using (OpenSynchronizationScope())
            {
                EnsureCanModify();
                // Clears the buffer directly, not through the collection, so the single
                // DiscreteRatesChanged call at the end is the only notification.
                dataBuffer.DiscreteRates.Clear();
                foreach (var escalation in escalations.items)
                {
                    var period = escalation.BaseDate;

                    var extend = escalation.Extend;
                    for (var i = 0; i < extend; i++)
                    {
                        dataBuffer.DiscreteRates[period.Shift(i)] = null;
                    }
                }
                DiscreteRatesChanged();
            }
        }

        public bool ContainsDetailDefinitions()
        {
            using (OpenAccessibleScope())
            {
                return ContainsDetailDefinitionsCore();
            }
        }

        #endregion

        #region Public API

        internal virtual bool CoreIsUndefined()
        {
            return false;
        }

        internal virtual ValueRange<double> GetRateRange()
        {
            return new ValueRange<double>(null, null);
        }

        internal virtual int GetFactorPrecision()
        {
            return 4;
        }

        /// <summary>
        /// Reads the fields directly instead of the Escalations and DiscreteRates properties, so no
        /// access or load check runs here; ContainsDetailDefinitions adds the accessible scope.
        /// </summary>
        internal bool ContainsDetailDefinitionsCore()
        {
            return discreteRates.CoreCount > 0 || escalations.CoreCount > 0;
        }

        public void Clear()
        {
            using (OpenSynchronizationScope())
            {
                EnsureCanModify();

                discreteRates.Clear();
                escalations.Clear();
                // Definitions without a default rate leave that buffer field untouched.
                if (SupportsDefaultRate())
                {
                    this.dataBuffer.DefaultRate = null;
                }
            }
        }

        internal Workspace.SynchronizationScope OpenSynchronizationScope() => Parent.OpenSynchronizationScope();

        internal Workspace.SynchronizationScope OpenAccessibleScope() => Parent.OpenAccessibleScope();

        #endregion

        #region Common Property Logic

        protected void EnsureIsAccessible()
        {
            Parent.EnsureIsAccessible();
        }

        protected void EnsureIsDefined()
        {
            Parent.EnsureStateCondition(!this.CoreIsUndefined());
        }

        /// <summary>
        /// Detail data (Detail1 and Detail2) is requested only when the definition is defined.
        /// </summary>
        protected void EnsureIsAccessibleAndLoaded()
        {
            EnsureIsAccessible();
            if (!this.CoreIsUndefined())
            {
                EnsureIsLoaded();
            }
        }

        private void EnsureIsLoaded()
        {
            Parent.EnsureDataIsAvailable(CoreDataFlags.Detail1 | CoreDataFlags.Detail2);
        }

        /// <summary>
        /// The order matters: the parent must be in edit mode, the definition defined, and only
        /// then are details loaded for change.
        /// </summary>
        protected void EnsureCanModify()
        {
            Parent.EnsureIsEditing();
            EnsureIsDefined();
            EnsureIsLoaded();
        }

        protected void DiscreteRatesChanged()
        {
            discreteRates.ContentChanged();
        }

        /// <summary>
        /// The nested `new const All` replaces the inherited value with Master plus both detail
        /// flags.
        /// </summary>
        internal abstract class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;
        }

        private BOPropertyValue<double> GetDefaultRateValue() =>
            BOPropertyValue.ToPropertyValue(this.dataBuffer.DefaultRate);

        private void SetDefaultRateValue(BOPropertyValue<double> value) =>
            this.dataBuffer.DefaultRate = value.ToNullable();

        /// <summary>
        /// Three outcomes after the period is converted to the internal timescale: no key gives
        /// Missing, a null entry gives Empty (an explicit blank), and a stored number gives that
        /// value.
        /// </summary>
        private BOPropertyValue<double> GetDiscreteRateValue(TimeFrame period)
        {
            period = period.ConvertTo(InternalTimescale);
            if (!dataBuffer.DiscreteRates.TryGetValue(period, out var value))
            {
                return BOPropertyValue<double>.Missing;
            }
            if (!value.HasValue)
            {
                return BOPropertyValue<double>.Empty;
            }
            return value.Value;
        }

        /// <summary>
        /// Notifies only when entries were actually removed.
        /// </summary>
        internal void ClearDiscreteRates()
        {
            if(this.dataBuffer.DiscreteRates.Count > 0)
            {
                this.dataBuffer.DiscreteRates.Clear();
                this.DiscreteRatesChanged();
            }
        }

        internal void ClearDiscreteRates(TimePeriod period)
        {
            if (this.dataBuffer.DiscreteRates.Count == 0)
            {
                return;
            }
            // Walks backwards so RemoveAt does not shift the entries still to be visited; the
            // change notice is sent even if no key fell in the period.
            for(var i = this.dataBuffer.DiscreteRates.Count - 1; i >= 0; i--)
            {
                if (period.Includes(this.dataBuffer.DiscreteRates.GetAt(i).Key))
                {
                    this.dataBuffer.DiscreteRates.RemoveAt(i);
                }
            }
            this.DiscreteRatesChanged();
        }

        /// <summary>
        /// Stores an override only when it differs from the escalation-computed rate, and otherwise
        /// removes the entry so the escalation keeps driving the period. Example: if the escalation
        /// gives 12.5, setting 12.5 removes the entry and setting 13 stores 13. Setting empty
        /// stores null when the escalation is defined, and removes the entry when it is not.
        /// </summary>
        private void SetDiscreteRateValue(TimeFrame period, BOPropertyValue<double> value)
        {
            period = period.ConvertTo(InternalTimescale);

            var rate = escalations.GetRate(period);

            bool differs = false;
            if (value.IsEmpty)
            {
                differs = rate.IsDefined;
            }
            else
            {
                // Values closer than 5E-13 count as equal, so rounding noise does not create
                // overrides.
                differs = !rate.IsDefined || Math.Abs(rate.Value - value.Value) >= 5E-13;
            }

            if (differs)
            {
                dataBuffer.DiscreteRates[period] = value.ToNullable();
            }
            else
            {
                dataBuffer.DiscreteRates.Remove(period);
            }

            // Invalidates rules that depend on discrete rates, among them RateRangeRule.
            Parent.InvalidateRules(PropertyIds.DiscreteRates);
            this.DiscreteRatesChanged();
        }

        internal Rate GetRateInternal(TimeFrame period)
        {
            EnsureIsLoaded();

            Rate rate = Rate.Undefined;
            var baseRate = GetDiscreteRateValue(period);
            // A period whose escalation is in edit mode always takes the escalation rate, even
            // when a discrete entry exists.
            if (baseRate.IsMissing || escalations.IsPeriodInEditMode(period))    //Calc
            {
                rate = escalations.GetRate(period);
            }
            else if (!baseRate.IsEmpty)    //Disc
            {
                rate = new Rate(discreteRates, baseRate.Value);
            }

            // Reached when the entry is Empty, or when the escalation gives no defined rate.
            if (!rate.IsDefined)  //Default
            {
                rate = GetDefaultRate();
            }

            return rate;
        }

        /// <summary>
        /// If the default rate is supported but unset, GetValueOrDefault yields a rate of 0 rather
        /// than Rate.Undefined.
        /// </summary>
        protected virtual Rate GetDefaultRate()
        {
            if (!SupportsDefaultRate())
            {
                return Rate.Undefined;
            }

            return new Rate(this, dataBuffer.DefaultRate.GetValueOrDefault());
        }

        #endregion

        #region Internal Functions

        internal void InitializeNew()
        {
        }

        /// <summary>
        /// Each part is replaced only when its flag is present; the default rate also requires
        /// SupportsDefaultRate.
        /// </summary>
        internal void UpdateContent(StandardRateDefinitionData source, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.Detail1) != 0)
                discreteRates.UpdateContent(source.DiscreteRates);

            if ((dataFlags & CoreDataFlags.Detail2) != 0)
                escalations.UpdateContent(source.Escalations);

            if ((dataFlags & CoreDataFlags.Master) != 0 && SupportsDefaultRate())
            {
                dataBuffer.DefaultRate = source.DefaultRate;
            }
        }

        /// <summary>
        /// An undefined definition leaves the target unchanged for every flag.
        /// </summary>
        internal void PushContent(ref StandardRateDefinitionData target, CoreDataFlags dataFlags)
        {
            if (this.CoreIsUndefined())
            {
                return;
            }

            if ((dataFlags & CoreDataFlags.Detail1) != 0)
            {
                target.DiscreteRates = new DataContainer<DiscreteRateData>(dataBuffer.DiscreteRates.Count);
                foreach (var item in dataBuffer.DiscreteRates)
                {
                    // Null entries are copied too, so explicit blanks survive the round trip as
                    // null values.
                    target.DiscreteRates.Add(new DiscreteRateData((System.DateTime)item.Key, item.Value));
                }
            }

            if ((dataFlags & CoreDataFlags.Detail2) != 0)
                target.Escalations = escalations.GetContent();

            if ((dataFlags & CoreDataFlags.Master) != 0 && SupportsDefaultRate())
            {
                target.DefaultRate = dataBuffer.DefaultRate;
            }
        }

		/// <summary>
		/// Without an edit context, a flag means "this part has content". With one, Detail1 and
		/// Master mean "differs from the original buffer", while Detail2 keeps the value
		/// EscalationsEdited set. For an undefined definition, the flags instead show whether the
		/// original had content that would be dropped.
		/// </summary>
		internal void UpdateModificationFlags()
		{
            DataFlagSet modificationFlags;
			if (editContext == null)
			{
				modificationFlags = CoreDataFlags.None;
                if (!CoreIsUndefined())
				{
					modificationFlags[CoreDataFlags.Detail1] = dataBuffer.DiscreteRates.Count > 0;
					modificationFlags[CoreDataFlags.Detail2] = escalations.Count > 0;
                    if (SupportsDefaultRate())
                    {
                        modificationFlags[CoreDataFlags.Master] = dataBuffer.DefaultRate.HasValue;
                    }
				}
			}
			else
			{
				modificationFlags = editContext.ModificationFlags;
                if (CoreIsUndefined())
                {
                    modificationFlags[CoreDataFlags.Detail1] = editContext.OriginalDataBuffer.DiscreteRates.Count > 0;
                    if (SupportsDefaultRate())
                    {
                        modificationFlags[CoreDataFlags.Master] = editContext.OriginalDataBuffer.DefaultRate.HasValue;
                    }
                }
                else
                {
                    modificationFlags[CoreDataFlags.Detail1] = !dataBuffer.DiscreteRates.Equals(editContext.OriginalDataBuffer.DiscreteRates);
					if(SupportsDefaultRate())
					{
						modificationFlags[CoreDataFlags.Master] = !(dataBuffer.DefaultRate == editContext.OriginalDataBuffer.DefaultRate);
					}
				}

				editContext.ModificationFlags = modificationFlags;
			}

			// Detail flags are copied to the parent in both directions. Master is only raised
			// here, never cleared, so a master change the parent recorded for its other properties
			// survives.
			var parentEditContext = Parent.EditContext;
			parentEditContext.ModificationFlags[CoreDataFlags.Detail1] = modificationFlags[CoreDataFlags.Detail1];
			parentEditContext.ModificationFlags[CoreDataFlags.Detail2] = modificationFlags[CoreDataFlags.Detail2];

            if (modificationFlags[CoreDataFlags.Master])
            {
                parentEditContext.ModificationFlags[CoreDataFlags.Master] = true;
            }
		}

		/// <summary>
		/// A definition that is undefined after commit loses its default rate, so the stale value
		/// is not kept.
		/// </summary>
		internal void OnEditCommited()
		{
            if(this.CoreIsUndefined() && SupportsDefaultRate())
            {
                dataBuffer.DefaultRate = null;
            }
        }

        internal void DeleteContent(IUndoContext undoContext)
        {
            escalations.DeleteContent(undoContext);
        }

        internal void DisposeContent()
        {
            CoreComponent.Dispose(ref escalations);
        }

        /// <summary>
        /// On an item edit, discrete rates inside the edited escalation's period are cleared so
        /// that its new computed rates show through.
        /// </summary>
        internal void EscalationsEdited(BOCollectionEditEventArgs e)
        {
            if (editContext != null)
            {
                editContext.ModificationFlags[CoreDataFlags.Detail2] = true;
            }
            Parent.InvalidateRules(PropertyIds.EscalationSets);

            if (e.Action == BOCollectionEditAction.ItemEdit)
            {
                var escalation = e.Item as RateEscalation;
                discreteRates.Clear(escalation.Period);
            }
        }

        /// <summary>
        /// The original buffer object moves into the edit context and a clone becomes the working
        /// buffer. New parents and undefined definitions get no context, so UpdateModificationFlags
        /// takes its content-based branch for them.
        /// </summary>
        internal void InitializeEditContext()
        {
            if (!Parent.IsNew() && !CoreIsUndefined())
            {
                EnsureIsLoaded();

                var sourceData = dataBuffer.Clone();
                editContext = new StandardRateDefinitionEditContext(this.dataBuffer);
                this.dataBuffer = sourceData;
            }
        }

        /// <summary>
        /// Only a cancel restores the original buffer; any other result keeps the working copy as
        /// the new state.
        /// </summary>
        internal void DisposeEditContext(BOEditOperationResult editResult)
        {
            if (editContext != null)
            {
                if (editResult == BOEditOperationResult.Cancel)
                {
                    this.dataBuffer = editContext.OriginalDataBuffer;
                    this.DiscreteRatesChanged();
                }

                editContext = null;
            }
        }

        /// <summary>
        /// Undo is recorded only for default-rate or discrete-rate changes; escalation changes
        /// (Detail2) are not part of this command.
        /// </summary>
        internal void OnSave(Transaction transaction)
        {
            if (editContext != null && editContext.ModificationFlags.ContainsAny(CoreDataFlags.Master | CoreDataFlags.Detail1))
            {
                transaction.Push(new UndoUpdateCommand(this), false);
            }
        }

        /// <summary>
        /// Captures, at save time, only the parts whose modification flags were set, taken from the
        /// edit context's original buffer.
        /// </summary>
        private sealed class UndoUpdateCommand : UndoCommand
        {
            StandardRateDefinition target;
            DataFlagSet modificationFlags;
            StandardRateDefinitionDataBuffer originalData;

            internal UndoUpdateCommand(StandardRateDefinition target)
            {
                this.target = target;
                this.modificationFlags = target.editContext.ModificationFlags;

                if (modificationFlags[CoreDataFlags.Master])
                {
                    originalData.DefaultRate = target.editContext.OriginalDataBuffer.DefaultRate;
                }
                if (modificationFlags[CoreDataFlags.Detail1])
                {
                    originalData.DiscreteRates = target.editContext.OriginalDataBuffer.DiscreteRates;
                }
            }

            /// <summary>
            /// Does nothing once the parent is disposed; the discrete map is restored by assigning
            /// the captured map, followed by a change notice.
            /// </summary>
            public override void Execute()
            {
                if (target != null && !target.Parent.IsDisposed())
                {
                    if (modificationFlags[CoreDataFlags.Master])
                    {
                        target.dataBuffer.DefaultRate = originalData.DefaultRate;
                    }
                    if (modificationFlags[CoreDataFlags.Detail1])
                    {
                        target.dataBuffer.DiscreteRates = originalData.DiscreteRates;
                        target.DiscreteRatesChanged();
                    }
                }
            }

            /// <summary>
            /// Returns true to keep the command when the target's parent is not a child of the
            /// given parent; otherwise the command disposes itself and returns false.
            /// </summary>
            internal override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
            {
                if (!target.Parent.IsChildOf(parent))
                {
                    return true;
                }
                
                this.Dispose();
                return false;
            }
        }

        #endregion

        #region Currency Values

        internal bool NeedsLibraryCurrencyChange() => NeedsUpdateCurrencyValues();

        internal void LibraryCurrencyChange(LibraryCurrencyChangeOperation operation)
        {
            UpdateCurrencyValues(operation, operation.GetExchangeRate());
        }

        /// <summary>
        /// True when the default rate is set and nonzero, when any escalation needs conversion, or
        /// when any discrete entry exists, null entries included. Example: default 0, no escalation
        /// needing update and one null entry gives true; with no entries at all it gives false.
        /// </summary>
        internal bool NeedsUpdateCurrencyValues()
        {
            if (this.CoreIsUndefined())
            {
                return false;
            }

            if ((!(this.dataBuffer.DefaultRate.HasValue) || this.dataBuffer.DefaultRate.Value == 0))
            {
                if (!this.Escalations.items.Any(escalation => escalation.NeedsUpdateCurrencyValues()))
                {
                    return this.dataBuffer.DiscreteRates.Count > 0;
                }
            }

            return true;
        }

        /// <summary>
        /// Without an input precision, rounding uses 14 digits. Example: default 10, exchange rate
        /// 1.1, precision 2 gives 11. Escalations are converted before the discrete map is rebuilt,
        /// so the comparison below uses the converted escalation rates.
        /// </summary>
        internal void UpdateCurrencyValues(IEditClient editClient, double exchangeRate)
        {
            var precision = InternalRateInputPrecision ?? 14;
            if (this.dataBuffer.DefaultRate.HasValue)
            {
                this.dataBuffer.DefaultRate = PPMath.Round(this.dataBuffer.DefaultRate.Value * exchangeRate, precision);
            }
            var currentDiscreteRates = this.dataBuffer.DiscreteRates.Clone();

            foreach (var escalation in this.Escalations.items)
            {
                if (escalation.NeedsUpdateCurrencyValues())
                {
                    // Each escalation runs its own edit. A failure cancels that edit and rethrows;
                    // at that point the default rate has already been converted, but the discrete
                    // map is still the old one, because it is replaced only after this loop.
                    escalation.BeginEdit(editClient);
                    try 
                    {
                        escalation.UpdateCurrencyValues(exchangeRate);
                        escalation.EndEdit(editClient.Client);
                    }
                    catch
                    {
                        escalation.CancelEdit(editClient.Client);
                        throw;
                    }
                }
            }

            this.dataBuffer.DiscreteRates = new VALNOTEC.Core.Collections.MapBuffer<TimeFrame, double?>(0);
            foreach (var entry in currentDiscreteRates)
            {
                TimeFrame key = entry.Key;
                double? rate = entry.Value;
                if (rate.HasValue)
                    rate = PPMath.Round(rate.Value * exchangeRate, precision);
                // A rate that rounds to zero becomes an empty entry, matching how rate properties
                // treat zero as empty.
                if (rate.GetValueOrDefault() == 0)
                    rate = new double?();

                // Applies the same rule as SetDiscreteRateValue: entries equal to the converted
                // escalation rate, or empty where the escalation is undefined, are dropped, and
                // only real overrides are kept.
                Rate rate1 = this.escalations.GetRate(key);
                bool differs;
                if (!rate.HasValue)
                {
                    differs = rate1.IsDefined;
                }
                else
                {
                    differs = !rate1.IsDefined || Math.Abs(rate1.Value - rate.Value) >= 5E-13;
                }
                if (differs)
                {
                    this.dataBuffer.DiscreteRates.Add(key, rate);
                }
            }
        }
        #endregion

        public static class Rules
        {
            public sealed class RateRangeRule : BOValidationRule
            {
                /// <summary>
                /// Re-runs whenever escalation sets or discrete rates are invalidated.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf((BOPropertyId)PropertyIds.EscalationSets, (BOPropertyId)PropertyIds.DiscreteRates);
                }

                /// <summary>
                /// Every discrete rate, and every rate the escalations give over the periods they
                /// cover, must lie in the rate range of the definition. The first rate outside it
                /// is reported against its period.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var definition = ((IStandardRateContainer)component).StandardRates;
                    var range = definition.GetRateRange();
                    // Empty entries have no value and are skipped.
                    foreach (var item in definition.dataBuffer.DiscreteRates)
                    {
                        if (item.Value.HasValue && !range.Contains(item.Value.Value))
                            return SetErrorInfo(definition, item.Key, item.Value.Value, ref errorInfo);
                    }
                    foreach (var escalation in definition.escalations.items)
                    {
                        var period = escalation.Period;
                        // Checks each single frame of the escalation's period, starting at Start,
                        // for Duration frames.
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
                /// Every failure, even one from an escalation-derived rate, is reported against the
                /// indexed discrete-rate property of that frame, together with the offending rate.
                /// </summary>
                private static bool SetErrorInfo(StandardRateDefinition definition, TimeFrame period, double rate, ref BOValidationRuleError errorInfo)
                {
                    var property = Properties.DiscreteRateProperty.GetDescriptor(period);
                    errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(definition), rate);
                    errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.RateOutOfRange);
                    return false;
                }
            }

            internal static BOValidationRule[] GetRules() => rules;

            static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new RateRangeRule(),
            };
        }

        public static class Properties
        {
            /// <summary>
            /// The default-rate id maps to the shared descriptor; any other id is tried as a
            /// discrete-rate id, which gives null for unknown ids.
            /// </summary>
            internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.DefaultRate)
                {
                    return Properties.DefaultRateProperty.GetDescriptor();
                }
                else
                {
                    return Properties.DiscreteRateProperty.TryGetDescriptor(propertyId);
                }
            }

            /// <summary>
            /// Precision, input precision and range all come from the owning definition; with only
            /// a context and no component, precision is 6.
            /// </summary>
            public abstract class RateProperty<TObject> : BODecimalPropertyDescriptor<TObject> where TObject : IBOComponent
            {
                private protected RateProperty(BOPropertyId id) : base(id)
                {
                }

                protected sealed override int? CoreGetPrecision(TObject component)
                {
                    return GetDefiniton(component).InternalRatePrecision;
                }

                protected sealed override int? CoreGetInputPrecision(TObject component)
                {
                    return GetDefiniton(component).InternalRateInputPrecision;
                }

                protected override int? CoreGetPrecision(IComponentContext context) => 6;

                protected virtual bool CanTreatZeroAsEmpty()
                {
                    return true;
                }

                /// <summary>
                /// When zero may be treated as empty, entering 0 clears the value. Example: setting
                /// a discrete rate to 0 becomes Empty, and SetDiscreteRateValue then stores null or
                /// removes the entry.
                /// </summary>
                protected override void PreProcessValue(TObject component, ref BOPropertyValue<double> value)
                {
                    base.PreProcessValue(component, ref value);

                    if (CanTreatZeroAsEmpty() && value.HasValue && value.Value == 0)
                    {
                        value = BOPropertyValue<double>.Empty;
                    }
                }

                protected abstract StandardRateDefinition GetDefiniton(TObject component);

                protected override ValueRange<double> CoreGetRange(TObject component)
                {
                    return GetDefiniton(component).GetRateRange();
                }
            }

            public abstract class RateProperty : RateProperty<StandardRateDefinition>
            {
                private protected RateProperty(BOPropertyId id) : base(id)
                {
                }

                /// <summary>
                /// The component is reached through IStandardRateContainer.StandardRates.
                /// </summary>
                protected override StandardRateDefinition CoreGetActualComponent(IBOComponent source) => ((IStandardRateContainer)source).StandardRates;
                protected sealed override StandardRateDefinition GetDefiniton(StandardRateDefinition component) => component;
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);
                protected override bool CoreIsUndefined(StandardRateDefinition component) => component.CoreIsUndefined();
            }

            public sealed class DefaultRateProperty : RateProperty
            {
                private static readonly DefaultRateProperty sharedDescriptor = new DefaultRateProperty();

                public static DefaultRateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DefaultRateProperty() : base(PropertyIds.DefaultRate)
                {
                }

                /// <summary>
                /// The property is undefined also when the definition has no default rate.
                /// </summary>
                protected override bool CoreIsUndefined(StandardRateDefinition component)
                {
                    return base.CoreIsUndefined(component) || !component.SupportsDefaultRate();
                }

                protected override BOPropertyValue<double> CoreGetValue(StandardRateDefinition component) => component.GetDefaultRateValue();
                protected override void CoreSetValue(StandardRateDefinition component, BOPropertyValue<double> value) => component.SetDefaultRateValue(value);
            }

            /// <summary>
            /// The unindexed shared descriptor carries no value (CoreSupportsValue is false);
            /// indexed descriptors are created per time frame on each call.
            /// </summary>
            public sealed class DiscreteRateProperty : RateProperty
            {
                public static readonly BOCorePropertyId BaseId = PropertyIds.DiscreteRate;
                private static readonly DiscreteRateProperty sharedDescriptor = new DiscreteRateProperty(BaseId);

                public static DiscreteRateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                public static DiscreteRateProperty GetDescriptor(TimeFrame period)
                {
                    return new DiscreteRateProperty(BaseId.Indexed(period));
                }

                /// <summary>
                /// Gives the shared descriptor for the bare id, a new descriptor for an id indexed
                /// by a TimeFrame, and null for any other id.
                /// </summary>
                internal static DiscreteRateProperty TryGetDescriptor(BOPropertyId propertyId)
                {
                    if (propertyId.Base == BaseId)
                    {
                        if (!propertyId.HasIndex)
                            return GetDescriptor();

                        if (propertyId.HasIndexOfType<TimeFrame>())
                            return new DiscreteRateProperty(propertyId);
                    }

                    return null;
                }

                private DiscreteRateProperty(BOPropertyId id) : base(id)
                {
                }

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

                protected sealed override bool CoreSupportsValue()
                {
                    return Id.HasIndex;
                }

                /// <summary>
                /// An indexed period is undefined when it cannot be converted to the definition's
                /// timescale, or when the converted frame lies outside the system period for that
                /// unit. The bare id is defined unless the base rule says otherwise.
                /// </summary>
                protected override bool CoreIsUndefined(StandardRateDefinition component)
                {
                    if (!base.CoreIsUndefined(component))
                    {
                        if (Id.HasIndex)
                        {
                            if (Period.Value.TryConvertTo(component.Timescale, out var converted))
                            {
                                return !component.Parent.ComponentContext.Workspace.SystemSettings.GetSystemPeriod(converted.Unit).Includes(converted);
                            }
                            return true;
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
                /// Period.Value assumes an indexed id; only indexed descriptors support values.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(StandardRateDefinition component) => component.GetDiscreteRateValue(Period.Value);
                protected override void CoreSetValue(StandardRateDefinition component, BOPropertyValue<double> value) => component.SetDiscreteRateValue(Period.Value, value);
            }
        }
    }
}
