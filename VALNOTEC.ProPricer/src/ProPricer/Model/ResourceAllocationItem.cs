/*
 * Holds one resource's allocation settings inside a resource allocation: the resource assignment
 * data, an optional task selection, an allocation method, base and allocation levels, and a time
 * spread, all stored in dataBuffer. Public properties read and write through singleton descriptors
 * in Properties, which work on dataBuffer. AssignmentInfo and SpreadInfo are wrappers created anew
 * on each access that forward to the same buffer and edit context. UpdateContent loads from a DTO,
 * PushContent writes one back, and DataEquals compares two buffers. Validation uses a static rule
 * set and checks uniqueness against the parent collection's identity index. The item owns a
 * collection of assignments, whose combined spreads give its effective period, and it remaps its
 * level positions when the algorithm changes.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using CoreDataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;
using ResourceAllocationData = VALNOTEC.ProPricer.Data.Core.DTO.ResourceAllocationData;
using EntityId = VALNOTEC.ProPricer.Data.EntityId;
using IPeriodProvider = VALNOTEC.ProPricer.Data.IPeriodProvider;
using TimePeriod = VALNOTEC.ProPricer.Data.TimePeriod;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The constraining-period members come from the parent proposal, the flex-shift and spread
    /// members go through a new SpreadInfo wrapper, and the algorithm-change handler rewrites
    /// dataBuffer levels directly.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ResourceAllocationItem
        : ChildEntity<ResourceAllocation, ResourceAllocationItemCollection,
            ResourceAllocationItem, ResourceAllocationData.Item,
            ResourceAllocationDataBuffer.Item, BOSpreadEditContext<ResourceAllocationDataBuffer.Item>>.BMObject,
            IResourceAssignmentInfoContainer,
            ISpreadContainer,
            ITimescaledConstrainingPeriodProvider,
            IFlexShiftTarget,
            IAlgorithmChangeHandler
    {
        /// <summary>
        /// One array serves every instance and GetValidationRules returns it as is, so changes to
        /// it affect all items. AllocationLevelRule is last; it reruns when the resource changes.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor()),
            new ResourceAssignmentInfo.UniqueKeyRule(),
            new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor()),
            new BOProposalResourceRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor(),
                ResourceAssignmentInfo.RateBandProperty.GetDescriptor(), true),
            new ResourceAssignmentInfo.ResourceInfoMapRule(),
            new BOProposalRateBandRule(ResourceAssignmentInfo.RateBandProperty.GetDescriptor()),
            new BOProposalBurdenPoolRule(ResourceAssignmentInfo.BurdenPoolProperty.GetDescriptor()),
            new AllocationLevelRule()
        };

        /// <summary>
        /// Temporary index individual resource assignment key.
        /// </summary>
        internal BOKeyIndex<ResourceAssignmentIdentityBuffer, ResourceAllocationItem>.Handle identityIndexHandle;

        /// <summary>
        /// Subordinated entity collection.
        /// </summary>
        internal ResourceAllocationAssignmentCollection resourceAssignments;

        /// <summary>
        /// Total allocation factor (sum of period allocation factors).
        /// </summary>
        internal double totalAllocationFactor;

        /// <summary>
        /// Period allocation factor buffer.
        /// </summary>
        internal AmountBuffer periodAllocationFactors;

        /// <summary>
        /// Empty; the assignment collection is created in OnPreInitialize and defaults for new
        /// items are set in OnInitializeNew.
        /// </summary>
        private ResourceAllocationItem()
        {
        }

        /// <summary>
        /// Maps each get and set hook of ResourceAssignmentInfo to the matching member of
        /// dataBuffer.Info. It holds no state beyond the owner, so every instance sees the current
        /// buffer.
        /// </summary>
        private sealed class AssignmentInfo : ResourceAssignmentInfo
        {
            public AssignmentInfo(ResourceAllocationItem owner) : base(owner)
            {
            }

            /// <summary>
            /// Narrows the base owner reference to the entity passed to the constructor, so the
            /// hooks can reach dataBuffer.
            /// </summary>
            public new ResourceAllocationItem Owner
            {
                get { return (ResourceAllocationItem) owner; }
            }

            internal override IBaseResource GetResourceCore()
            {
                return Owner.dataBuffer.Info.Resource;
            }

            internal override BurdenPool GetBurdenPoolCore()
            {
                return Owner.dataBuffer.Info.BurdenPool;
            }

            internal override double? GetFeeCore()
            {
                return Owner.dataBuffer.Info.Fee;
            }

            internal override RateBand GetRateBandCore()
            {
                return Owner.dataBuffer.Info.RateBand;
            }

            /// <summary>
            /// Resource fields and general fields are two separate stores in dataBuffer.Info, both
            /// addressed by fieldIndex.
            /// </summary>
            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
            {
                return Owner.dataBuffer.Info.ResourceFields.GetValue(fieldIndex);
            }

            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
            {
                return Owner.dataBuffer.Info.Fields.GetValue(fieldIndex);
            }

            internal override AccountingCalendar GetCalendarCore()
            {
                return Owner.dataBuffer.Info.Calendar;
            }

            internal override Currency GetCurrencyCore()
            {
                return Owner.dataBuffer.Info.Currency;
            }


            /// <summary>
            /// These setters only write dataBuffer.Info; nothing in them raises change events or
            /// validates the value.
            /// </summary>
            internal override void SetResourceCore(IBaseResource value)
            {
                Owner.dataBuffer.Info.Resource = value;
            }

            internal override void SetBurdenPoolCore(BurdenPool value)
            {
                Owner.dataBuffer.Info.BurdenPool = value;
            }

            internal override void SetFeeCore(double? value)
            {
                Owner.dataBuffer.Info.Fee = value;
            }

            internal override void SetRateBandCore(RateBand value)
            {
                Owner.dataBuffer.Info.RateBand = value;
            }

            internal override void SetCalendarCore(AccountingCalendar value)
            {
                Owner.dataBuffer.Info.Calendar = value;
            }
            internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.Info.ResourceFields.SetValue(fieldIndex, value);
            }

            internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
            {
                Owner.dataBuffer.Info.Fields.SetValue(fieldIndex, value);
            }
            /// <summary>
            /// Only ResourceFields receives defaults, and only for definitions the filter accepts;
            /// Fields is left unchanged.
            /// </summary>
            protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider,
                Func<IResourceFieldDefinition, bool> filter)
            {
                Owner.dataBuffer.Info.ResourceFields.InitializeDefaults(provider, filter);
            }
            internal override void SetCurrencyCore(Currency value)
            {
                Owner.dataBuffer.Info.Currency = value;
            }
        }

        /// <summary>
        /// Rechecks the allocation level whenever the level or the resource changes, because the
        /// set of valid levels depends on the burden setup and on BTLPosition from the assignment
        /// info.
        /// </summary>
        private class AllocationLevelRule : BOValidationRule
        {
            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.AllocationLevel, PropertyIds.Resource);
            }

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                ResourceAllocationItem entity = (ResourceAllocationItem) component;
                // Uses SupportsInternal, which skips the synchronization scope and access check
                // that the public Supports performs. For example, -2 passes here, but -3 fails
                // even though BaseLevel accepts it.
                if (Properties.AllocationLevelProperty.SupportsInternal(entity, entity.dataBuffer.AllocationLevel))
                    return true;
                // On failure, the property's display description serves as the invalid-property
                // name and is inserted into the message.
                string name = Properties.AllocationLevelProperty.GetDescriptor().GetDescription(entity);
                errorInfo.InvalidProperties.Add(PropertyIds.AllocationLevel, name);
                errorInfo.Message = ExceptionMessage.Format(BOPropertyExceptionMessage.InvalidValueFor, name);
                return false;
            }
        }
        /// <summary>
        /// Lookup order matters: ids known to ResourceAssignmentInfo win first, then this item's
        /// four own properties, then SpreadInfo ids, then the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                IBOPropertyDescriptor descriptor;
                if ((descriptor = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null) return descriptor;
                if (propertyId == PropertyIds.TaskSelection) return Properties.TaskSelectionProperty.GetDescriptor();
                if (propertyId == PropertyIds.ResourceAllocationMethod)
                    return Properties.ResourceAllocationMethodProperty.GetDescriptor();
                if (propertyId == PropertyIds.BaseLevel) return Properties.BaseLevelProperty.GetDescriptor();
                if (propertyId == PropertyIds.AllocationLevel) return Properties.AllocationLevelProperty.GetDescriptor();
                if ((descriptor = SpreadInfo.TryGetDescriptor(propertyId)) != null) return descriptor;
                return base.GetPropertyDescriptor(propertyId);
            }
        }
        /// <summary>
        /// Each descriptor is a shared singleton. All four are read-only for an item while it has
        /// no resource.
        /// </summary>
        public abstract new class Properties : BusinessObject.Properties
        {
            public sealed class TaskSelectionProperty : BOReferencePropertyDescriptor<ResourceAllocationItem, TaskSelection>
            {
                private static readonly TaskSelectionProperty sharedDescriptor = new TaskSelectionProperty();

                public static TaskSelectionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TaskSelectionProperty() : base(PropertyIds.TaskSelection)
                {
                }

                /// <summary>
                /// Marks read-only as dynamic; the per-component overload below decides it from
                /// whether a resource is set.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsReadOnly(ResourceAllocationItem component)
                {
                    return component.ResourceAssignmentInfo.GetResource() == null;
                }

                protected override BOPropertyValue<TaskSelection> CoreGetValue(ResourceAllocationItem component)
                {
                    return component.dataBuffer.TaskSelection;
                }

                protected override void CoreSetValue(ResourceAllocationItem component, BOPropertyValue<TaskSelection> value)
                {
                    // Stores the reference as given, including null; PushContent then leaves the
                    // DTO's id untouched.
                    component.dataBuffer.TaskSelection = value.Value;
                }

            }

            public sealed class ResourceAllocationMethodProperty :
                BOEnumPropertyDescriptor<ResourceAllocationItem, ResourceAllocationMethod>
            {
                private static readonly ResourceAllocationMethodProperty sharedDescriptor =
                    new ResourceAllocationMethodProperty();

                public static ResourceAllocationMethodProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceAllocationMethodProperty()
                    : base(PropertyIds.ResourceAllocationMethod)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsReadOnly(ResourceAllocationItem component)
                {
                    return component.ResourceAssignmentInfo.GetResource() == null;
                }

                protected override BOPropertyValue<ResourceAllocationMethod> CoreGetValue(
                    ResourceAllocationItem component)
                {
                    return component.dataBuffer.AllocationMethod;
                }

                protected override void CoreSetValue(ResourceAllocationItem component,
                    BOPropertyValue<ResourceAllocationMethod> value)
                {
                    component.dataBuffer.AllocationMethod = value.Value;
                }
            }
            /// <summary>
            /// Negative base levels -1 to -3 are always accepted. A non-negative level is an index
            /// into the algorithm's BurdenCostElements and must point at an element whose type
            /// supports output.
            /// </summary>
            public sealed class BaseLevelProperty : BOIntegerPropertyDescriptor<ResourceAllocationItem, int>
            {
                private static readonly BaseLevelProperty sharedDescriptor = new BaseLevelProperty();

                public static BaseLevelProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BaseLevelProperty() : base(PropertyIds.BaseLevel)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsReadOnly(ResourceAllocationItem component)
                {
                    return component.ResourceAssignmentInfo.GetResource() == null;
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyValue<int> CoreGetValue(ResourceAllocationItem component)
                {
                    return component.dataBuffer.BaseLevel;
                }

                protected override void CoreSetValue(ResourceAllocationItem component, BOPropertyValue<int> value)
                {
                    // Narrows to short for storage in dataBuffer.
                    component.dataBuffer.BaseLevel = (short) value.Value;
                }

                /// <summary>
                /// Runs the base checks first, then throws NotSupportedException for any level
                /// SupportsInternal rejects, e.g. -4, or 5 when there are only 3 burden elements.
                /// </summary>
                protected override void EnsureValidValue(ResourceAllocationItem component, BOPropertyValue<int> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!SupportsInternal(component, value.Value))
                        throw new NotSupportedException();
                }

                /// <summary>
                /// Public entry point: opens the synchronization scope and checks access before the
                /// same test that SupportsInternal performs without them.
                /// </summary>
                public static bool Supports(ResourceAllocationItem component, int level)
                {
                    using (component.OpenSynchronizationScope())
                    {
                        component.EnsureIsAccessible();
                        return SupportsInternal(component, level);
                    }
                }

                internal static bool SupportsInternal(ResourceAllocationItem component, int level)
                {
                    // For example, -3 returns true and -4 returns false; burden support is never
                    // consulted for negatives.
                    if (level < 0)
                        return level >= -3;
                    return SupportsBurden(component, level);
                }

                private static bool SupportsBurden(ResourceAllocationItem component, int position)
                {
                    // With a fully burdened direct rate table, no non-negative level is valid.
                    if (!component.SupportsBurdenCore())
                        return false;
                    BurdenCostElementCollection elements = component.ParentProposal.Algorithm.BurdenCostElements;
                    return position < elements.Count && elements[position].Type.SupportsOutput();
                }
            }

            /// <summary>
            /// Accepts only -1 and -2 among negatives, one fewer than BaseLevel. A non-negative
            /// level must point at an element that supports actual amounts and lies strictly after
            /// BTLPosition.
            /// </summary>
            public sealed class AllocationLevelProperty : BOIntegerPropertyDescriptor<ResourceAllocationItem, int>
            {
                private static readonly AllocationLevelProperty sharedDescriptor = new AllocationLevelProperty();

                public static AllocationLevelProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private AllocationLevelProperty() : base(PropertyIds.AllocationLevel)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsReadOnly(ResourceAllocationItem component)
                {
                    return component.ResourceAssignmentInfo.GetResource() == null;
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyValue<int> CoreGetValue(ResourceAllocationItem component)
                {
                    return component.dataBuffer.AllocationLevel;
                }

                protected override void CoreSetValue(ResourceAllocationItem component, BOPropertyValue<int> value)
                {
                    // Narrows to short for storage in dataBuffer.
                    component.dataBuffer.AllocationLevel = (short) value.Value;
                }

                /// <summary>
                /// Throws NotSupportedException after the base checks when SupportsInternal rejects
                /// the level.
                /// </summary>
                protected override void EnsureValidValue(ResourceAllocationItem component, BOPropertyValue<int> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!SupportsInternal(component, value.Value))
                        throw new NotSupportedException();
                }

                /// <summary>
                /// Public entry point: opens the synchronization scope and checks access before
                /// delegating to SupportsInternal.
                /// </summary>
                public static bool Supports(ResourceAllocationItem component, int level)
                {
                    using (component.OpenSynchronizationScope())
                    {
                        component.EnsureIsAccessible();
                        return SupportsInternal(component, level);
                    }
                }

                internal static bool SupportsInternal(ResourceAllocationItem component, int level)
                {
                    if (level < 0)
                        return level >= -2;
                    return SupportsBurden(component, level);
                }

                private static bool SupportsBurden(ResourceAllocationItem component, int position)
                {
                    if (!component.SupportsBurdenCore())
                        return false;
                    BurdenCostElementCollection elements = component.ParentProposal.Algorithm.BurdenCostElements;
                    // Example: with BTLPosition 1 and 4 elements, positions 0 and 1 fail, and 2 or
                    // 3 pass only if their type supports actual amounts.
                    return position < elements.Count && elements[position].Type.SupportsActual() &&
                           position > component.ResourceAssignmentInfo.BTLPosition;
                }
            }
        }
        /// <summary>
        /// Connects the general spread logic to this item. The edit state lives on the owner's edit
        /// context and the data in dataBuffer.Spread, so a fresh wrapper per access loses nothing.
        /// </summary>
        public sealed class SpreadInfo : General.SpreadInfo
        {
            public SpreadInfo(ResourceAllocationItem owner) : base(owner)
            {
            }

            public new ResourceAllocationItem Owner
            {
                get { return (ResourceAllocationItem) owner; }
            }

            internal override SpreadEditContext EditContext
            {
                get { return Owner.EditContext.SpreadEditContext; }
                set { Owner.EditContext.SpreadEditContext = value; }
            }

            internal override SpreadBuffer Original
            {
                get { return Owner.dataBuffer.Spread; }
            }

            protected override int GetDefaultPrecision()
            {
                // Spread amounts take their default precision from the proposal's
                // ResourceDecimals.
                return Owner.ParentProposal.ResourceDecimals;
            }

            protected override bool SupportsLoadingMethods()
            {
                return false;
            }

            /// <summary>
            /// Restores the working spread from the snapshot that the edit context holds in
            /// OriginalDataBuffer.
            /// </summary>
            protected override void UndoCore()
            {
                Copy(Owner.editContext.OriginalDataBuffer.Spread, Owner.dataBuffer.Spread);
            }
        }

        /// <summary>
        /// The null check covers calls made before OnPreInitialize or after disposal.
        /// </summary>
        internal void ClearAssignments()
        {
            if (resourceAssignments != null)
                resourceAssignments.Clear();
        }

        /// <summary>
        /// Empties the assignments before the base detach logic runs.
        /// </summary>
        internal override void OnDetached()
        {
            ClearAssignments();
            base.OnDetached();
        }

        /// <summary>
        /// Disposes the owned assignment collection before the base disposes its own child content.
        /// </summary>
        protected override void DisposeChildContent()
        {
            CoreComponent.Dispose(ref resourceAssignments);
            base.DisposeChildContent();
        }

        /// <summary>
        /// The base pre-initialization runs first, then the collection is created with this item as
        /// its owner.
        /// </summary>
        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            resourceAssignments = new ResourceAllocationAssignmentCollection(this);
        }

        /// <summary>
        /// -3 and -2 are the lowest negatives that BaseLevel and AllocationLevel accept, so a new
        /// item passes the level checks without any burden setup.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            dataBuffer.BaseLevel = -3;
            dataBuffer.AllocationLevel = -2;
            dataBuffer.AllocationMethod = ResourceAllocationMethod.MonthToMonth;
            Spread.InitializeNew();
        }

        protected override string GetComponentTitle()
        {
            return ResourceAssignmentInfo.Resource.GetNameOrDefault();
        }

        /// <summary>
        /// The task selection is resolved from its id through the proposal entity manager, and a
        /// missing id clears it to null. Only spread info and distribution flags are copied for the
        /// spread.
        /// </summary>
        protected override void UpdateContent(ResourceAllocationData.Item source)
        {
            dataBuffer.Info.UpdateContent(source.Info, CoreDataFlags.All);
            dataBuffer.TaskSelection = source.TaskSelectionId.HasValue
                ? ProposalEntityManager.TaskSelection.Resolve(source.TaskSelectionId.Value)
                : null;
            Spread.UpdateContent(source.Spread, CoreDataFlags.SpreadInfo | CoreDataFlags.Distribution);
            dataBuffer.AllocationMethod = source.AllocationMethod;
            dataBuffer.BaseLevel = source.BaseLevel;
            dataBuffer.AllocationLevel = source.AllocationLevel;
        }

        /// <summary>
        /// TaskSelectionId is set only when a task selection exists; otherwise the target keeps
        /// whatever id it already had.
        /// </summary>
        protected override void PushContent(ref ResourceAllocationData.Item target)
        {
            dataBuffer.Info.PushContent(ref target.Info, CoreDataFlags.All);
            if (dataBuffer.TaskSelection != null)
                target.TaskSelectionId = dataBuffer.TaskSelection.Id;
            Spread.PushContent(ref target.Spread, CoreDataFlags.SpreadInfo | CoreDataFlags.Distribution);
            target.AllocationMethod = dataBuffer.AllocationMethod;
            target.BaseLevel = dataBuffer.BaseLevel;
            target.AllocationLevel = dataBuffer.AllocationLevel;
        }

        /// <summary>
        /// TaskSelection is compared by reference, and the spread is compared by both master and
        /// distribution data, matching the flags used in UpdateContent and PushContent.
        /// </summary>
        protected override bool DataEquals(ResourceAllocationDataBuffer.Item x, ResourceAllocationDataBuffer.Item y)
        {
            return
                x.Info.DataEquals(y.Info) &&
                x.Spread.MasterDataEquals(y.Spread) &&
                x.Spread.DistributionDataEquals(y.Spread) &&
                x.TaskSelection == y.TaskSelection &&
                x.AllocationMethod == y.AllocationMethod &&
                x.BaseLevel == y.BaseLevel &&
                x.AllocationLevel == y.AllocationLevel;
        }

        /// <summary>
        /// Outside an edit, a change invalidates the spread's periods immediately; during an edit,
        /// the spread is applied on commit instead.
        /// </summary>
        protected override void OnChanged()
        {
            if (!IsEditing())
                Spread.InvalidatePeriods();
            base.OnChanged();
        }

        /// <summary>
        /// The spread is applied before the base commit, so the committed state includes the
        /// applied spread.
        /// </summary>
        protected override void OnEditCommiting()
        {
            Spread.ApplySpreadCore(false);
            base.OnEditCommiting();
        }

        internal override void OnReferencedObjectChanged(BusinessObject sender)
        {
            // workaround: when editing skip changes made in task selection
            if (sender == dataBuffer.TaskSelection &&
                sender.IsEditing())
                return;
            base.OnReferencedObjectChanged(sender);
        }

        /// <summary>
        /// Indexes are refreshed first so that pending edits in sibling items are visible. Any
        /// other item with the same identity fails the rule; with two duplicates, each finds the
        /// other and both report the error.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            EditManager.UpdateIndexes(parentCollection);
            foreach (ResourceAllocationItem obj in parentCollection.identityIndex.FindAll(dataBuffer.Info.Identity))
            {
                if (obj != this)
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

        /// <summary>
        /// Keeps the parent's identity index current for this item, which ValidateUniqueKeyRule
        /// searches.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            parentCollection.identityIndex.Update(this);
        }

        public TaskSelection TaskSelection
        {
            get { return Properties.TaskSelectionProperty.GetDescriptor().GetValue(this); }
            set { Properties.TaskSelectionProperty.GetDescriptor().SetValue(this, value); }
        }

        public ResourceAllocationMethod AllocationMethod
        {
            get { return Properties.ResourceAllocationMethodProperty.GetDescriptor().GetValue(this); }
            set { Properties.ResourceAllocationMethodProperty.GetDescriptor().SetValue(this, value); }
        }

        public int BaseLevel
        {
            get { return Properties.BaseLevelProperty.GetDescriptor().GetValue(this); }
            set { Properties.BaseLevelProperty.GetDescriptor().SetValue(this, value); }
        }

        public int AllocationLevel
        {
            get { return Properties.AllocationLevelProperty.GetDescriptor().GetValue(this); }
            set { Properties.AllocationLevelProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The proposal is both the period source and the provider of the constraining periods
        /// below.
        /// </summary>
        public IPeriodProvider ConstrainingPeriodSource
        {
            get { return ParentProposal; }
        }

        public TimePeriod ConstrainingPeriod
        {
            get { return ParentProposal.Period; }
        }

        public TimePeriod TimescaledConstrainingPeriod
        {
            get { return ParentProposal.TimescaledPeriod; }
        }

        /// <summary>
        /// Returns a new wrapper on every access; state changes go to dataBuffer and the edit
        /// context, not to the wrapper.
        /// </summary>
        public General.SpreadInfo Spread
        {
            get { return new SpreadInfo(this); }
        }

        public ResourceAssignmentInfo ResourceAssignmentInfo
        {
            get { return new AssignmentInfo(this); }
        }

        /// <summary>
        /// Public access checks accessibility inside the synchronization scope; internal code uses
        /// the field directly.
        /// </summary>
        public ResourceAllocationAssignmentCollection ResourceAssignments
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return resourceAssignments;
                }
            }
        }

        /// <summary>
        /// Reads items directly, without the scope or access check of ResourceAssignments.
        /// </summary>
        internal bool AnyAssignments()
        {
            return resourceAssignments != null && resourceAssignments.items.Count != 0;
        }

        internal bool NeedAssignmentsUpdate()
        {
            return resourceAssignments != null && !resourceAssignments.IsUpdated;
        }

        internal void InvalidateAssignments()
        {
            if (resourceAssignments != null)
                resourceAssignments.Invalidate();
        }

        /// <summary>
        /// Starts from Undefined and combines the effective period of each assignment's actual
        /// spread. With no assignments, the result stays Undefined.
        /// </summary>
        public TimePeriod GetEffectivePeriod()
        {
            using (OpenAccessibleScope())
            {
                TimePeriod period = TimePeriod.Undefined;
                foreach (ResourceAllocationAssignment assignment in resourceAssignments.items)
                {
                    period = period.Combine(assignment.ActualSpread.GetEffectivePeriodInternal());
                }
                return period;
            }
        }

        /// <summary>
        /// Same fold as GetEffectivePeriod, but over the timescaled effective periods.
        /// </summary>
        public TimePeriod GetTimescaledEffectivePeriod()
        {
            using (OpenAccessibleScope())
            {
                TimePeriod period = TimePeriod.Undefined;
                foreach (ResourceAllocationAssignment assignment in resourceAssignments.items)
                {
                    period = period.Combine(assignment.ActualSpread.GetTimescaledEffectivePeriodInternal());
                }
                return period;
            }
        }

        /// <summary>
        /// Resets both the total factor and the per-period buffer, so the two stay consistent.
        /// </summary>
        internal void ClearAllocationInfo()
        {
            totalAllocationFactor = 0;
            periodAllocationFactors.Clear();
        }

        /// <summary>
        /// Only items with no currency of their own and a Cost rate type follow the proposal's
        /// currency. A discrete spread qualifies if it has any period; any other spread qualifies
        /// only if its total is non-zero, e.g. a continuous spread totalling 0 returns false.
        /// </summary>
        internal bool NeedsProposalCurrencyChange()
        {
            if (dataBuffer.Info.Currency != null || InternalRateType != RateType.Cost)
                return false;
            SpreadBuffer buffer = dataBuffer.Spread;
            return buffer.Method.IsDiscrete()
                ? buffer.periods.Any()
                : buffer.GetTotalAmount() != 0;
        }

        /// <summary>
        /// Scales the stored spread in place by the exchange rate.
        /// </summary>
        internal void ProposalCurrencyChange(double exchangeRate)
        {
            Spread.ApplyFactor(dataBuffer.Spread, exchangeRate);
        }

        /// <summary>
        /// Burden levels apply only when the proposal's direct rate table is not fully burdened;
        /// both level descriptors check this first.
        /// </summary>
        private bool SupportsBurdenCore()
        {
            return !ParentProposal.DirectRateTable.Type.IsFullyBurdened();
        }

        /// <summary>
        /// Derived from the proposal for the current resource and rate band; it is read from
        /// dataBuffer each time, not cached.
        /// </summary>
        internal RateType InternalRateType
        {
            get { return ParentProposal.GetRateType(dataBuffer.Info.Resource, dataBuffer.Info.RateBand); }
        }

        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            Spread.FlexShift(operation);
        }

        /// <summary>
        /// Non-negative levels are remapped to their positions in the new algorithm, while negative
        /// levels stay unchanged. The allocation level uses the regular-element mapping with
        /// BTLPosition + 1 as its bound. The item is reported once if either level moved.
        /// dataBuffer is written directly, bypassing descriptor validation.
        /// </summary>
        void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
        {
            bool propertyChanged = false;
            if (dataBuffer.BaseLevel >= 0)
            {
                int newPosition = context.Info.GetNewElementPosition(dataBuffer.BaseLevel);
                if (dataBuffer.BaseLevel != newPosition)
                {
                    dataBuffer.BaseLevel = (short) newPosition;
                    propertyChanged = true;
                }
            }
            if (dataBuffer.AllocationLevel >= 0)
            {
                int newPosition = context.Info.GetNewRegularElementPosition(dataBuffer.AllocationLevel, ResourceAssignmentInfo.BTLPosition + 1);
                if (dataBuffer.AllocationLevel != newPosition)
                {
                    dataBuffer.AllocationLevel = (short) newPosition;
                    propertyChanged = true;
                }
            }
            if (propertyChanged)
                context.AddChangedObject(this);
        }
    }
}
