/*
 * A rate card entry of a Proposal, keyed by either a Resource or a LaborCategory, with optional
 * overrides for work schedule, burden pool, description and fee, and a child collection of
 * periods. UpdateContent turns the ids in RateCardElementData into references resolved against the
 * proposal's library and labor categories, and PushContent writes them back as ids. The public
 * properties go through shared property descriptors. Their "actual" values fall back to the
 * resource, the proposal's direct rate table or the global profit factor when an override is
 * unset. Copying keeps the target's own resource or labor category and rebuilds its periods from
 * the source.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    [BMCollectionIsAutoLoadable(true)]
    public sealed class RateCardElement : BusinessEntity<Proposal, RateCardElementCollection, RateCardElement, RateCardElementData, RateCardElementDataBuffer, BOEditContext<RateCardElementDataBuffer>>.BMObject, ICopyProcessor<RateCardElement, CopyOptions>, ICopyable<RateCardElement>, ILibraryReferenceContainer
    {
        #region Fields and constructors

        /// <summary>
        /// Handle held for the parent collection's identity index, which is keyed by IBaseResource.
        /// UpdateIndexes keeps it current.
        /// </summary>
        internal
        BOKeyIndex<IBaseResource, RateCardElement>.Handle identityIndexHandle;

        /// <summary>
        /// Compared by reference in OnChildCollectionChanged to tell this element's period changes
        /// apart from other child collection events.
        /// </summary>
        internal RateCardPeriodCollection periods;

        /// <summary>
        /// Private, so instances are never constructed directly from outside this class.
        /// </summary>
        private RateCardElement()
        { }

        #endregion

        #region Component Management

        /// <summary>
        /// The manager comes from the parent collection. Periods resolves its collection through
        /// it.
        /// </summary>
        internal RateCardElementManager SubEntityManager { get { return parentCollection.Manager; } }

        #endregion

        #region Indexes

        /// <summary>
        /// The base indexes are updated first, then this element is re-keyed in the parent
        /// collection's identity index.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            parentCollection.identityIndex.Update(this);
        }

        #endregion

        #region Permissions

        /// <summary>
        /// For a labor-category element, the check becomes Edit on the labor category and the
        /// requested item is ignored. Resource elements, or a null dataBuffer, use the base check.
        /// </summary>
        internal override void DemandModifyPermission(PermissionSet item)
        {
            var laborCategory = dataBuffer?.LaborCategory;
            if (laborCategory != null)
                laborCategory.DemandModifyPermission(PermissionSet.Edit);
            else base.DemandModifyPermission(item);
        }

        /// <summary>
        /// Permissions are taken from the parent collection, not computed per element.
        /// </summary>
        protected override PermissionSet GetPermissionsCore() { return parentCollection.GetPermissions(); }

        /// <summary>
        /// Any requested set is narrowed with ToEdit before the base demand.
        /// </summary>
        protected override void DemandPermissionsCore(PermissionSet items) { base.DemandPermissionsCore(items.ToEdit()); }

        #endregion

        #region Content Persistence

        /// <summary>
        /// The initialization state must be the Resource or LaborCategory this element is for. Both
        /// "as" casts run, so only the matching field gets a value, and any other non-null state
        /// leaves both null.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            if (editContext.InitializationState == null)
                throw new InvalidOperationException();

            dataBuffer.Resource = editContext.InitializationState as Resource;
            dataBuffer.LaborCategory = editContext.InitializationState as LaborCategory;
        }

        /// <summary>
        /// Each missing id clears the reference. Resource, work schedule and burden pool are
        /// resolved in the proposal's library. Labor category is resolved in the proposal's own
        /// LaborCategories.
        /// </summary>
        protected override void UpdateContent(RateCardElementData source)
        {
            dataBuffer.Resource = source.ResourceId.HasValue ? ParentProposal.Library.Resources.Resolve(source.ResourceId.Value) : null;
            dataBuffer.LaborCategory = source.LaborCategoryId.HasValue ? ParentProposal.LaborCategories.Resolve(source.LaborCategoryId.Value) : null;
            dataBuffer.WorkSchedule = source.WorkScheduleId.HasValue ? ParentProposal.Library.WorkSchedules.Resolve(source.WorkScheduleId.Value) : null;
            dataBuffer.BurdenPool = source.BurdenPoolId.HasValue ? ParentProposal.Library.BurdenPools.Resolve(source.BurdenPoolId.Value) : null;

            dataBuffer.Description = source.Description;
            dataBuffer.Fee = source.Fee;
        }

        /// <summary>
        /// A null reference leaves the target's id as it was, and nothing writes a null id here.
        /// </summary>
        protected override void PushContent(RateCardElementData target)
        {
            if (dataBuffer.Resource != null) target.ResourceId = dataBuffer.Resource.Id;
            if (dataBuffer.LaborCategory != null) target.LaborCategoryId = dataBuffer.LaborCategory.Id;
            if (dataBuffer.WorkSchedule != null) target.WorkScheduleId = dataBuffer.WorkSchedule.Id;
            if (dataBuffer.BurdenPool != null) target.BurdenPoolId = dataBuffer.BurdenPool.Id;

            target.Description = dataBuffer.Description;
            target.Fee = dataBuffer.Fee;
        }

        /// <summary>
        /// The Master flag is set whenever the buffer differs from the original buffer captured by
        /// the edit context.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, DataEquals(dataBuffer, editContext.OriginalDataBuffer) == false);
        }
        /// <summary>
        /// References are compared by identity, the description by string value and the fee as a
        /// nullable double. The key fields are compared first through KeyDataEquals.
        /// </summary>
        private static bool DataEquals(RateCardElementDataBuffer x, RateCardElementDataBuffer y) { return KeyDataEquals(x, y) && x.WorkSchedule == y.WorkSchedule && x.BurdenPool == y.BurdenPool && x.Description == y.Description && x.Fee == y.Fee; }
        private static bool KeyDataEquals(RateCardElementDataBuffer x, RateCardElementDataBuffer y) { return x.Resource == y.Resource && x.LaborCategory == y.LaborCategory; }

        #endregion

        #region Content Behavior

        /// <summary>
        /// While an IProposalRestoreOperation service is present, a new element is never reported
        /// as cleared. Otherwise it counts as cleared when every override is unset and it has no
        /// periods. Resource and LaborCategory are not part of this test.
        /// </summary>
        protected override bool ContentCleared()
        {
            if (IsNew() && EditClient.Current.GetService<IProposalRestoreOperation>() != null) return false;
            return dataBuffer.WorkSchedule == null && dataBuffer.BurdenPool == null && dataBuffer.Description.IsNullOrEmpty() && dataBuffer.Fee == null && Periods.CoreCount == 0;
        }

        /// <summary>
        /// Any change in this element's periods is raised as a content change of the element
        /// itself.
        /// </summary>
        protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
        {
            if (sender == periods) ContentChanged();
            else base.OnChildCollectionChanged(sender, e);
        }

        #region Descriptor

        private sealed class Descriptor : BODescriptor
        {
            #region Components support

            /// <summary>
            /// Only Description and Fee are mapped here. Every other id, including WorkSchedule and
            /// BurdenPool, goes to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Description) return Properties.DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.Fee) return Properties.FeeProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }

            #endregion
        }

        #endregion

        #region Rules

        /// <summary>
        /// Every element shares the same static rule array.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() { return Rules.GetRules(); }

        public abstract class Rules
        {
            /// <summary>
            /// The single rule checks the burden pool value through the BurdenPool property
            /// descriptor.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[] { new BOProposalBurdenPoolRule(Properties.BurdenPoolProperty.GetDescriptor()) };

            internal static BOValidationRule[] GetRules() { return rules; }

            internal Rules() { }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each nested descriptor is a stateless singleton that reads and writes the element's
        /// dataBuffer.
        /// </summary>
        public abstract class Properties : BusinessObject.Properties
        {
            protected Properties() { }

            public sealed class WorkScheduleProperty : BOReferencePropertyDescriptor<RateCardElement, WorkSchedule>
            {
                static readonly WorkScheduleProperty sharedDescriptor = new WorkScheduleProperty();
                public static WorkScheduleProperty GetDescriptor() { return sharedDescriptor; }
                private WorkScheduleProperty() : base(PropertyIds.WorkSchedule) { }
                /// <summary>
                /// Marked as dynamic, so whether it is undefined is decided per element by the
                /// overload below.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                /// <summary>
                /// Undefined for labor-category elements, where Resource is null.
                /// </summary>
                protected override bool CoreIsUndefined(RateCardElement component) { return component.dataBuffer.Resource == null; }
                protected override BOPropertyValue<WorkSchedule> CoreGetValue(RateCardElement component) { return component.dataBuffer.WorkSchedule; }
                protected override void CoreSetValue(RateCardElement component, BOPropertyValue<WorkSchedule> value) { component.dataBuffer.WorkSchedule = value.Value; }
                protected override bool CoreSupportsActualValue() { return true; }
                /// <summary>
                /// Example: for an element of resource R with no work schedule override, the actual
                /// value is R.WorkSchedule. An override takes precedence.
                /// </summary>
                protected override BOPropertyValue<WorkSchedule> CoreGetActualValue(RateCardElement component)
                { return (BOPropertyValue<WorkSchedule>)(component.dataBuffer.WorkSchedule ?? component.dataBuffer.Resource.WorkSchedule); }
            }

            public sealed class BurdenPoolProperty : BOProposalBurdenPoolPropertyDescriptor<RateCardElement>
            {
                static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();
                public static BurdenPoolProperty GetDescriptor() { return sharedDescriptor; }
                private BurdenPoolProperty() : base(PropertyIds.BurdenPool) { }
                protected override BOPropertyValue<BurdenPool> CoreGetValue(RateCardElement component) { return component.dataBuffer.BurdenPool; }
                protected override void CoreSetValue(RateCardElement component, BOPropertyValue<BurdenPool> value) { component.dataBuffer.BurdenPool = value.Value; }
                protected override bool CoreSupportsActualValue() { return true; }
                /// <summary>
                /// With no override, the element's resource is looked up in the proposal's direct
                /// rate table and that entry's BurdenPool is used. If the resource has no entry,
                /// the result is null.
                /// </summary>
                protected override BOPropertyValue<BurdenPool> CoreGetActualValue(RateCardElement component) { return component.dataBuffer.BurdenPool ?? component.ParentProposal.DirectRateTable.Elements.Find(component.dataBuffer.Resource)?.BurdenPool; }
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<RateCardElement>
            {
                static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
                public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
                private DescriptionProperty() { }
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                /// <summary>
                /// Like the work schedule, the description is undefined when the element has no
                /// Resource.
                /// </summary>
                protected override bool CoreIsUndefined(RateCardElement component) { return component.dataBuffer.Resource == null; }
                protected override BOPropertyValue<string> CoreGetValue(RateCardElement component) { return component.dataBuffer.Description; }
                protected override void CoreSetValue(RateCardElement component, BOPropertyValue<string> value) { component.dataBuffer.Description = value.Value; }
                protected override bool CoreSupportsActualValue() { return true; }
                /// <summary>
                /// Null and empty both fall back. Example: Description "" gives the resource's
                /// description.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetActualValue(RateCardElement component) { return !component.dataBuffer.Description.IsNullOrEmpty() ? component.dataBuffer.Description : component.dataBuffer.Resource.Description; }
            }

            public sealed class FeeProperty : BOFeePropertyDescriptor<RateCardElement>
            {
                static readonly FeeProperty sharedDescriptor = new FeeProperty();
                public static FeeProperty GetDescriptor() { return sharedDescriptor; }
                private FeeProperty() : base(null) { }
                protected override BOPropertyValue<double> CoreGetValue(RateCardElement component) { return component.dataBuffer.Fee.ToPropertyValue(); }
                protected override bool CoreSupportsActualValue() { return true; }
                /// <summary>
                /// Example: with Fee unset and the proposal's GlobalProfitFactor at 0.1, the actual
                /// fee is 0.1.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetActualValue(RateCardElement component) { return (component.dataBuffer.Fee ?? component.ParentProposal.DataBuffer.GlobalProfitFactor).ToPropertyValue(); }
                protected override void CoreSetValue(RateCardElement component, BOPropertyValue<double> value) { component.dataBuffer.Fee = value.ToNullable(); }
            }
        }

        #endregion

        #endregion

        #region Public members

        /// <summary>
        /// Resolved through the manager on each access rather than returned from the periods field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RateCardPeriodCollection Periods { get { return SubEntityManager.Period.ResolveCollection(this); } }

        /// <remarks>
        /// <para>RateCardElement publicly stores a nullable reference to an IBaseResource and its Resource and LaborCategory. It is a beefed up type union which is not supported by c#. The other ways to implement the above type union is at least as messy. Doing this correctly is not worth the effort. Instead, it's very important to be clear and communicative.</para>
        /// <para>An element gets labor category property from its dataBuffer and the burden pool provider from ParentProposal.DirectRateTable.
        /// If element.LaborCategory != null it's of type Labor category else it's of type Resource</para>
        /// <para>It SHALL be readonly; if a change to the producer is needed, a whole new element MUST be created to contain the new producer</para>
        /// </remarks>
        public RateCardElementType Type { get { return LaborCategory == null ? RateCardElementType.Resource : RateCardElementType.LaborCategory; } }

        /// <remarks>
        /// <para>It has a public getter because IRateTableElement extractors relies their source being part of their source component. RateCardElement is an exception because it has no identityIndex. Ideally, the logic would be moved to ResolveControlledRateCardElement and the getter of this property can be legally wiped out, but it's diffecult to implement</para>
        /// <para>It SHALL not be set because RateCardElement has no identityIndex</para>
        /// </remarks>
        public IBaseResource Source { get { using (OpenAccessibleScope()) return dataBuffer.Source; } } //do not remove it
        /// <summary>
        /// Reads the raw buffer inside an accessible scope, not through a descriptor.
        /// </summary>
        public Resource Resource { get { using (OpenAccessibleScope()) return dataBuffer.Resource; } }
        public LaborCategory LaborCategory { get { using (OpenAccessibleScope()) return dataBuffer.LaborCategory; } }
        /// <summary>
        /// Reads and writes go through the descriptor, so its own handling applies.
        /// </summary>
        public WorkSchedule WorkSchedule { get { return Properties.WorkScheduleProperty.GetDescriptor().GetValue(this); } set { Properties.WorkScheduleProperty.GetDescriptor().SetValue(this, value); } }
        /// <summary>
        /// A labor category's work schedule wins. Without one, the descriptor's actual value
        /// applies: the override or the resource's schedule.
        /// </summary>
        public WorkSchedule ActualWorkSchedule { get { return LaborCategory?.WorkSchedule ?? Properties.WorkScheduleProperty.GetDescriptor().GetActualPropertyValue(this).Value; } }
        /// <summary>
        /// Reads and writes go through the burden pool descriptor. ActualBurdenPool below adds its
        /// fallback.
        /// </summary>
        public BurdenPool BurdenPool { get { return Properties.BurdenPoolProperty.GetDescriptor().GetValue(this); } set { Properties.BurdenPoolProperty.GetDescriptor().SetValue(this, value); } }
        public BurdenPool ActualBurdenPool { get { return Properties.BurdenPoolProperty.GetDescriptor().GetActualPropertyValue(this).Value; } }
        public string Description { get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); } set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); } }
        /// <summary>
        /// A labor category's description wins. Otherwise the description comes from the
        /// descriptor's fallback chain.
        /// </summary>
        public string ActualDescription { get { return LaborCategory?.Description ?? Properties.DescriptionProperty.GetDescriptor().GetActualPropertyValue(this).Value; } }
        public double? Fee { get { return Properties.FeeProperty.GetDescriptor().GetNullableValue(this); } set { Properties.FeeProperty.GetDescriptor().SetNullableValue(this, value); } }
        /// <summary>
        /// An unset fee reports the proposal's global profit factor, as in FeeProperty.
        /// </summary>
        public double? ActualFee { get { return Properties.FeeProperty.GetDescriptor().GetActualPropertyValue(this).ToNullable(); } }

        /// <summary>
        /// The labor category's RateType is used first. For a resource element, it is read from the
        /// resource's entry in the proposal's direct rate table.
        /// </summary>
        public RateType RateType
        {
            get
            {
                using (OpenAccessibleScope())
                    return dataBuffer.LaborCategory?.RateType ?? ParentProposal.DirectRateTable.Elements.Find(dataBuffer.Resource).Value().RateType;
            }
        }

        #endregion

        #region Copy behavior

        /// <summary>
        /// Copies with CopyOptions.Default.
        /// </summary>
        public void CopyTo(RateCardElement target) { this.DoCopyTo(target, CopyOptions.Default); }
        public void CopyTo(RateCardElement target, CopyOptions options) { this.DoCopyTo(target, options); }

        /// <summary>
        /// Does nothing unless options.Content is set. The target's Resource and LaborCategory are
        /// read before ImportContent and put back after it, because the import would replace them
        /// with the source's. That keeps the target's producer while it takes all other content.
        /// </summary>
        void ICopyProcessor<RateCardElement, CopyOptions>.CopyTo(RateCardElement target, CopyOptions options)
        {
            if (!options.Content) return;
            EnsureCanOverwrite(target);
            //capture the parents because ImportContent is Library pure
            var memberResource = target.dataBuffer.Resource;
            var memberLaborCategory = target.dataBuffer.LaborCategory;
            target.ImportContent(ExportContent(), CoreDataFlags.None);
            target.dataBuffer.Resource = memberResource; target.dataBuffer.LaborCategory = memberLaborCategory;
            // Periods are copied after the content import, replacing all of the target's existing
            // periods.
            CopyPeriods(source: this, target: target);
        }

        /// <summary>
        /// Throws unless both elements share a component context and are the same kind, both labor
        /// category or both resource.
        /// </summary>
        private void EnsureCanOverwrite(RateCardElement target)
        {
            this.EnsureSameComponentContext(target);
            //this is an elegant check because if there are no labor categories this proposition will be true and well defined
            //as stuff out of labor categories cannot be element's descriptive members. it replicates the modification control as well
            if ((dataBuffer.LaborCategory == null) != (target.dataBuffer.LaborCategory == null))
                throw new ProPricerException(BOExceptionMessage.CannotCopyRateCardElement_DifferentTypes);
        }

        /// <summary>
        /// Each source period is added at the same TimeFrame, so AddNew's range and uniqueness
        /// checks apply. On failure, only the period being copied is cancelled before rethrowing.
        /// Periods already committed stay in the target.
        /// </summary>
        private static void CopyPeriods(RateCardElement source, RateCardElement target)
        {
            target.Periods.DeleteAll();
            foreach (var sourcePeriod in source.Periods.ItemsToCopy())
            {
                var targetPeriod = target.Periods.AddNew(sourcePeriod.period);
                try { sourcePeriod.CopyTo(targetPeriod); targetPeriod.EndEdit(); }
                catch { targetPeriod.CancelEdit(); throw; }
            }
        }

        #endregion

        #region ILibraryReferenceContainer & Library library management & initialization

        /// <summary>
        /// Only library-held references are passed to the resolver. The labor category is not among
        /// them, since UpdateContent resolves it from the proposal.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            resolver.Resolve(dataBuffer.Resource);
            resolver.Resolve(dataBuffer.WorkSchedule);
            resolver.Resolve(dataBuffer.BurdenPool);
        }

        #endregion
    }
}
