/*
 * Exposes one derivative-resource assignment of a resource-group assignment as a read-only object
 * whose state sits in private fields and in field-value buffers shared with the library and
 * proposal. The constructor takes the owning collection and a source definition, keeps the
 * library's and proposal's field managers, and creates the units spread buffer. Info returns a
 * fresh AssignmentInfo whose Core methods read and write those private fields. The units spread
 * reads the units buffer directly, while the equivalent-heads spread computes its buffer from the
 * units spread on demand and drops it when invalidated. Period, task and source members delegate
 * to the parent collection or the parent assignment.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using System;
    using System.Collections.Generic;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;

    /// <summary>
    /// Provides work assignments for derivative resources to attain the individual productivities or the combined productivity of a <see cref="ResourceGroup"/>.
    /// </summary>
    public sealed partial class ResourceGroupDerivativeResourceAssignment : CoreObject, IBOComponent,
        IResourceAssignmentInfoContainer, IResourceSpreadContainer, ISpreadContainer, ITimescaledConstrainingPeriodProvider, ICoreResourceAssignment, IResourceAssignmentProvider
    {
        /// <summary>
        /// Together with rateBand this decides InternalRateType; both are written only through
        /// AssignmentInfo's set methods and stay null until then.
        /// </summary>
        private Resource resource;
        private BurdenPool burdenPool;
        private AccountingCalendar calendar;
        private double? fee;
        private RateBand rateBand;
        private Currency currency;
        /// <summary>
        /// Resource field values are not kept here: they live in this manager's value buffers keyed
        /// by this object, so OnDispose has to remove them.
        /// </summary>
        private IResourceFieldValueManager resourceFieldManager;
        /// <summary>
        /// Same scheme as resourceFieldManager, but for the proposal's own field definitions.
        /// </summary>
        private IResourceFieldValueManager fieldManager;
        /// <summary>
        /// Created once in the constructor and handed out as Original by every units SpreadInfo.
        /// </summary>
        private SpreadBuffer unitSpreadBuffer;
        /// <summary>
        /// Null until a heads SpreadInfo runs CalculateCore; InvalidateSpreads resets it so the
        /// next calculation rebuilds it from the current units spread.
        /// </summary>
        private SpreadBuffer headSpreadBuffer;

        /// <summary>
        /// Both field managers are read from the source once here and kept for the object's
        /// lifetime, so the library and proposal must already be available from the source.
        /// </summary>
        internal ResourceGroupDerivativeResourceAssignment(ResourceGroupDerivativeResourceAssignmentCollection parentCollection, IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            this.ParentCollection = parentCollection;
            this.Source = source;

            Library library = source.GetLibrary();
            resourceFieldManager = library.ResourceFieldDefinitions;
            fieldManager = source.GetProposal().ResourceFieldDefinitions;

            unitSpreadBuffer = new SpreadBuffer(source.GetProposal());

            // Marked initialized only after every field above has been assigned.
            SetStateFlags(StateFlags.Initialized, true);
        }

        public ResourceGroupDerivativeResourceAssignmentCollection ParentCollection
        {
            get;
            private set;
        }

        public IResourceGroupAssignmentDerivativeResourceDefinition Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Resolved through the parent collection on every read, so the period members below always
        /// reflect the collection's current parent.
        /// </summary>
        public IResourceGroupAssignment Parent
        {
            get
            {
                return ParentCollection.Parent;
            }
        }

        public IPeriodProvider ConstrainingPeriodSource
        {
            get
            {
                return Parent.ConstrainingPeriodSource;
            }
        }

        public TimePeriod ConstrainingPeriod
        {
            get
            {
                return Parent.ConstrainingPeriod;
            }
        }

        public TimePeriod TimescaledConstrainingPeriod
        {
            get
            {
                return Parent.TimescaledConstrainingPeriod;
            }
        }

        protected override CoreCollection GetParentCollection()
        {
            return ParentCollection;
        }

        CoreObject IBOComponent.Component
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The task comes from the collection's ParentTask, not from Parent.
        /// </summary>
        Task ITaskInfoProvider.Task
        {
            get
            {
                return ParentCollection.ParentTask;
            }
        }

        ResourceAssignmentInfo IResourceAssignmentInfoContainer.ResourceAssignmentInfo
        {
            get
            {
                return Info;
            }
        }

        ResourceSpreadInfo IResourceAssignment.Spread
        {
            get
            {
                return Spread;
            }
        }

        IResourceAssignmentSource IResourceAssignment.Source
        {
            get
            {
                // Requires the parent assignment to implement IResourceAssignmentSource; otherwise
                // the cast throws InvalidCastException.
                return (IResourceAssignmentSource)Parent;
            }
        }

        IResourceAssignmentProvider IResourceAssignment.Provider
        {
            get
            {
                return this;
            }
        }

        string IResourceAssignmentProvider.Title
        {
            get
            {
                return string.Empty;
            }
        }

        void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
        {
            // Only when Update reports a change for this assignment is the parent collection
            // queued for refresh.
            if (changeContext.Update(this))
                changeContext.RefreshSet.Put((CoreCollection)ParentCollection);
        }

        private IResourceFieldStandardValue GetFieldValue(IResourceFieldValueManager manager, int fieldIndex)
        {
            // Looks up this object's entry in the buffer for the given field index and falls back
            // to the default value when there is none.
            return manager.ValueBuffer(fieldIndex).Find(this).GetValueOrDefault();
        }

        private void SetFieldValue(IResourceFieldValueManager manager, int fieldIndex, IResourceFieldStandardValue value)
        {
            // A null value removes the entry instead of storing null, so a cleared field reads
            // back through the default path in GetFieldValue.
            if (value != null)
                manager.ValueBuffer(fieldIndex)[this] = value;
            else
                manager.ValueBuffer(fieldIndex).Remove(this);
        }

        private void ClearFieldValues(IResourceFieldValueManager manager)
        {
            int count = manager.ItemCount;
            // Walks every field index from 0 to ItemCount - 1 and removes this object's entry from
            // each buffer.
            for (int i = 0; i < count; i++)
                manager.ValueBuffer(i).Remove(this);
        }

        protected override void OnDispose()
        {
            // Both managers are cleared before base.OnDispose, so their buffers hold no entries
            // keyed by the disposed assignment.
            ClearFieldValues(resourceFieldManager);
            ClearFieldValues(fieldManager);

            base.OnDispose();
        }

        protected override string GetComponentDescription()
        {
            return BODescription.ResourceGroupAssignmentDerivativeResource;
        }

        /// <summary>
        /// Gets the set of resource assignments to derivative resources created to match the base resources.
        /// </summary>
        public IEnumerable<IResourceAssignment> BaseResourceAssignments
        {
            get;
            // Only internal code assigns this set.
            internal set;
        }

        /// <summary>
        /// Gets the total output (in units or hours) of the resource assignments associated with the base resources.
        /// </summary>
        public double BaseAmount
        {
            get;
            // Only internal code assigns this; AverageFactor divides by it.
            internal set;
        }

        /// <summary>
        /// Gets a factor to use in calculating the amount for a <see cref="ResourceGroupDerivativeResourceAssignment"/> to adjust from <see cref="BaseAmount"/>.
        /// </summary>
        /// <remarks>
        /// The factor is <c>null</c> if <see cref="BaseAmount"/> is 0.0.
        /// </remarks>
        public double? AverageFactor
        {
            get
            {
                // Returns null when the base amount is zero. For example, a units total of 120
                // over a base of 40 gives 3.0.
                if (BaseAmount == 0.0)
                    return null;

                return Spread.TotalAmount / BaseAmount;
            }
        }

        /// <summary>
        /// Gets the set of properties of this <see cref="ResourceGroupDerivativeResourceAssignment"/>.
        /// </summary>
        public ResourceAssignmentInfo Info
        {
            get
            {
                // A new wrapper each call; it holds only the owner, so any two instances read and
                // write the same fields.
                return new AssignmentInfo(this);
            }
        }

        /// <summary>
        /// Gets the set of spread values of this <see cref="ResourceGroupDerivativeResourceAssignment"/>.
        /// </summary>
        public ResourceSpreadInfo Spread
        {
            get
            {
                // The default spread is always the units spread.
                return UnitsSpread;
            }
        }

        /// <summary>
        /// Gets the set of spread values, representing units, of this <see cref="ResourceGroupDerivativeResourceAssignment"/>.
        /// </summary>
        public ResourceSpreadInfo UnitsSpread
        {
            get
            {
                // Each call builds a new units SpreadInfo over the shared unitSpreadBuffer.
                return GetSpread();
            }
        }

        /// <summary>
        /// Gets the set of spread values, representing head-equivalents, of this <see cref="ResourceGroupDerivativeResourceAssignment"/>.
        /// </summary>
        public ResourceSpreadInfo EquivalentHeadsSpread
        {
            get
            {
                // A new heads SpreadInfo each call, but the computed buffer lives on the owner, so
                // instances share the last calculation.
                return new SpreadInfo(this, ResourceAmountType.EquivalentHeads);
            }
        }

        /// <summary>
        /// Gets the set of spread values of this <see cref="ResourceGroupDerivativeResourceAssignment"/>.
        /// </summary>
        VALNOTEC.ProPricer.Model.General.SpreadInfo ISpreadContainer.Spread
        {
            get
            {
                return Spread;
            }
        }

        /// <summary>
        /// Gets the rate type of the rate band currently chosen.
        /// </summary>
        public RateType RateType
        {
            get
            {
                // The public getter takes the synchronization scope and throws if the object is no
                // longer accessible; InternalRateType does neither.
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return InternalRateType;
                }
            }
        }

        /// <summary>
        /// Gets the rate type of the rate band currently chosen.
        /// </summary>
        internal RateType InternalRateType
        {
            get
            {
                // Asks the parent proposal for the rate type of the current resource and rate
                // band, either of which may still be null.
                return ParentProposal.GetRateType(resource, rateBand);
            }
        }

        /// <summary>
        /// Returns the current spread.
        /// </summary>
        /// <returns>The current spread information.</returns>
        internal SpreadInfo GetSpread()
        {
            return new SpreadInfo(this, ResourceAmountType.Units);
        }

        /// <summary>
        /// Only the heads buffer is dropped; the units buffer is the source the heads buffer is
        /// computed from.
        /// </summary>
        private void InvalidateSpreads()
        {
            headSpreadBuffer = null;
        }

        /// <summary>
        /// Maps each Get/Set Core pair onto the owner's private fields. Resource fields go to the
        /// library's manager and other fields to the proposal's manager.
        /// </summary>
        private sealed class AssignmentInfo : ResourceAssignmentInfo
        {
            internal AssignmentInfo(ResourceGroupDerivativeResourceAssignment owner)
                : base(owner)
            {
            }

            public new ResourceGroupDerivativeResourceAssignment Owner
            {
                get
                {
                    return (ResourceGroupDerivativeResourceAssignment)owner;
                }
            }

            protected override bool IsReadOnly()
            {
                // Reports read-only even though the internal Set Core methods below write straight
                // to the owner.
                return true;
            }

            internal override IBaseResource GetResourceCore()
            {
                return Owner.resource;
            }

            internal override void SetResourceCore(IBaseResource value)
            {
                // Accepts only a Resource; any other IBaseResource makes the cast throw
                // InvalidCastException.
                Owner.resource = (Resource)value;
            }

            internal override BurdenPool GetBurdenPoolCore()
            {
                return Owner.burdenPool;
            }

            internal override void SetBurdenPoolCore(BurdenPool value)
            {
                Owner.burdenPool = value;
            }

            internal override AccountingCalendar GetCalendarCore()
            {
                return Owner.calendar;
            }

            internal override void SetCalendarCore(AccountingCalendar value)
            {
                Owner.calendar = value;
            }

            internal override double? GetFeeCore()
            {
                return Owner.fee;
            }

            internal override void SetFeeCore(double? value)
            {
                Owner.fee = value;
            }

            internal override RateBand GetRateBandCore()
            {
                return Owner.rateBand;
            }

            internal override void SetRateBandCore(RateBand value)
            {
                Owner.rateBand = value;
            }

            internal override Currency GetCurrencyCore()
            {
                return Owner.currency;
            }

            internal override void SetCurrencyCore(Currency value)
            {
                Owner.currency = value;
            }

            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
            {
                // Resource fields are stored against the library-level manager.
                return Owner.GetFieldValue(Owner.resourceFieldManager, fieldIndex);
            }

            internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.SetFieldValue(Owner.resourceFieldManager, fieldIndex, value);
            }

            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
            {
                // Other fields are stored against the proposal-level manager.
                return Owner.GetFieldValue(Owner.fieldManager, fieldIndex);
            }

            internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.SetFieldValue(Owner.fieldManager, fieldIndex, value);
            }
        }

        internal sealed partial class SpreadInfo : ResourceSpreadInfo
        {
            /// <summary>
            /// amountType decides both which owner buffer Original returns and whether the spread
            /// is calculable.
            /// </summary>
            internal SpreadInfo(ResourceGroupDerivativeResourceAssignment owner, ResourceAmountType amountType)
                : base(owner, amountType)
            {
            }

            public new ResourceGroupDerivativeResourceAssignment Owner
            {
                get
                {
                    return (ResourceGroupDerivativeResourceAssignment)owner;
                }
            }

            /// <summary>
            /// No edit context is ever provided, and assignments to it are ignored.
            /// </summary>
            internal override SpreadEditContext EditContext
            {
                get
                {
                    return null;
                }
                set
                {
                }
            }

            internal override SpreadBuffer Original
            {
                get
                {
                    // For heads, this returns whatever CalculateCore last stored, which is null
                    // before the first calculation or after an invalidation.
                    if (amountType == ResourceAmountType.Units)
                        return Owner.unitSpreadBuffer;
                    else
                        return Owner.headSpreadBuffer;
                }
            }

            protected override int GetDefaultPrecision()
            {
                return -1;
            }

            protected override RateType GetRateType()
            {
                return Owner.InternalRateType;
            }

            public override bool IsReadOnly()
            {
                return true;
            }

            protected override bool IsCalculable()
            {
                // Only the heads spread is calculated; the units spread reads its buffer as is.
                return amountType == ResourceAmountType.EquivalentHeads;
            }

            protected override void CalculateCore()
            {
                ResourceGroupDerivativeResourceAssignment owner = Owner;
                // Stores the computed heads buffer on the owner, where Original and every other
                // heads SpreadInfo pick it up.
                owner.headSpreadBuffer = CreateHeadsBuffer(owner.UnitsSpread, owner.Info, true);
            }

            protected override void InvalidateCalculation()
            {
                // Clears the owner's heads buffer so the next calculation recomputes it.
                Owner.InvalidateSpreads();
            }

            private SpreadBuffer GetSpreadInfo()
            {
                // Returns null when the source definition does not implement ISpreadContainer;
                // otherwise returns the buffer of the source's own spread.
                ISpreadContainer container = Owner.Source as ISpreadContainer;
                if (container == null)
                    return null;

                return container.Spread.Buffer;
            }
        }
    }
}
