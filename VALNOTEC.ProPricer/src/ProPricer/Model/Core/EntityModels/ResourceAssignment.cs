/*
 * Base types for resource assignments. The collection keeps a hash index from each assignment's
 * identity (resource, field values, burden pool, rate band, currency, calendar, work schedule,
 * rate modifier) to its object, and uses it for lookups and duplicate checks. Each object stores
 * its master data, its scheduled rate and discount, and one stored spread. The stored spread is
 * either units or equivalent heads, chosen by AmountType. The other spread is calculated on demand
 * into a cache, and it becomes the stored spread when activated. Edits change the data buffer, and
 * modification flags come from comparing it against the edit context's original buffer. The index
 * has to be refreshed through EditManager.UpdateIndexes before it is queried during an edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

using PPAC = VALNOTEC.ProPricer.Model.General.ResourceAssignmentInfo;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    /// <summary>
    /// Generic base for assignment entities whose parent supplies both a period and a timescaled
    /// period; TCollection and TObject refer back to the nested BMCollection and BMObject so the
    /// overrides can work with the concrete types.
    /// </summary>
    public abstract class ResourceAssignment<TParent, TCollection, TObject, TData, TDataBuffer> : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOSpreadEditContext<TDataBuffer>>
            where TParent : BusinessEntity, IPeriodProvider, ITimescaledPeriodProvider
            where TCollection : ResourceAssignment<TParent, TCollection, TObject, TData, TDataBuffer>.BMCollection
            where TObject : ResourceAssignment<TParent, TCollection, TObject, TData, TDataBuffer>.BMObject
            where TData : ResourceAssignmentBaseData
            where TDataBuffer : ResourceAssignmentBaseDataBuffer
    {
        protected ResourceAssignment() { }


        /// <summary>
        /// Extends the entity collection with an identity index that each storage override keeps in
        /// step with the item list.
        /// </summary>
        public abstract class BMCollection : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOSpreadEditContext<TDataBuffer>>.BMCollection
        {
            /// <summary>
            /// Keyed by each item's DataBuffer.Info.Identity; items remember their slot through
            /// identityIndexHandle so updates and removals can find them.
            /// </summary>
            internal BOKeyIndex<ResourceAssignmentIdentityBuffer, TObject> identityIndex;


            private protected BMCollection() { }


            protected override void CoreInitializeItemStorage(Int32 capacity)
            {
                base.CoreInitializeItemStorage(capacity);
                // The index is built after base storage with the shared stateless controller; the
                // requested capacity is not passed on to it.
                this.identityIndex = new BOKeyIndex<ResourceAssignmentIdentityBuffer, TObject>(IdentityIndexController.Instance);
            }
            protected override void CoreClearItemStorage()
            {
                base.CoreClearItemStorage();
                // Clearing the collection empties the index too, otherwise stale items would still
                // be found by Find and the unique-key rule.
                this.identityIndex.Clear();
            }
            protected override void CoreDisposeItemStorage()
            {
                base.CoreDisposeItemStorage();
                // On dispose the index is trimmed to zero rather than only cleared.
                this.identityIndex.TrimToZero();
            }
            protected override void CoreAddItem(TObject item)
            {
                base.CoreAddItem(item);
                // The base add runs first; the index then reads the key from the item's buffer,
                // and GetKey yields a default key for an item without a buffer.
                this.identityIndex.Add(item);
            }
            protected override void CoreRemoveItem(TObject item)
            {
                base.CoreRemoveItem(item);
                this.identityIndex.Remove(item);
            }
            /// <summary>
            /// Public lookup that opens an accessible scope around FindInternal; it returns null
            /// when no assignment has a matching identity.
            /// </summary>
            public TObject Find(IBaseResource resource, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceFields, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceAssignmentFields, BurdenPool burdenPool,
                                RateBand rateBand, Currency currency = null, WorkSchedule workSchedule = null, Int32? rateModifier = null, AccountingCalendar calendar = null)
            {
                using (OpenAccessibleScope())
                {
                    return this.FindInternal(resource, resourceFields, resourceAssignmentFields, burdenPool, rateBand, currency, workSchedule, rateModifier, calendar);
                }
            }
            /// <summary>
            /// Builds a key from the arguments, normalized against the proposal's tables, then
            /// scans the matching hash bucket. The key does not include work schedule or rate
            /// modifier, so they are compared separately: the work schedule by reference and the
            /// rate modifier by value. A null modifier matches only a stored null, and 3 matches a
            /// stored 3.
            /// </summary>
            internal TObject FindInternal(IBaseResource resource, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceFields, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceAssignmentFields, BurdenPool burdenPool,
                                          RateBand rateBand, Currency currency = null, WorkSchedule workSchedule = null, Int32? rateModifier = null, AccountingCalendar calendar = null)
            {
                // While editing, item identities may have changed without the index being
                // refreshed, so pending changes are pushed into it before searching.
                if (this.IsEditing())
                {
                    this.EditManager.UpdateIndexes(this);
                }
                // Without a band rate table the proposal ignores rate bands, so a passed band must
                // not stop a match with assignments whose band is null.
                if (this.ParentProposal.ActualBandRateTable == null)
                {
                    rateBand = null;
                }
                // Likewise, with no work schedule table both the schedule and the modifier are
                // cleared, because they only have meaning together with that table.
                if (this.ParentProposal.WorkScheduleTable == null)
                {
                    workSchedule = null;
                    rateModifier = null;
                }
                var key = new ResourceAssignmentIdentityBuffer.Key(this.ParentProposal, resource, resourceFields, resourceAssignmentFields, burdenPool, rateBand, currency, calendar);
                // A bucket can hold keys that only share a hash code, so each candidate is checked
                // with full equality below.
                foreach (var item in this.identityIndex.FindAllByHashCode(key.GetHashCode()))
                {
                    if (key.Equals(item.DataBuffer.Info.Identity) && Object.ReferenceEquals(item.DataBuffer.Info.Identity.WorkSchedule, workSchedule) && item.DataBuffer.Info.Identity.RateModifier == rateModifier)
                    {
                        return item;
                    }
                }
                // TObject is constrained to a class, so the default here is null.
                return default;
            }
            /// <summary>
            /// Stateless singleton that tells the generic index how to store handles on items, read
            /// their identity keys, and hash and compare those keys.
            /// </summary>
            private sealed class IdentityIndexController : IBOKeyIndexController<ResourceAssignmentIdentityBuffer, TObject>
            {
                private IdentityIndexController() { }

                public BOKeyIndex<ResourceAssignmentIdentityBuffer, TObject>.Handle GetHandle(TObject item)
                {
                    return item.identityIndexHandle;
                }
                public void SetHandle(TObject item, BOKeyIndex<ResourceAssignmentIdentityBuffer, TObject>.Handle value)
                {
                    item.identityIndexHandle = value;
                }
                public ResourceAssignmentIdentityBuffer GetKey(TObject item)
                {
                    // A freshly created item may not have a buffer yet; it is indexed under a
                    // default key instead of causing a failure.
                    if (item.DataBuffer == null) return default;
                    return item.DataBuffer.Info.Identity;
                }
                public Int32 GetHashCode(ResourceAssignmentIdentityBuffer key)
                {
                    return key.GetHashCode();
                }
                public Boolean Equals(ResourceAssignmentIdentityBuffer x, ResourceAssignmentIdentityBuffer y)
                {
                    // Index equality compares currencies by their actual value, so FindAll and the
                    // duplicate checks group identities on that basis.
                    return x.Equals(y, CurrencyComparison.ActualValue);
                }

                public static readonly IdentityIndexController Instance = new IdentityIndexController();
            }
        }


        /// <summary>
        /// Assignment object with interface implementations for flex shift, currency change,
        /// algorithm change, library references, scheduled rate updates and naming.
        /// </summary>
        public abstract class BMObject : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOSpreadEditContext<TDataBuffer>>.BMObject,
                                         IEditableResourceAssignment, IScheduledRateTarget, IResourceAssignmentInfoContainer, ICoreResourceAssignment,
                                         IFlexShiftTarget, IProposalCurrencyChangeTarget, ILibraryReferenceContainer, IAlgorithmChangeHandler, ICoreScheduledRateTarget, IResourceAssignmentProvider, INameProvider
        {
            /// <summary>
            /// Cache of the spread for the amount type that is not stored; it is filled by
            /// CalculateCore and cleared on change, on commit, on invalidation, and when Activate
            /// moves it into the data buffer.
            /// </summary>
            private protected SpreadBuffer calcSpreadBuffer;
            /// <summary>
            /// Set and read only through IdentityIndexController; it locates this object inside the
            /// collection's identity index.
            /// </summary>
            internal BOKeyIndex<ResourceAssignmentIdentityBuffer, TObject>.Handle identityIndexHandle;



            /// <summary>
            /// The owning task; attach, detach and change notifications are forwarded to its
            /// resourceAssignments list.
            /// </summary>
            public abstract Task ParentTask { get; }



            /// <summary>
            /// Called by FlexShift with the shifted period when the operation carries a resource
            /// filter.
            /// </summary>
            private protected abstract void AdjustParentPeriod(TimePeriod period);



            /// <summary>
            /// Static in a generic class, so there is one cache per constructed type; it is filled
            /// from the first instance that asks for rules.
            /// </summary>
            private static BOValidationRule[] rules;


            private protected BMObject() { }


            /// <summary>
            /// The index is refreshed for the whole collection first, because other items may also
            /// be mid-edit. FindAll returns this object as well, so it is skipped by reference. Any
            /// other item with an equal identity makes the rule fail.
            /// </summary>
            internal override Boolean ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
            {
                this.EditManager.UpdateIndexes(this.parentCollection);
                foreach (var x in this.parentCollection.identityIndex.FindAll(this.dataBuffer.Info.Identity))
                {
                    if (!Object.ReferenceEquals(x, this))
                    {
                        sender.SetErrorInfo(this, ref errorInfo);
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// After the base indexes, this item is re-filed under its current identity so lookups
            /// see edited keys.
            /// </summary>
            internal override void UpdateIndexes()
            {
                base.UpdateIndexes();
                this.parentCollection.identityIndex.Update((TObject)this);
            }
            /// <summary>
            /// Lazy iterator, so nothing runs, including the index refresh, until enumeration
            /// starts. The scope is exited around each yield so the caller's loop body runs outside
            /// it, and it is re-entered before the search resumes.
            /// </summary>
            public IEnumerable<TObject> GetDuplicates()
            {
                using (var scope = this.OpenAccessibleScope())
                {
                    this.EditManager.UpdateIndexes(this.parentCollection);
                    foreach (var x in this.parentCollection.identityIndex.FindAll(this.dataBuffer.Info.Identity))
                    {
                        if (!Object.ReferenceEquals(x, this))
                        {
                            scope.Exit();
                            yield return x;
                            scope.Enter();
                        }
                    }
                }
            }
            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();
                // The spread for the current actual amount type also gets its new-object defaults.
                this.Spread.InitializeNew();
            }
            protected override void UpdateContent(TData source)
            {
                // Info fields are always loaded; the flags passed along decide which parts the
                // info copies.
                this.dataBuffer.Info.UpdateContent(source.Info, source.DataFlags);
                // Scheduled rate, discount and amount type belong to the master data set and are
                // loaded only when the DTO carries it.
                if (source.dataFlags[CoreDataFlags.Master])
                {
                    if (source.ScheduledRateId.HasValue)
                    {
                        var proposal = this.ParentProposal;
                        // For an existing proposal being edited, the id is resolved against the
                        // scheduled rate table in the proposal's original buffer; otherwise the
                        // current buffer's table is used.
                        var table = (proposal.IsEditing() && !proposal.IsNew()) ? proposal.EditContext.OriginalDataBuffer.ScheduledRateTable : proposal.DataBuffer.ScheduledRateTable;
                        this.dataBuffer.ScheduledRate = table.Elements.Resolve(source.ScheduledRateId.Value);
                    }
                    else
                    {
                        this.dataBuffer.ScheduledRate = null;
                    }
                    this.dataBuffer.Discount = source.Discount;
                    this.dataBuffer.AmountType = source.AmountType;
                }
                (this.dataBuffer.AmountType == ResourceAmountType.EquivalentHeads ? this.EquivalentHeadsSpread : this.UnitsSpread).UpdateContent(source.Spread, (CoreDataFlags)source.dataFlags);
            }
            protected override void PushContent(TData target)
            {
                // Mirror of UpdateContent: info always, master fields only under the Master flag,
                // and then the active spread.
                this.dataBuffer.Info.PushContent(ref target.Info, target.DataFlags);
                if (target.dataFlags[CoreDataFlags.Master])
                {
                    if (this.dataBuffer.ScheduledRate != null)
                    {
                        target.ScheduledRateId = this.dataBuffer.ScheduledRate.Id;
                    }
                    target.Discount = this.dataBuffer.Discount;
                    target.AmountType = this.dataBuffer.AmountType;
                }
                this.Spread.PushContent(ref target.Spread, target.DataFlags);
            }
            /// <summary>
            /// The scheduled rate counts as unchanged only if it is the same element instance;
            /// derived types can add more master fields.
            /// </summary>
            private protected virtual Boolean MasterDataEquals(TDataBuffer x, TDataBuffer y)
            {
                return x.Info.MasterDataEquals(y.Info) &&
                        Object.ReferenceEquals(x.ScheduledRate, y.ScheduledRate) &&
                        x.Discount == y.Discount &&
                        x.AmountType == y.AmountType;
            }
            private protected virtual Boolean DistributionDataEquals(TDataBuffer x, TDataBuffer y)
            {
                return x.Spread.DistributionDataEquals(y.Spread);
            }
            /// <summary>
            /// Each flag is raised when the current buffer differs from the edit's original buffer
            /// in that data set. These five flags make up DataFlags.All.
            /// </summary>
            protected override void UpdateModificationFlags()
            {
                this.editContext.SetModificationFlags(CoreDataFlags.Master, !this.MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
                this.editContext.SetModificationFlags(CoreDataFlags.SpreadInfo, !this.dataBuffer.Spread.MasterDataEquals(this.editContext.OriginalDataBuffer.Spread));
                this.editContext.SetModificationFlags(CoreDataFlags.Distribution, !this.DistributionDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
                this.editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !this.dataBuffer.Info.ResourceFields.Equals(this.editContext.OriginalDataBuffer.Info.ResourceFields));
                this.editContext.SetModificationFlags(CoreDataFlags.PrpResourceFields, !this.dataBuffer.Info.Fields.Equals(this.editContext.OriginalDataBuffer.Info.Fields));
            }
            protected override void OnEditCommiting()
            {
                // Pending spread changes are applied before the base commit so that the committed
                // buffer includes them.
                this.Spread.ApplySpreadCore(false);
                base.OnEditCommiting();
            }
            internal override void OnAttached()
            {
                // The task's list is updated before the base attach, so task-level aggregates
                // include this object while it attaches.
                this.ParentTask.resourceAssignments.Attach(this, false);
                base.OnAttached();
            }
            internal override void OnDetached()
            {
                // The detach mirrors the attach, removing the object from the task's list before
                // the base detach.
                this.ParentTask.resourceAssignments.Detach(this, false);
                base.OnDetached();
            }
            protected override void OnChanged()
            {
                // Any change can affect the derived spread, so the cached calculation is dropped.
                this.calcSpreadBuffer = null;
                if (this.IsEditing())
                {
                    // True when a section-wide spread edit is active, which holds the spread data
                    // in its own buffer.
                    var sectionWideSpreadEditing = (this.editContext.SpreadEditContext != null);
                    // The stored type is not Units but the rate type is no longer Hours, so the
                    // actual type has become Units. For example, a resource changed from an hourly
                    // rate to a cost rate while heads were stored. The units spread must then take
                    // over.
                    if (this.dataBuffer.AmountType != ResourceAmountType.Units && this.InternalRateType != RateType.Hours)
                    {
                        if (sectionWideSpreadEditing)
                        {
                            // In a section-wide edit, the heads edit is cancelled and the units
                            // spread is loaded from the section buffer's master data, so the edit
                            // continues on units.
                            var master = this.editContext.SpreadEditContext.Buffer.Master;
                            this.EquivalentHeadsSpread.CancelEdit();
                            var spread = this.UnitsSpread;
                            spread.EnterEditMode();
                            spread.Copy(ref master, this.editContext.SpreadEditContext.Buffer);
                        }
                        else
                        {
                            this.UnitsSpread.EnterEditMode();
                        }
                    }
                    else if (!sectionWideSpreadEditing)
                    {
                        // Otherwise only the period data is invalidated; during a section-wide
                        // edit the spread edit context keeps its own buffer.
                        this.Spread.InvalidatePeriods();
                    }
                }
                else
                {
                    this.Spread.InvalidatePeriods();
                }
                // The task's list is notified before the base change event runs.
                this.ParentTask.resourceAssignments.OnChanged(this, false);
                base.OnChanged();
            }
            protected sealed override BOValidationRule[] GetValidationRules()
            {
                // Rules are built once per constructed type, so overrides of
                // GetValidationRulesCore must not depend on instance state.
                return rules ?? (rules = this.GetValidationRulesCore());
            }
            /// <summary>
            /// Overrides extend this list. It covers the required resource, identity uniqueness,
            /// the start/end period, and checks that the resource, rate band, burden pool,
            /// scheduled rate, work schedule and rate modifier are valid for the proposal.
            /// </summary>
            protected virtual BOValidationRule[] GetValidationRulesCore()
            {
                return new BOValidationRule[]
                {
                    new BORequiredPropertyRule(PPAC.ResourceProperty.GetDescriptor()),
                    new PPAC.UniqueKeyRule(),
                    new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor()),
                    new BOProposalResourceRule(PPAC.ResourceProperty.GetDescriptor(), PPAC.RateBandProperty.GetDescriptor(), true),
                    new PPAC.ResourceInfoMapRule(),
                    new BOProposalRateBandRule(PPAC.RateBandProperty.GetDescriptor()),
                    new BOProposalBurdenPoolRule(PPAC.BurdenPoolProperty.GetDescriptor()),
                    new BOProposalScheduledRateRule(Properties.ScheduledRateProperty.GetDescriptor()),
                    new BOProposalWorkScheduleRule(PPAC.WorkScheduleProperty.GetDescriptor()),
                    new BOProposalRateModifierRule(PPAC.WorkScheduleProperty.GetDescriptor(), PPAC.RateModifierProperty.GetDescriptor())
                };
            }

            /// <summary>
            /// The parent's period bounds the spread period; the timescaled variant comes from the
            /// same parent.
            /// </summary>
            public IPeriodProvider ConstrainingPeriodSource { get { return this.Parent; } }
            public TimePeriod ConstrainingPeriod { get { return this.Parent.Period; } }
            public TimePeriod TimescaledConstrainingPeriod { get { return this.Parent.TimescaledPeriod; } }

            /// <summary>
            /// Goes through the property descriptor, so assigning a rate also clears an explicit
            /// discount (see ScheduledRateProperty.CoreSetValue).
            /// </summary>
            public ScheduledRateTableElement ScheduledRate
            {
                get { return Properties.ScheduledRateProperty.GetDescriptor().GetValue((TObject)this); }
                set { Properties.ScheduledRateProperty.GetDescriptor().SetValue((TObject)this, value); }
            }
            public Double? Discount
            {
                get { return Properties.DiscountProperty.GetDescriptor().GetNullableValue((TObject)this); }
                set { Properties.DiscountProperty.GetDescriptor().SetNullableValue((TObject)this, value); }
            }
            /// <summary>
            /// Resolves through DiscountProperty.CoreGetActualValue, which calls
            /// GetActualDiscountCore.
            /// </summary>
            public Double ActualDiscount { get { return Properties.DiscountProperty.GetDescriptor().GetActualPropertyValue((TObject)this).Value; } }
            /// <summary>
            /// Fallback order: the assignment's own discount, then the proposal's
            /// ScheduledRateDiscount, then the resource discount. For example, an own discount of
            /// null with a proposal value of 0.1 gives 0.1.
            /// </summary>
            private protected Double GetActualDiscountCore()
            {
                var x = this.dataBuffer.Discount;
                if (x == null)
                {
                    var y = this.ParentProposal.ScheduledRateDiscount;
                    if (y == null)
                    {
                        return this.GetResourceDiscount();
                    }
                    return y.Value;
                }
                return x.Value;
            }
            /// <summary>
            /// A proposal-level override for this scheduled rate takes priority over the discount
            /// stored on the table element.
            /// </summary>
            private protected Double GetResourceDiscount()
            {
                var x = this.ParentProposal.ScheduledRateOverrides.FindInternal(this.ScheduledRate);
                if (x == null)
                {
                    return this.ScheduledRate.Discount;
                }
                return x.ActualDiscount;
            }


            public RateType RateType
            {
                get
                {
                    // The public accessor opens an accessible scope; code inside this class uses
                    // InternalRateType to skip that.
                    using (this.OpenAccessibleScope())
                    {
                        return this.InternalRateType;
                    }
                }
            }
            internal RateType InternalRateType
            {
                // Depends on the resource and rate band, so changing either can change the actual
                // amount type and which spread is active.
                get { return this.ParentProposal.GetRateType(this.dataBuffer.Info.Resource, this.dataBuffer.Info.RateBand); }
            }
            /// <summary>
            /// Each call wraps the object in a new AssignmentInfo, but reads and writes go straight
            /// to the live data buffer.
            /// </summary>
            public ResourceAssignmentInfo Info { get { return this.CreateInfo(); } }
            private protected virtual AssignmentInfo CreateInfo()
            {
                return new AssignmentInfo((TObject)this);
            }

            public ResourceAmountType AmountType
            {
                get
                {
                    using (this.OpenAccessibleScope())
                    {
                        return this.ActualAmountType;
                    }
                }
                set
                {
                    using (this.OpenSynchronizationScope())
                    {
                        // Changing the amount type is allowed only during an edit, and setting the
                        // current value does nothing.
                        this.EnsureIsEditing();
                        if (this.ActualAmountType == value) return;
                        // Equivalent heads are reachable only with an Hours rate type; asking for
                        // them otherwise maps to Units and is rejected.
                        if (value != this.GetActualAmountType(value))
                        {
                            throw new NotSupportedException();
                        }
                        // The current spread's pending edits are applied first, so the new spread
                        // is calculated from up-to-date data before it becomes the stored one.
                        this.Spread.ApplySpread(false);
                        this.GetSpread(value).Activate();
                        this.ContentChanged();
                    }
                }
            }
            /// <summary>
            /// The stored AmountType adjusted for the rate type; see GetActualAmountType.
            /// </summary>
            private protected ResourceAmountType ActualAmountType { get { return this.GetActualAmountType(this.dataBuffer.AmountType); } }

            /// <summary>
            /// Returns the spread for the actual amount type, which is the one stored in the data
            /// buffer whenever the two agree.
            /// </summary>
            public SpreadInfo Spread
            {
                get
                {
                    using (this.OpenSynchronizationScope())
                    {
                        return this.GetSpread(this.ActualAmountType);
                    }
                }
            }
            /// <summary>
            /// Each access creates a new wrapper; the state lives in the owner's buffers.
            /// </summary>
            public SpreadInfo UnitsSpread { get { return this.CreateSpreadInfo(ResourceAmountType.Units); } }
            public SpreadInfo EquivalentHeadsSpread { get { return this.CreateSpreadInfo(ResourceAmountType.EquivalentHeads); } }
            private protected ResourceAmountType GetActualAmountType(ResourceAmountType amountType)
            {
                // Units stays Units. Equivalent heads apply only with an Hours rate type: stored
                // heads with Hours give EquivalentHeads, and stored heads with a Cost rate give
                // Units.
                return (amountType == ResourceAmountType.Units || this.InternalRateType != RateType.Hours) ? ResourceAmountType.Units : ResourceAmountType.EquivalentHeads;
            }
            private protected SpreadInfo GetSpread(ResourceAmountType actualAmountType)
            {
                return (actualAmountType == ResourceAmountType.EquivalentHeads) ? this.EquivalentHeadsSpread : this.UnitsSpread;
            }
            private protected virtual SpreadInfo CreateSpreadInfo(ResourceAmountType amountType)
            {
                return new SpreadInfo((TObject)this, amountType);
            }


            void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
            {
                var resourceFilter = operation.Parameters.ResourceFilter;
                // The second argument is true only when the operation has no resource filter.
                var changedPeriod = this.Spread.FlexShift(operation, resourceFilter == null);
                if (resourceFilter != null)
                {
                    // With a resource filter, the returned shifted period is passed to the derived
                    // type's AdjustParentPeriod.
                    this.AdjustParentPeriod(changedPeriod);
                }
            }
            Boolean IProposalCurrencyChangeTarget.NeedsChange()
            {
                // A cost-rate assignment without its own currency holds amounts that need
                // converting, but only if it has any: any period for a discrete method, otherwise
                // a nonzero total.
                if (this.InternalRateType == RateType.Cost && this.dataBuffer.Info.Currency == null)
                {
                    var buffer = this.dataBuffer.Spread;
                    if (buffer.Method.IsDiscrete() ? buffer.periods.Any() : buffer.GetTotalAmount() != 0)
                    {
                        return true;
                    }
                }
                var costActualsContainer = this as ICostActualsContainer;
                if (costActualsContainer != null)
                {
                    // Failing that, an assignment with cost actuals needs the change only if some
                    // actual is nonzero; the final return covers every other case.
                    return costActualsContainer.CostActuals.Any(costActual => costActual.Value != 0);
                }
                return true;
            }
            void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
            {
                // Amounts are multiplied by the exchange rate; a factor of 1.2 turns 100 into 120.
                var factor = operation.GetExchangeRate();
                if (this.InternalRateType == RateType.Cost && this.dataBuffer.Info.Currency == null)
                {
                    // Same condition as NeedsChange; the units spread is rebuilt from the stored
                    // spread scaled by the factor.
                    this.UnitsSpread.ApplyFactor(this.dataBuffer.Spread, factor);
                }
                var costActualsContainer = this as ICostActualsContainer;
                if (costActualsContainer != null)
                {
                    // Taken by ref so that SetValue updates the container's own actuals rather
                    // than a copy.
                    ref var costActuals = ref costActualsContainer.CostActuals;
                    foreach (var costActual in costActuals)
                    {
                        costActuals.SetValue(costActual.Key, costActual.Value * factor);
                    }
                }
            }


            void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
            {
                var changed = false;
                // The rate modifier is stored as an element position, so when the algorithm
                // reorders elements it is remapped to the new position and narrowed back to Int16.
                if (this.dataBuffer.Info.Identity.RateModifier.HasValue)
                {
                    var newIndex = context.Info.GetNewElementPosition(this.dataBuffer.Info.Identity.RateModifier.Value);
                    if (newIndex != this.dataBuffer.Info.Identity.RateModifier.Value)
                    {
                        this.dataBuffer.Info.Identity.RateModifier = (Int16)newIndex;
                        changed = true;
                    }
                }
                if (this is ICostActualsContainer costActualsContainer)
                {
                    // Cost actuals remap themselves, and any change they report is combined with
                    // the modifier change.
                    changed |= costActualsContainer.CostActuals.Update(this, context);
                }
                if (changed)
                {
                    // The object is reported to the context once, and only if something changed.
                    context.AddChangedObject(this);
                }
            }
            void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
            {
                // The stored scheduled rate, the info references and the active spread's
                // references are all passed to the resolver.
                resolver.Resolve(this.dataBuffer.ScheduledRate);
                this.Info.ResolveReferences(resolver);
                this.Spread.ResolveReferences(resolver);
            }

            Task ITaskInfoProvider.Task { get { return this.ParentTask; } }
            IBusinessObjectCollection<IEditableResourceAssignment> IEditableResourceAssignment.ParentCollection { get { return (IBusinessObjectCollection<IEditableResourceAssignment>)this.parentCollection; } }
            Boolean IEditableResourceAssignment.HasCostActuals()
            {
                return this.HasCostActuals();
            }
            /// <summary>
            /// Default for types without cost actuals; derived types that hold actuals override it.
            /// </summary>
            private protected virtual Boolean HasCostActuals()
            {
                return false;
            }
            ResourceSpreadInfo IResourceSpreadContainer.Spread => this.Spread;
            ResourceSpreadInfo IResourceSpreadContainer.UnitsSpread => this.UnitsSpread;
            ResourceSpreadInfo IResourceSpreadContainer.EquivalentHeadsSpread => this.EquivalentHeadsSpread;
            General.SpreadInfo ISpreadContainer.Spread => this.Spread;
            ResourceAssignmentInfo IResourceAssignmentInfoContainer.ResourceAssignmentInfo => this.Info;
            ResourceAssignmentInfo IResourceAssignment.Info => this.Info;
            /// <summary>
            /// Through IResourceAssignment, Spread is always the units spread, while
            /// IResourceSpreadContainer.Spread returns the active one.
            /// </summary>
            ResourceSpreadInfo IResourceAssignment.Spread => this.UnitsSpread;
            ResourceSpreadInfo IResourceAssignment.EquivalentHeadsSpread => this.EquivalentHeadsSpread;
            IResourceAssignmentSource IResourceAssignment.Source => this.GetSource();
            private protected abstract IResourceAssignmentSource GetSource();
            IResourceAssignmentProvider IResourceAssignment.Provider => this;
            /// <summary>
            /// Empty title through this interface; the name comes from INameProvider instead.
            /// </summary>
            String IResourceAssignmentProvider.Title => String.Empty;

            void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
            {
                // When the context reports that it updated this object, the parent collection is
                // queued for refresh.
                if (changeContext.Update(this))
                {
                    changeContext.RefreshSet.Put(this.parentCollection);
                }
            }


            ScheduledRateTableElement ICoreScheduledRateTarget.ScheduledRate { get { return this.dataBuffer.ScheduledRate; } }
            Double? ICoreScheduledRateTarget.Discount { get { return this.dataBuffer.Discount; } }
            /// <summary>
            /// Writes the buffer directly instead of using the descriptors, so the discount given
            /// here is kept rather than cleared as the ScheduledRate setter would.
            /// </summary>
            void ICoreScheduledRateTarget.Update(ScheduledRateTableElement scheduledRate, Double? discount)
            {
                this.dataBuffer.ScheduledRate = scheduledRate;
                this.dataBuffer.Discount = discount;
                this.ContentChanged();
            }

            String INameProvider.Name { get { return this.GetName(); } }
            private protected virtual String GetName()
            {
                // The resource's name, or its default when the resource has none.
                return this.dataBuffer.Info.Resource.GetNameOrDefault();
            }


            /// <summary>
            /// Data set flags for assignments; All is the same set that UpdateModificationFlags
            /// evaluates.
            /// </summary>
            internal abstract class DataFlags : BusinessEntity.DataFlags
            {
                public const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
                public const CoreDataFlags PrpResourceFields = CoreDataFlags.PrpResourceFields;
                public const CoreDataFlags SpreadInfo = CoreDataFlags.SpreadInfo;
                public const CoreDataFlags Distribution = CoreDataFlags.Distribution;


                internal const CoreDataFlags All = CoreDataFlags.Master | ResourceFields | PrpResourceFields | SpreadInfo | Distribution;
            }
            private protected class Descriptor : BODescriptor
            {
                /// <summary>
                /// Lookup order: assignment info properties first, then scheduled rate and
                /// discount, then spread properties, and finally the base descriptor.
                /// </summary>
                public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
                {
                    IBOPropertyDescriptor x;
                    if ((x = PPAC.TryGetDescriptor(propertyId)) != null) return x;
                    if (propertyId == PropertyIds.ScheduledRate) return Properties.ScheduledRateProperty.GetDescriptor();
                    if (propertyId == PropertyIds.Discount) return Properties.DiscountProperty.GetDescriptor();
                    if ((x = SpreadInfo.TryGetDescriptor(propertyId)) != null) return x;
                    return base.GetPropertyDescriptor(propertyId);
                }
            }
            public abstract class Properties : BusinessObject.Properties
            {
                private protected Properties() { }

                public sealed class ScheduledRateProperty : BOProposalScheduledRatePropertyDescriptor<TObject>
                {
                    /// <summary>
                    /// One shared instance for each constructed type.
                    /// </summary>
                    public static ScheduledRateProperty GetDescriptor()
                    {
                        return sharedDescriptor;
                    }
                    private ScheduledRateProperty() : base(PropertyIds.ScheduledRate) { }

                    protected override BOPropertyValue<ScheduledRateTableElement> CoreGetValue(TObject component)
                    {
                        return component.dataBuffer.ScheduledRate;
                    }
                    protected override void CoreSetValue(TObject component, BOPropertyValue<ScheduledRateTableElement> value)
                    {
                        // Setting a rate clears any explicit discount and invalidates its
                        // validation, so the actual discount falls back to the proposal or
                        // resource value.
                        component.dataBuffer.ScheduledRate = value.Value;
                        if (component.dataBuffer.Discount != null)
                        {
                            component.dataBuffer.Discount = null;
                            component.ValidationManager.Invalidate(DiscountProperty.GetDescriptor().Id);
                        }
                    }


                    private static readonly ScheduledRateProperty sharedDescriptor = new ScheduledRateProperty();
                }
                public sealed class DiscountProperty : BOFactorPropertyDescriptor<TObject>
                {
                    public static DiscountProperty GetDescriptor()
                    {
                        return sharedDescriptor;
                    }
                    private DiscountProperty() : base(PropertyIds.Discount) { }

                    protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
                    {
                        // Across the proposal, the discount is undefined when it has no scheduled
                        // rate table.
                        return BOPropertyAttribute.Create(true, context.Proposal.ScheduledRateTable == null);
                    }
                    protected override Boolean CoreIsUndefined(TObject component)
                    {
                        // For a single assignment, the discount is undefined while no scheduled
                        // rate is set.
                        return component.ScheduledRate == null;
                    }
                    protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
                    {
                        return false;
                    }
                    protected override ValueRange<Double> CoreGetRange(IComponentContext context)
                    {
                        // The discount is a fraction from 0 to 1 inclusive; a 15% discount is
                        // 0.15.
                        return Range(0, 1, RangeBounds.Inclusive);
                    }
                    protected override BOPropertyValue<Double> CoreGetValue(TObject component)
                    {
                        // A null stored discount converts to an unset property value.
                        return component.dataBuffer.Discount.ToPropertyValue();
                    }
                    protected override Boolean CoreSupportsActualValue()
                    {
                        return true;
                    }
                    protected override BOPropertyValue<Double> CoreGetActualValue(TObject component)
                    {
                        // The actual value follows the fallback chain in GetActualDiscountCore.
                        return component.GetActualDiscountCore();
                    }
                    protected override void CoreSetValue(TObject component, BOPropertyValue<Double> value)
                    {
                        // An unset value is stored as null, which makes the actual value fall
                        // back.
                        component.dataBuffer.Discount = value.ToNullable();
                    }


                    private static readonly DiscountProperty sharedDescriptor = new DiscountProperty();
                }
            }
            /// <summary>
            /// Adapter that maps the info base class accessors onto the owner's buffer.
            /// </summary>
            private protected class AssignmentInfo : PPAC
            {
                internal AssignmentInfo(TObject owner) : base(owner) { }

                internal TObject Owner { get { return (TObject)this.owner; } }
                /// <summary>
                /// A ref return, so setters assign into the owner's stored Info field itself rather
                /// than into a copy.
                /// </summary>
                internal ref ResourceAssignmentInfoBuffer dataBuffer { get { return ref this.Owner.dataBuffer.Info; } }

                internal override IBaseResource GetResourceCore()
                {
                    return this.dataBuffer.Resource;
                }
                internal override BurdenPool GetBurdenPoolCore()
                {
                    return this.dataBuffer.BurdenPool;
                }
                internal override Double? GetFeeCore()
                {
                    return this.dataBuffer.Fee;
                }
                internal override RateBand GetRateBandCore()
                {
                    return this.dataBuffer.RateBand;
                }
                internal override IResourceFieldStandardValue GetResourceFieldCore(Int32 fieldIndex)
                {
                    return this.dataBuffer.ResourceFields.GetValue(fieldIndex);
                }
                internal override IResourceFieldStandardValue GetFieldCore(Int32 fieldIndex)
                {
                    return this.dataBuffer.Fields.GetValue(fieldIndex);
                }
                internal override AccountingCalendar GetCalendarCore()
                {
                    return this.dataBuffer.Calendar;
                }
                internal override Currency GetCurrencyCore()
                {
                    return this.dataBuffer.Currency;
                }
                internal override void SetResourceCore(IBaseResource value)
                {
                    this.dataBuffer.Resource = value;
                }
                internal override void SetBurdenPoolCore(BurdenPool value)
                {
                    this.dataBuffer.BurdenPool = value;
                }
                internal override void SetFeeCore(Double? value)
                {
                    this.dataBuffer.Fee = value;
                }
                internal override void SetRateBandCore(RateBand value)
                {
                    this.dataBuffer.RateBand = value;
                }
                internal override void SetCalendarCore(AccountingCalendar value)
                {
                    this.dataBuffer.Calendar = value;
                }
                internal override void SetResourceFieldCore(Int32 fieldIndex, IResourceFieldStandardValue value)
                {
                    this.dataBuffer.ResourceFields.SetValue(fieldIndex, value);
                }
                internal override void SetFieldCore(Int32 fieldIndex, IResourceFieldStandardValue value)
                {
                    this.dataBuffer.Fields.SetValue(fieldIndex, value);
                }
                protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, Boolean> filter)
                {
                    this.dataBuffer.ResourceFields.InitializeDefaults(provider, filter);
                }
                internal override void SetCurrencyCore(Currency value)
                {
                    this.dataBuffer.Currency = value;
                }
                internal override Boolean IsWorkScheduleSupported()
                {
                    // Whether work schedules are supported comes from the data model, not from
                    // this assignment.
                    return DataModel.SupportsWorkSchedule;
                }
                internal override void SetWorkSchedule(WorkSchedule value)
                {
                    this.dataBuffer.WorkSchedule = value;
                }
                internal override WorkSchedule GetWorkSchedule()
                {
                    return this.dataBuffer.WorkSchedule;
                }
                internal override Int16? GetRateModifier()
                {
                    return this.dataBuffer.RateModifier;
                }
                internal override void SetRateModifier(Int16? value)
                {
                    // The rate modifier is part of the identity key, so setting it changes how the
                    // index finds this assignment.
                    this.dataBuffer.Identity.RateModifier = value;
                }
            }
            /// <summary>
            /// Spread wrapper for one amount type. When that type is not the stored one, its data
            /// is calculated from the other spread into the owner's calcSpreadBuffer.
            /// </summary>
            public class SpreadInfo : ResourceSpreadInfo
            {
                internal SpreadInfo(TObject owner, ResourceAmountType spreadType) : base(owner, spreadType) { }


                public TObject Owner { get { return (TObject)this.owner; } }
                /// <summary>
                /// The stored spread when this wrapper's type matches the stored AmountType,
                /// otherwise the cached calculation, which may be null until it is calculated.
                /// </summary>
                internal override SpreadBuffer Original
                {
                    get
                    {
                        var owner = this.Owner;
                        return (owner.dataBuffer.AmountType == this.amountType) ? owner.dataBuffer.Spread : owner.calcSpreadBuffer;
                    }
                }


                protected override RateType GetRateType()
                {
                    return this.Owner.InternalRateType;
                }
                protected override void OnBeforeEdit()
                {
                    // Editing a calculated spread first makes it the stored one.
                    this.Activate();
                }
                /// <summary>
                /// Does nothing if this spread is already stored. Otherwise it clears any
                /// section-wide spread edit, recalculates into the cache and takes the result. It
                /// then switches AmountType, updates the curve reference against the outgoing
                /// buffer's curve, clears the stored zeroes, and installs the calculated buffer as
                /// the stored spread.
                /// </summary>
                internal void Activate()
                {
                    if (!this.IsCalculable()) return;
                    var owner = this.Owner;
                    if (owner.editContext.SpreadEditContext != null)
                    {
                        this.ClearEditContext();
                    }
                    this.Recalc(false);
                    var calc = owner.calcSpreadBuffer;
                    // The cache is emptied before the swap because its buffer becomes the stored
                    // spread.
                    owner.calcSpreadBuffer = null;
                    owner.dataBuffer.AmountType = this.amountType;
                    SetCurveReference(ref owner.dataBuffer.Spread.Curve, calc.Curve);
                    calc.ClearStoredZeroes();
                    owner.dataBuffer.Spread = calc;
                }
                internal override SpreadEditContext EditContext
                {
                    get { return this.Owner.EditContext.SpreadEditContext; }
                    set { this.Owner.EditContext.SpreadEditContext = value; }
                }
                protected override void InvalidateCalculation()
                {
                    // Dropping the cache forces CalculateCore to run again on the next access.
                    this.Owner.calcSpreadBuffer = null;
                }
                protected override void CalculateCore()
                {
                    var owner = this.Owner;
                    // Builds this type's spread from the opposite type's spread together with the
                    // assignment info: heads from units, or units from heads.
                    owner.calcSpreadBuffer = this.CreateHoursHeadsBuffer(owner.GetSpread((this.amountType == ResourceAmountType.EquivalentHeads) ? ResourceAmountType.Units : ResourceAmountType.EquivalentHeads), owner.Info, this.amountType);
                }
                protected override Boolean IsCalculable()
                {
                    // A spread can be calculated only when it is not the stored one.
                    return this.Owner.dataBuffer.AmountType != this.amountType;
                }
                public override Boolean IsReadOnly()
                {
                    // Both spreads accept edits; editing the calculated one activates it first.
                    return false;
                }
                protected override void OnEditCommited()
                {
                    // After a commit the cache may no longer match the committed data.
                    this.Owner.calcSpreadBuffer = null;
                }
                internal override void InitializeNew()
                {
                    if (this.IsCalculable())
                    {
                        // A calculated spread has no data of its own, so new-object defaults go to
                        // the active spread.
                        this.Owner.Spread.InitializeNew();
                    }
                    else
                    {
                        base.InitializeNew();
                    }
                }
                protected override void UndoCore()
                {
                    var owner = this.Owner;
                    if (this.IsCalculable())
                    {
                        // Undo on a calculated spread goes to the active spread; the stored spread
                        // is restored by copying back from the edit's original buffer.
                        owner.Spread.UndoCore();
                    }
                    else
                    {
                        this.Copy(owner.editContext.OriginalDataBuffer.Spread, owner.dataBuffer.Spread);
                    }
                }
            }
        }
    }
}
