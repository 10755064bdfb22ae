/*
 * Models the read-only resource assignment that one resource allocation item contributes to a
 * task. Update pushes in its data: the allocation level, the amount buffer, the effective period
 * and the base assignments. Update also clears the cached spread buffers. Info and the spread
 * properties return new view objects on every read. AssignmentInfo reads everything from the
 * parent item's data buffer, while SpreadInfo reads amounts from allocationValues and keeps
 * calculated buffers in this object's two SpreadBuffer fields. Public reads that touch shared
 * state open a synchronization scope and check accessibility first.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.General;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class ResourceAllocationAssignment : CoreObject, IBOComponent, ICoreResourceAssignment, IResourceAssignment, IResourceAssignmentProvider, IResourceAssignmentInfoContainer, ISpreadContainer, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider
    {

        /// <summary>
        /// Calculated spread buffers for units and equivalent heads. Null means invalidated, and
        /// SpreadInfo reaches them by reference through CalcBuffer.
        /// </summary>
        private SpreadBuffer unitSpreadBuffer;
        private SpreadBuffer headsSpreadBuffer;
        /// <summary>
        /// Set by Update, and reported as ConstrainingPeriod.
        /// </summary>
        private TimePeriod effectivePeriod;

        /// <summary>
        /// Amounts per timescaled period, shared by every spread view. It stays null until Update
        /// runs.
        /// </summary>
        private AmountBuffer allocationValues;
        /// <summary>
        /// Compared against -2 by SpreadInfo: a value above -2 makes non-actual spreads
        /// amount-undefined. Update overwrites it with the item's AllocationLevel.
        /// </summary>
        private int amountLevel = -2;
        private IReadOnlyList<IResourceAssignment> baseResourceAssignments = VALNOTEC.Core.Array<IResourceAssignment>.Empty;

        /// <summary>
        /// Only links the assignment to its collection and task. Amounts, period and base
        /// assignments arrive later through Update.
        /// </summary>
        internal ResourceAllocationAssignment(ResourceAllocationAssignmentCollection parentCollection, Task task)
        {
            this.ParentCollection = parentCollection;
            this.Task = task;

            this.SetStateFlags(StateFlags.Initialized, true);
        }

        protected override string GetComponentDescription()
        {
            return BODescription.ResourceAllocationAssignment;
        }

        public ResourceAllocationAssignmentCollection ParentCollection { get; private set; }
        protected override CoreCollection GetParentCollection()
        {
            return this.ParentCollection;
        }

        /// <summary>
        /// Parent is the allocation item that owns the collection, and Source is that item's own
        /// parent allocation.
        /// </summary>
        public ResourceAllocationItem Parent { get { return this.ParentCollection.Parent; } }
        public ResourceAllocation Source { get { return this.Parent.Parent; } }
        public Task Task { get; private set; }

        public ResourceAssignmentInfo Info
        {
            get { return new AssignmentInfo(this); }
        }

        /// <summary>
        /// Every Core getter forwards to the parent item's DataBuffer.Info, so resource, burden
        /// pool, fee, rate band, fields, calendar and currency always follow the item rather than
        /// this assignment.
        /// </summary>
        private sealed class AssignmentInfo : ResourceAssignmentInfo
        {
            public AssignmentInfo(ResourceAllocationAssignment owner)
                : base(owner) { }

            public new ResourceAllocationAssignment Owner { get { return (ResourceAllocationAssignment)this.owner; } }

            internal override IBaseResource GetResourceCore()
            {
                return Owner.Parent.DataBuffer.Info.Resource;
            }

            internal override BurdenPool GetBurdenPoolCore()
            {
                return Owner.Parent.DataBuffer.Info.BurdenPool;
            }

            internal override double? GetFeeCore()
            {
                return Owner.Parent.DataBuffer.Info.Fee;
            }

            internal override RateBand GetRateBandCore()
            {
                return Owner.Parent.DataBuffer.Info.RateBand;
            }

            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
            {
                return Owner.Parent.DataBuffer.Info.ResourceFields.GetValue(fieldIndex);
            }

            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
            {
                return Owner.Parent.DataBuffer.Info.Fields.GetValue(fieldIndex);
            }

            internal override AccountingCalendar GetCalendarCore()
            {
                return Owner.Parent.DataBuffer.Info.Calendar;
            }

            internal override Currency GetCurrencyCore()
            {
                return Owner.Parent.DataBuffer.Info.Currency;
            }

            internal override Currency GetCurrency()
            {
                return null;
            }

            /// <summary>
            /// Both the info as a whole and its currency are reported as read-only, with no
            /// condition.
            /// </summary>
            protected override bool IsReadOnly()
            {
                return true;
            }
            protected override bool IsCurrencyReadOnly()
            {
                return true;
            }
        }

        /// <summary>
        /// Defaults to a non-actual units spread.
        /// </summary>
        private SpreadInfo GetSpread(ResourceAmountType amountType = ResourceAmountType.Units, bool actual = false)
        {
            return new SpreadInfo(this, amountType, actual);
        }

        private sealed class SpreadInfo : ResourceSpreadInfo
        {
            public readonly bool IsActualSpread;

            public SpreadInfo(ResourceAllocationAssignment owner, ResourceAmountType amountType, bool isActualSpread)
                : base(owner, amountType)
            {
                this.IsActualSpread = isActualSpread;
            }

            private new ResourceAllocationAssignment Owner { get { return (ResourceAllocationAssignment)this.owner; } }
            public override int AmountLevel { get { return Owner.amountLevel; } }
            /// <summary>
            /// Actual spreads are never amount-undefined. For a non-actual spread, amountLevel -2
            /// gives false and amountLevel 0 gives true.
            /// </summary>
            private bool IsAmountUndefined { get { return !this.IsActualSpread && this.AmountLevel > -2; } }

            /// <summary>
            /// There is no edit context, and assignments to it are discarded.
            /// </summary>
            internal override SpreadEditContext EditContext { get { return null; } set { } }
            /// <summary>
            /// An amount-undefined spread reports SpreadBuffer.Undefined. Otherwise it reports the
            /// cached buffer, which is null after invalidation.
            /// </summary>
            internal override SpreadBuffer Original { get { return this.IsAmountUndefined ? SpreadBuffer.Undefined : this.CalcBuffer; } }

            private ref SpreadBuffer CalcBuffer
            {
                get
                {
                    // Returns a reference to the owner's field, so writes through CalcBuffer
                    // replace the cached buffer. Any amount type other than Units maps to the
                    // heads buffer.
                    return ref (this.amountType != ResourceAmountType.Units ? ref Owner.headsSpreadBuffer : ref Owner.unitSpreadBuffer);
                }
            }

            protected override int GetDefaultPrecision()
            {
                return -1;
            }

            protected override RateType GetRateType()
            {
                return Owner.Info.RateType;
            }

            protected override bool IsCalculable()
            {
                return true;
            }

            protected override void InvalidateCalculation()
            {
                // A heads spread clears only the heads buffer, while a units spread clears both.
                // Amount-undefined spreads leave the caches alone.
                if (!this.IsAmountUndefined)
                    Owner.InvalidateSpreads(amountType == ResourceAmountType.EquivalentHeads);
            }

            protected override double? GetAmountCore(TimeFrame timescaledPeriod)
            {
                // Amounts come from allocationValues whatever the amount type or actual flag.
                return this.Owner.allocationValues[timescaledPeriod];
            }

            protected override double GetTotalAmountCore()
            {
                return this.Owner.allocationValues.GetTotalAmount();
            }

            protected override IEnumerable<KeyValuePair<TimeFrame, double>> GetAmountPeriodsCore()
            {
                return this.Owner.allocationValues;
            }

            protected override bool AnyAmountEnforcingPeriods()
            {
                // Periods enforce amounts only for an amount-undefined spread with at least one
                // stored value.
                return this.IsAmountUndefined && this.Owner.allocationValues.Count != 0;
            }

            protected override bool IsAmountEnforcingPeriodCore(TimeFrame timescaledPeriod)
            {
                return this.IsAmountUndefined && this.Owner.allocationValues.Contains(timescaledPeriod);
            }
            protected override IEnumerable<TimeFrame> GetAmountEnforcingPeriods()
            {
                return this.AnyAmountEnforcingPeriods() ? this.Owner.allocationValues.Periods : Enumerable.Empty<TimeFrame>();
            }
            protected override TimePeriod GetAmountEnforcingPeriodRange()
            {
                // Undefined unless the spread is amount-undefined, in which case it is the span of
                // the stored values.
                return this.IsAmountUndefined ? this.Owner.allocationValues.Period : TimePeriod.Undefined;
            }
        }

        /// <summary>
        /// The heads buffer is always cleared, and the units buffer only when headsOnly is false.
        /// </summary>
        private void InvalidateSpreads(bool headsOnly = false)
        {
            this.headsSpreadBuffer = null;
            if (!headsOnly)
                this.unitSpreadBuffer = null;
        }


        public IReadOnlyList<IResourceAssignment> BaseResourceAssignments
        {
            // Returns the array stored by the last Update, or an empty array before the first one.
            get { using (var scope = this.OpenSynchronizationScope()) { this.EnsureIsAccessible(); return this.baseResourceAssignments; } }
        }

        internal void Update(DequeBuffer<ICoreResourceAssignment> baseResourceAssignments, AmountBuffer allocationValues, TimePeriod allocationItemPeriod)
        {
            // If the item's period has a duration, the effective period is that period constrained
            // to the task's period. Otherwise it is a TimePeriod built only from the task period's
            // unit.
            this.amountLevel = this.Parent.DataBuffer.AllocationLevel;
            this.allocationValues = allocationValues;
            this.effectivePeriod = allocationItemPeriod.HasDuration ? allocationItemPeriod.Constrain(this.Task.PeriodInternal) : new TimePeriod(this.Task.PeriodInternal.Unit);
            // ToArray makes a new array, so later changes to the deque do not reach this
            // assignment.
            this.baseResourceAssignments = baseResourceAssignments.ToArray();

            // Clears both caches so the next spread calculation uses the new values.
            this.InvalidateSpreads();
        }



        public double? GetAllocationFactor()
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();
                // Only the MonthToTotal method has a single factor; every other method yields null
                // here.
                return this.Parent.DataBuffer.AllocationMethod == ResourceAllocationMethod.MonthToTotal ? this.Parent.totalAllocationFactor : (double?)null;
            }
        }
        public double? GetAllocationFactor(TimeFrame period)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();
                // Under MonthToTotal the total factor is returned for any period. Otherwise the
                // factor comes from the item's per-period table for the given period.
                return this.Parent.DataBuffer.AllocationMethod == ResourceAllocationMethod.MonthToTotal ? this.Parent.totalAllocationFactor : this.Parent.periodAllocationFactors[period];
            }
        }

        public TimePeriod ConstrainingPeriod { get { return this.effectivePeriod; } }
        /// <summary>
        /// The timescaled constraint uses the task's timescaled period directly and does not narrow
        /// it by the item period as effectivePeriod does.
        /// </summary>
        public TimePeriod TimescaledConstrainingPeriod { get { return this.Task.TimescaledPeriod; } }
        public IPeriodProvider ConstrainingPeriodSource { get { return this.Task; } }

        CoreObject IBOComponent.Component { get { return this; } }
        ResourceAssignmentInfo IResourceAssignmentInfoContainer.ResourceAssignmentInfo { get { return this.Info; } }
        General.SpreadInfo ISpreadContainer.Spread { get { return this.Spread; } }

        /// <summary>
        /// Three separate views: units actual, units, and equivalent heads. The non-interface
        /// Spread is also what ISpreadContainer exposes.
        /// </summary>
        public ResourceSpreadInfo ActualSpread { get { return this.GetSpread(amountType: ResourceAmountType.Units, actual: true); } }
        public ResourceSpreadInfo Spread { get { return this.GetSpread(amountType: ResourceAmountType.Units); } }
        public ResourceSpreadInfo EquivalentHeadsSpread { get { return this.GetSpread(amountType: ResourceAmountType.EquivalentHeads); } }

        IResourceAssignmentSource IResourceAssignment.Source { get { return this.Source; } }
        IResourceAssignmentProvider IResourceAssignment.Provider { get { return this; } }
        /// <summary>
        /// The provider title is always an empty string.
        /// </summary>
        string IResourceAssignmentProvider.Title { get { return string.Empty; } }

        /// <summary>
        /// Cost info changes are deliberately ignored by this assignment.
        /// </summary>
        void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext) { }

    }
}
