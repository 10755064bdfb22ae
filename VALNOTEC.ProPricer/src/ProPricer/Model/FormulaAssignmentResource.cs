/*
 * Represents one resource's override inside a formula assignment. It stores the resource
 * assignment data and a units spread in its data buffer, and it derives an equivalent-heads spread
 * from them on demand, caching the result in headsSpreadBuffer. The Percentage property is
 * computed as the units spread total divided by the parent's Result. Setting Percentage stores the
 * value and a PercentChanged flag in the edit context, and the nested SpreadInfo hooks later
 * re-apply it as a spread total. Attaching, detaching and changing the entity is reported to the
 * grandparent's resourceAssignments registry and to the parent, and a change in the parent's
 * Result rescales the spread so the share stays the same.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

#endregion

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Use the FormulaAssignmentResource class to override formula values for an 
    /// individual resource.
    /// </summary>
    [BODescriptorType(typeof (Descriptor))]
    [BMCollectionIsLockable(false)]
    [BMObjectIsLockable(false)]
    public sealed class FormulaAssignmentResource
        : BusinessEntity<FormulaAssignment,
        FormulaAssignmentResourceCollection, FormulaAssignmentResource, FormulaAssignmentResourceData,
        FormulaAssignmentResourceDataBuffer, FormulaAssignmentResourceEditContext>.BMObject,
        IResourceSpreadContainer, ITimescaledConstrainingPeriodProvider,
        IResourceAssignmentInfoContainer, ICoreResourceAssignment, IResourceAssignment,
        ITaskInfoProvider, IResourceAssignmentProvider, IFlexShiftTarget,
        ICopyProcessor<FormulaAssignmentResource, CopyOptions>, ICopyable<FormulaAssignmentResource>,
        ILibraryReferenceContainer,
        INameProvider
    {
        #region Attributes

        /// <summary>
        /// Handle belonging to the parent collection's identity index, which UpdateIndexes
        /// refreshes and ValidateUniqueKeyRule searches through parentCollection.identityIndex.
        /// </summary>
        internal BOKeyIndex<ResourceAssignmentIdentityBuffer, FormulaAssignmentResource>.Handle identityIndexHandle;
        /// <summary>
        /// Cached equivalent-heads spread that SpreadInfo.CalculateCore builds from the units
        /// spread. InvalidateSpread sets it to null after changes, flex shifts and parent result
        /// changes, so it is rebuilt on the next calculation.
        /// </summary>
        private SpreadBuffer headsSpreadBuffer;
        /// <summary>
        /// One static rule set that GetValidationRules returns for every instance. The unique-key
        /// rule calls back into ValidateUniqueKeyRule on this entity.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
                                                           {
                                                               new ResourceAssignmentInfo.UniqueKeyRule(),
                                                               new BORequiredPropertyRule(
                                                                   ResourceAssignmentInfo.ResourceProperty.GetDescriptor
                                                                       ()),
                                                               new BOPeriodRule(
                                                                   SpreadInfo.StartDateProperty.GetDescriptor(),
                                                                   SpreadInfo.EndDateProperty.GetDescriptor()),
                                                               new BOProposalResourceRule(
                                                                   ResourceAssignmentInfo.ResourceProperty.
                                                                                          GetDescriptor(),
                                                                   ResourceAssignmentInfo.RateBandProperty.
                                                                                          GetDescriptor(),
                                                                   true),
                                                               new ResourceAssignmentInfo.ResourceInfoMapRule(),
                                                               new BOProposalRateBandRule(
                                                                   ResourceAssignmentInfo.RateBandProperty.
                                                                                          GetDescriptor()),
                                                               new BOProposalBurdenPoolRule(
                                                                   ResourceAssignmentInfo.BurdenPoolProperty.
                                                                                          GetDescriptor())
                                                           };

        #endregion

        #region Construction

        /// <summary>
        /// Private, so instances cannot be created with new from outside this class.
        /// </summary>
        private FormulaAssignmentResource()
        {
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Adapter that maps each ResourceAssignmentInfo Core getter and setter onto the owner's
        /// dataBuffer.ResourceAssignmentInfo. It keeps no state of its own beyond the owner.
        /// </summary>
        private sealed class AssignmentInfo : ResourceAssignmentInfo
        {
            public AssignmentInfo(FormulaAssignmentResource owner)
                : base(owner)
            {
            }

            public new FormulaAssignmentResource Owner
            {
                get
                {
                    // Narrows the base owner to this entity type. This holds because the only
                    // constructor takes a FormulaAssignmentResource.
                    return (FormulaAssignmentResource) (object) owner;
                }
            }

            internal override IBaseResource GetResourceCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Resource;
            }

            internal override BurdenPool GetBurdenPoolCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool;
            }

            internal override double? GetFeeCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Fee;
            }

            internal override RateBand GetRateBandCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.RateBand;
            }

            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
            {
                // Resource-level fields come from ResourceFields, whereas GetFieldCore reads the
                // separate Fields collection. UpdateModificationFlags tracks these two collections
                // under the ResourceFields and PrpResourceFields flags.
                return Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.GetValue(fieldIndex);

            }

            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Fields.GetValue(fieldIndex);

            }

            internal override AccountingCalendar GetCalendarCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Calendar;
            }

            internal override Currency GetCurrencyCore()
            {
                return Owner.dataBuffer.ResourceAssignmentInfo.Currency;
            }

            internal override void SetResourceCore(IBaseResource value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Resource = value;
            }

            internal override void SetBurdenPoolCore(BurdenPool value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool = value;
            }

            internal override void SetFeeCore(double? value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Fee = value;
            }

            internal override void SetRateBandCore(RateBand value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.RateBand = value;
            }

            internal override void SetCalendarCore(AccountingCalendar value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Calendar = value;
            }

            internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.SetValue(fieldIndex, value);

            }

            internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Fields.SetValue(fieldIndex, value);

            }

            /// <summary>
            /// Defaults are written only into ResourceFields, limited by the filter; the Fields
            /// collection is left untouched.
            /// </summary>
            protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider,
                Func<IResourceFieldDefinition, bool> filter)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.InitializeDefaults(provider, filter);

            }

            internal override void SetCurrencyCore(Currency value)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.Currency = value;
            }
        }

        /// <summary>
        /// Aliases for the CoreDataFlags that name the data parts this entity exchanges;
        /// ResourceAssignmentFields maps to PrpResourceFields. All combines Master with these four
        /// parts.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            public const CoreDataFlags
                ResourceFields = CoreDataFlags.ResourceFields,
                ResourceAssignmentFields = CoreDataFlags.PrpResourceFields,
                SpreadInfo = CoreDataFlags.SpreadInfo,
                Distribution = CoreDataFlags.Distribution;

            internal const CoreDataFlags
                All = CoreDataFlags.Master |
                      ResourceFields | ResourceAssignmentFields | SpreadInfo | Distribution;
        }

        /// <summary>
        /// Resolves a property id by checking sources in order: assignment info descriptors, then
        /// Percentage, then spread descriptors, then the base. The first match wins.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                IBOPropertyDescriptor result;
                if ((result = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null)
                    return result;
                if (propertyId == (BOPropertyId) PropertyIds.Percentage)
                    return Properties.PercentageProperty.GetDescriptor();
                if ((result = SpreadInfo.TryGetDescriptor(propertyId)) != null)
                    return result;

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Properties : BusinessObject.Properties
        {
            protected Properties() { }

            /// <summary>
            /// Single shared descriptor that routes reads to GetPercentage and writes to
            /// SetPercentage.
            /// </summary>
            public sealed class PercentageProperty : BODecimalPropertyDescriptor<FormulaAssignmentResource>
            {
                [DebuggerStepThrough]
                public static new PercentageProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private PercentageProperty(BOPropertyId id)
                    : base(id)
                {
                }

                protected override BOPropertyValue<double> CoreGetValue(FormulaAssignmentResource component)
                {
                    return component.GetPercentage();
                }

                protected override void CoreSetValue(FormulaAssignmentResource component, BOPropertyValue<double> value)
                {
                    component.SetPercentage(value.Value);
                }

                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    // Reports six digits of precision whatever the context.
                    return 6;
                }

                private static readonly PercentageProperty sharedDescriptor =
                    new PercentageProperty(PropertyIds.Percentage);
            }
        }

        /// <summary>
        /// View over one of two spreads, chosen by amountType: the stored units spread or the
        /// derived equivalent-heads spread. A new view is created on each access, so any lasting
        /// state lives in the owner's buffers and edit context.
        /// </summary>
        public sealed class SpreadInfo : ResourceSpreadInfo
        {
            public SpreadInfo(FormulaAssignmentResource owner, ResourceAmountType amountType)
                : base(owner, amountType)
            {
            }

            public new FormulaAssignmentResource Owner
            {
                get
                {
                    return (FormulaAssignmentResource) (object) owner;
                }
            }

            /// <summary>
            /// Both amount types share the owner's single SpreadEditContext.
            /// </summary>
            internal override SpreadEditContext EditContext
            {
                get
                {
                    return Owner.EditContext.SpreadEditContext;
                }
                set
                {
                    Owner.EditContext.SpreadEditContext = value;
                }
            }

            internal override SpreadBuffer Original
            {
                get
                {
                    // Units reads dataBuffer.Spread. EquivalentHeads reads headsSpreadBuffer,
                    // which is null after InvalidateSpread until CalculateCore runs again.
                    return amountType == ResourceAmountType.Units
                               ? Owner.dataBuffer.Spread
                               : Owner.headsSpreadBuffer;
                }
            }

            protected override RateType GetRateType()
            {
                return Owner.InternalRateType;
            }

            /// <summary>
            /// Records the current amount as SpreadAmount before editing, but only for a valid
            /// spread. OnMasterChanged compares against this baseline to tell whether the amount
            /// itself was edited.
            /// </summary>
            protected override void OnBeforeEdit()
            {
                FormulaAssignmentResource owner = Owner;
                SpreadBuffer buffer = Buffer;
                if (buffer.IsValidSpread())
                    owner.editContext.SpreadAmount = buffer.Amount;
            }

            protected override void CalculateCore()
            {
                FormulaAssignmentResource owner = Owner;
                // owner.Spread is the units view, so the heads buffer is always derived from the
                // units data together with the assignment info.
                owner.headsSpreadBuffer = CreateHeadsBuffer(owner.Spread, owner.ResourceAssignmentInfo, false);
            }

            /// <summary>
            /// Only the heads view is computed; the units spread is stored data.
            /// </summary>
            protected override bool IsCalculable()
            {
                return amountType == ResourceAmountType.EquivalentHeads;
            }

            protected override void InvalidateCalculation()
            {
                Owner.InvalidateSpread();
            }

            protected override void SetCurveReference(ref Curve target, Curve value)
            {
                Owner.DataBuffer.SetReferenceField(ref target, value);
            }

            /// <summary>
            /// Compares the amount with the baseline. If they are equal and a percentage is
            /// pending, the total is re-applied as parent Result times Percentage; for example,
            /// Result 200 and 0.25 give 50. If the amount differs, it was edited directly, so the
            /// pending percentage is dropped and GetPercentage derives the value from the total
            /// again.
            /// </summary>
            protected override void OnMasterChanged()
            {
                SpreadBuffer buffer = Buffer;
                if (!buffer.IsValidSpread())
                    return;
                FormulaAssignmentResourceEditContext editContext = Owner.EditContext;
                if (buffer.Amount == editContext.SpreadAmount)
                {
                    if (editContext.PercentChanged)
                        AdjustToTotal(Owner.Parent.Result*editContext.Percentage, false);
                }
                else
                    editContext.PercentChanged = false;
                // Moves the baseline so the next change is compared against the current amount.
                editContext.SpreadAmount = buffer.Amount;
            }

            /// <summary>
            /// On entering the spread, a pending percentage is applied as a total. The baseline is
            /// then reset so OnMasterChanged does not read this adjustment as a manual amount edit.
            /// </summary>
            protected override void OnSpreadEnter()
            {
                base.OnSpreadEnter();
                FormulaAssignmentResourceEditContext editContext = Owner.EditContext;
                if (editContext.PercentChanged)
                {
                    AdjustToTotal(Owner.Parent.Result * editContext.Percentage, false);
                    editContext.SpreadAmount = Buffer.Amount;
                }
            }

            /// <summary>
            /// The heads spread is derived, so undo goes to the units view. The units spread is
            /// restored by copying the edit context's original buffer back into the data buffer.
            /// </summary>
            protected override void UndoCore()
            {
                FormulaAssignmentResource owner = Owner;
                if (IsCalculable())
                    owner.GetSpread(ResourceAmountType.Units).UndoCore();
                else
                    Copy(owner.editContext.OriginalDataBuffer.Spread, owner.dataBuffer.Spread);
            }
        }

        #endregion

        #region Properties

        #region Indexable implementation

        /// <summary>
        /// Reads and writes pass through the shared PercentageProperty descriptor, which calls
        /// GetPercentage and SetPercentage.
        /// </summary>
        public double Percentage
        {
            get
            {
                return Properties.PercentageProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.PercentageProperty.GetDescriptor().SetValue(this, value);
            }
        }

        #endregion

        /// <remarks>
        /// For <see cref="FormulaAssignmentResource"/>, this is simply <see cref="FormulaAssignment.ConstrainingPeriodSource"/>.
        /// </remarks>
        public IPeriodProvider ConstrainingPeriodSource
        {
            get
            {
                return Parent.ConstrainingPeriodSource;
            }
        }

        /// <summary>
        /// Constraining periods come from the parent FormulaAssignment; this entity keeps none of
        /// its own.
        /// </summary>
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

        public ResourceAssignmentInfo ResourceAssignmentInfo
        {
            get
            {
                // Each read returns a new wrapper over the data buffer, so two reads are never the
                // same object.
                return new AssignmentInfo(this);
            }
        }

        public Task ParentTask
        {
            get
            {
                return Parent.ParentTask;
            }
        }

        Task ITaskInfoProvider.Task
        {
            get
            {
                return ParentTask;
            }
        }

        /// <summary>
        /// Spread, IResourceSpreadContainer.Spread and IResourceAssignment.Spread all return the
        /// units view.
        /// </summary>
        public General.SpreadInfo Spread
        {
            get
            {
                return UnitsSpread;
            }
        }

        public ResourceSpreadInfo UnitsSpread
        {
            get
            {
                return GetSpread(ResourceAmountType.Units);
            }
        }

        public ResourceSpreadInfo EquivalentHeadsSpread
        {
            get
            {
                return GetSpread(ResourceAmountType.EquivalentHeads);
            }
        }

        #region Strongly-typed overrides of IResourceSpreadContainer

        ResourceSpreadInfo IResourceSpreadContainer.Spread
        {
            get
            {
                return UnitsSpread;
            }
        }

        #endregion

        public RateType RateType
        {
            get
            {
                // Public access opens a synchronization scope and checks accessibility first.
                // Internal code reads InternalRateType directly, without these steps.
                using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return InternalRateType;
                }
            }
        }

        #endregion

        #region Methods

        #region Misc

        /// <summary>
        /// Creates a lightweight view on each call; the spread data itself stays in the owner.
        /// </summary>
        private SpreadInfo GetSpread(ResourceAmountType amountType)
        {
            return new SpreadInfo(this, amountType);
        }

        internal RateType InternalRateType
        {
            get
            {
                // The parent proposal chooses the rate type from the current resource and rate
                // band, so changing either of them can change the result.
                return ParentProposal.GetRateType
                    (
                        dataBuffer.ResourceAssignmentInfo.Resource,
                        dataBuffer.ResourceAssignmentInfo.RateBand
                    );
            }
        }

        #endregion

        #region Misc Attributes

        /// <summary>
        /// Drops only the derived heads buffer; the units spread in the data buffer is left as it
        /// is.
        /// </summary>
        private void InvalidateSpread()
        {
            headsSpreadBuffer = null;
        }

        #endregion

        #region Misc Overrides

        /// <summary>
        /// After the base indexes are refreshed, this item's entry in the parent collection's
        /// identity index is updated, so uniqueness checks see its current identity.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            parentCollection.identityIndex.Update(this);
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            Spread.InitializeNew();
        }

        /// <summary>
        /// Registers in the grandparent's resourceAssignments before the base attach runs;
        /// OnDetached removes it in the same order.
        /// </summary>
        internal override void OnAttached()
        {
            Parent.Parent.resourceAssignments.Attach(this, false);
            base.OnAttached();
        }

        internal override void OnDetached()
        {
            Parent.Parent.resourceAssignments.Detach(this, false);
            base.OnDetached();
        }

        /// <summary>
        /// The cached heads buffer is dropped and both the grandparent registry and the parent are
        /// notified. Spread periods are invalidated only when no edit is in progress.
        /// </summary>
        protected override void OnChanged()
        {
            this.InvalidateSpread();
            Parent.Parent.resourceAssignments.OnChanged(this, false);
            Parent.OnResourceChanged();

            if (!IsEditing())
            {
                Spread.InvalidatePeriods();
            }

            base.OnChanged();
        }

        /// <summary>
        /// Pending spread edits are applied to the data before the base commit proceeds.
        /// </summary>
        protected override void OnEditCommiting()
        {
            Spread.ApplySpreadCore(false);
            base.OnEditCommiting();
        }

        /// <summary>
        /// Copies only the parts of assignment info and spread that the source's DataFlags select.
        /// </summary>
        protected override void UpdateContent(FormulaAssignmentResourceData source)
        {
            dataBuffer.ResourceAssignmentInfo.UpdateContent(source.ResourceAssignmentInfo, source.DataFlags);
            Spread.UpdateContent(source.Spread, source.DataFlags);
        }

        /// <summary>
        /// Writes assignment info and spread into the target, limited by the target's DataFlags.
        /// </summary>
        protected override void PushContent(FormulaAssignmentResourceData target)
        {
            dataBuffer.ResourceAssignmentInfo.PushContent(ref target.ResourceAssignmentInfo, target.DataFlags);
            Spread.PushContent(ref target.Spread, target.DataFlags);
        }

        #endregion

        private static bool MasterDataEquals(FormulaAssignmentResourceDataBuffer x, FormulaAssignmentResourceDataBuffer y)
        {
            return x.ResourceAssignmentInfo.MasterDataEquals(y.ResourceAssignmentInfo);
        }

        /// <summary>
        /// Sets one modification flag per data part by comparing the current buffer with the edit
        /// context's original. Master covers the assignment info master data, while spread master
        /// data and distribution are flagged separately.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(CoreDataFlags.ResourceFields,
                !dataBuffer.ResourceAssignmentInfo.ResourceFields.Equals(
                    editContext.OriginalDataBuffer.ResourceAssignmentInfo.ResourceFields));
            editContext.SetModificationFlags(CoreDataFlags.PrpResourceFields,
                !dataBuffer.ResourceAssignmentInfo.Fields.Equals(
                    editContext.OriginalDataBuffer.ResourceAssignmentInfo.Fields));
            editContext.SetModificationFlags(CoreDataFlags.SpreadInfo,
                !dataBuffer.Spread.MasterDataEquals(editContext.OriginalDataBuffer.Spread));
            editContext.SetModificationFlags(CoreDataFlags.Distribution,
                !dataBuffer.Spread.DistributionDataEquals(editContext.OriginalDataBuffer.Spread));
        }

        #region Attribute accessors

        /// <summary>
        /// Sets the spread total to percentage times the parent's Result; for example, 0.3 and 1000
        /// give 300.
        /// </summary>
        private void CalculateSpreadAmount(double percentage)
        {
            Spread.ApplyTotalAmount(percentage * Parent.Result);
        }

        /// <summary>
        /// While editing with a pending percentage, the stored value is returned unchanged.
        /// Otherwise the value is the spread total divided by the parent's Result: a total of 50
        /// against 200 gives 0.25, and a Result of 0 gives 0 instead of a division by zero.
        /// </summary>
        private double GetPercentage()
        {
            if (IsEditing() && editContext.PercentChanged)
            {
                return editContext.Percentage;
            }

            double result = Parent.DataBuffer.Result;
            return result == 0.0 ? 0.0 : Spread.TotalAmount / result;
        }

        /// <summary>
        /// Target total = parent Result times value; for example, 400 and 0.1 give 40. A discrete
        /// spread takes this total directly. A valid non-discrete spread enters edit mode, adjusts
        /// to the total and records the new amount as the baseline. The percentage is stored and
        /// flagged in every case, even for an invalid spread, so OnSpreadEnter and OnMasterChanged
        /// can apply it later.
        /// </summary>
        private void SetPercentage(double value)
        {
            double result = Parent.DataBuffer.Result;
            General.SpreadInfo spread = Spread;
            SpreadBuffer buffer = spread.Buffer;

            if (buffer.Method.IsDiscrete() || buffer.IsValidSpread())
            {
                if (buffer.Method.IsDiscrete())
                {
                    spread.ApplyTotalAmount(result * value);
                }
                else
                {
                    spread.EnterEditMode();
                    spread.AdjustToTotal(result * value, false);
                    editContext.SpreadAmount = spread.Buffer.Amount;
                }
            }

            editContext.Percentage = value;
            editContext.PercentChanged = true;
        }
        #endregion

        #endregion

        #region Validation

        /// <summary>
        /// Indexes are refreshed first so identities changed in the current edit are found. Any
        /// other item sharing this identity fails the rule; no match, or a match on this item
        /// alone, passes.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            EditManager.UpdateIndexes(parentCollection);
            foreach (FormulaAssignmentResource item in
                parentCollection.identityIndex.FindAll(dataBuffer.ResourceAssignmentInfo.Identity))
            {
                if (!ReferenceEquals(item, this))
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }
            }
            return true;
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region Strongly-typed overrides of ICoreResourceAssignment

        /// <summary>
        /// When Update reports true for this item, the parent collection is queued in the refresh
        /// set.
        /// </summary>
        void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
        {
            if (changeContext.Update(this))
                changeContext.RefreshSet.Put(parentCollection);
        }

        #endregion

        #region Strongly-typed overrides of IResourceAssignment

        ResourceAssignmentInfo IResourceAssignment.Info
        {
            get
            {
                return ResourceAssignmentInfo;
            }
        }

        ResourceSpreadInfo IResourceAssignment.Spread
        {
            get
            {
                return UnitsSpread;
            }
        }

        IResourceAssignmentSource IResourceAssignment.Source
        {
            get
            {
                return Parent;
            }
        }

        IResourceAssignmentProvider IResourceAssignment.Provider
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// This provider always returns an empty title.
        /// </summary>
        string IResourceAssignmentProvider.Title
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region Copyable implementation

        public void CopyTo(FormulaAssignmentResource target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(FormulaAssignmentResource target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing unless the content option is set. Otherwise it exports this entity's data
        /// and checks the source's effective spread period against the target task's period. Across
        /// contexts, info properties are mapped and the identity field items are cleared before
        /// import. For a subtractive merge the spread is negated. Proposal fields are set after
        /// ImportContent has written the assignment data.
        /// </summary>
        void ICopyProcessor<FormulaAssignmentResource, CopyOptions>.CopyTo(FormulaAssignmentResource target,
            CopyOptions options)
        {
            if (!options.Content)
                return;
            TaskCopyOperation operation = target.editContext.GetService<TaskCopyOperation>();
            bool isSameContext = CopyUtils.EnsureCorrectContext(operation, this, target);
            FormulaAssignmentResourceData data = ExportContent();

            TaskCopyOperation.EnsureCompatiblePeriods(target.ParentTask.Period, Spread.GetEffectivePeriodInternal(),
                target);

            if (!isSameContext)
            {
                operation.TrySetInfoProperties(ResourceAssignmentInfo, target.ResourceAssignmentInfo, true);
                data.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
            }

            if (CopyUtils.SubtractiveMerge(operation))
                TaskCopyOperation.Negate(ref data.Spread);
            target.ImportContent(data, CoreDataFlags.None);

            if (!isSameContext)
                operation.SetProposalFields(ResourceAssignmentInfo, target.ResourceAssignmentInfo);
        }

        #endregion

        #region Strongly-typed overrides of IFlexShiftTarget

        /// <summary>
        /// The heads buffer is derived from the units spread, so it is dropped after the shift.
        /// </summary>
        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            Spread.FlexShift(operation);
            InvalidateSpread();
        }

        #endregion

        #region Strongly-typed overrides of ILibraryReferenceContainer

        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            ResourceAssignmentInfo.ResolveReferences(resolver);
            Spread.ResolveReferences(resolver);
        }

        #endregion

        /// <summary>
        /// Applies only when the assignment has no currency of its own and its rate type is Cost. A
        /// discrete spread then qualifies if it has any periods; any other spread qualifies if its
        /// total is nonzero.
        /// </summary>
        internal bool NeedsProposalCurrencyChange()
        {
            if (dataBuffer.ResourceAssignmentInfo.Currency != null || InternalRateType != RateType.Cost)
                return false;
            SpreadBuffer buffer = dataBuffer.Spread;
            return buffer.Method.IsDiscrete() ? buffer.periods.Any() : buffer.GetTotalAmount() != 0.0;
        }

        /// <summary>
        /// Multiplies the units spread by the exchange rate.
        /// </summary>
        internal void ProposalCurrencyChange(double exchangeRate)
        {
            UnitsSpread.ApplyFactor(dataBuffer.Spread, exchangeRate);
        }

        /// <summary>
        /// Keeps the percentage share by scaling the total by value / oldValue; for example, total
        /// 50 with Result going from 200 to 300 gives 75. An old value of 0 cannot be scaled, so
        /// only OnChanged is raised. The edit runs under the parent's edit context, and any
        /// exception cancels it instead of propagating.
        /// </summary>
        internal void OnParentResultChanged(double oldValue, double value)
        {
            this.InvalidateSpread();
            if (oldValue == 0.0)
            {
                OnChanged();
                return;
            }
            var editContext = this.Parent.EditContext;

            this.BeginEdit(editContext);
            try
            {
                Spread.ApplyTotalAmount(dataBuffer.Spread.GetTotalAmount() * value / oldValue);
                this.EndEdit(editContext);
            }
            catch
            {
                this.CancelEdit(editContext);
            }
        }

        #region Strongly-typed implementation of INameProvider

        /// <summary>
        /// Uses the assigned resource's name, or its default when it has none.
        /// </summary>
        string INameProvider.Name
        {
            get
            {
                return this.ResourceAssignmentInfo.Resource.GetNameOrDefault();
            }
        }
        #endregion
    }
}
