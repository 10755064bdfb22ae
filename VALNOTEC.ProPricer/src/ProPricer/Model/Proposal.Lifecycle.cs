/*
 * Manages the lifecycle of a proposal business object: creating a new or restored proposal,
 * copying its data to and from ProposalData under data-flag masks, recording which parts changed,
 * routing child-collection changes to the price manager, ordering save commands when the proposal
 * owns its own library, and checking that name and version are unique. Sub-entities are reached
 * through a manager that resolves each item or collection on demand. The change handlers, by
 * contrast, compare against or null-check the internal fields directly. Workflow history is
 * fetched from the server and handed out lazily as WorkflowLogEntry objects.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;




    using Core;
    using Core.DataBuffers;
    using Core.EditContexts;
    using Core.EntityModels;
    using Core.Managers;

    using Data;
    using Data.Core;
    using Data.Core.DTO;
    using static Data.Core.ServerCommand;

    using General;
    using General.Rules;

    /// <summary>
    /// Defines a BelroTix Proposal.
    /// </summary>
    [BODescriptorType(typeof(Proposal.Descriptor)), BOBaseModelType(typeof(BOBaseModel.Table)),
        BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.AccessTags)]
    public sealed partial class Proposal : NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject,
        IComponentContext, IFolderItem, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent,
        INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider,
        IAccountingHoursProvider, ICurrencyProvider, Operations.IFlexShiftTarget, IAccessTagTarget, IAccessTagNode
    {
        #region Fields

        /// <summary>
        /// Backing fields for sub-entities. The public getters below go through SubEntityManager
        /// rather than reading these. OnChildCollectionChanged and OnChanged compare against or
        /// null-check several of them, so a collection whose field is still null gets no
        /// notification from those handlers.
        /// </summary>
        internal ProposalCoverSheetInfo coverSheetInfo;
        internal ProposalFWPFormInfo fWPFormInfo;
        internal ProposalDOEForm4620Info dOEForm4620InfoBInfo;
        internal LaborCategoryCollection laborCategories;
        internal MSProjectMapping msProjectMapping;
        internal ProcessLogEntryCollection processLogEntries;
        internal RateCardElementCollection rateCardElements;
        internal ResourceInfoMap resourceInfoMap;
        internal SectionBInfo sectionBInfo;
        internal SummaryFieldMap summaryFieldMap;
        internal ThreePointEstimateCollection threePointEstimates;
        internal TaskLinkCollection taskLinks;
        internal WorkflowRoleCollection workflowRoles;
        internal RiskAssessments riskAssessments;
        internal DefaultTaskPermissionInfo defaultTaskPermissionInfo;
        internal AutogroupCollection autogroups;
        internal ResourceAllocationCollection resourceAllocations;
        internal BandRateOverrideCollection bandRateOverrides;
        internal BurdenRateOverrideCollection burdenRateOverrides;
        internal ExchangeRateOverrideCollection exchangeRateOverrides;
        internal FactorRateOverrideCollection factorRateOverrides;
        internal ProposalNotes notes;
        internal DirectRateOverrideCollection directRateOverrides;
        internal ScheduledRateOverrideCollection scheduledRateOverrides;
        internal ProductAssignmentCollection productAssignments;
        internal ResourceSelectionCollection resourceSelections;
        internal TaskSelectionCollection taskSelections;
        internal TravelRateOverrideCollection travelRateOverrides;
        internal WorkflowStepCollection workflowSteps;
        internal MaterialAssignmentCollection materials;
        internal PrpResourceFieldDefinitionCollection resourceFieldDefinitions;
        internal SummaryFieldDefinitionCollection summaryFieldDefinitions;
        internal TaskCollection tasks;
        /// <summary>
        /// Copied from ProposalData in UpdateContent and back in PushContent, but only when the
        /// Master2 data flag is set.
        /// </summary>
        internal AutoNumber TaskAutoNumber;

        /// <summary>
        /// Assigned in OnInitializeNew to either the workspace's global library or a Library built
        /// for this proposal. Locked is derived from this field alone.
        /// </summary>
        private Library library;
        private bool libraryOpened;
        private ProjectItem parentProjectItem;
        private ProposalEntityManager subEntityManager;
        /// <summary>
        /// Filled only while initializing from data that carries the Master flag, converted to
        /// local time. It stays null when the source has no modification date.
        /// </summary>
        private DateTime? modificationDate;
        /// <summary>
        /// Set up in OnInitializeNew, or by InitializeOrUpdate when incoming data carries Detail1.
        /// PushContent reads it when Detail1 is requested.
        /// </summary>
        private PhaseCollection phases;
        private bool openedOnServer;
        private int lockEditCount;
        private LockSet readLocks;
        private int suspendCloseCount;
        private TimescaleInfo timescaleInfo;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor is private, so no code outside this class can create a Proposal with
        /// new.
        /// </summary>
        private Proposal()
        {
        }

        #endregion

        #region IComponentContext Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Workspace IComponentContext.Workspace
        {
            // The proposal acts as its own component context: it exposes its parent workspace and
            // project, and returns itself for the Proposal member.
            get { return this.ParentWorkspace; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Proposal IComponentContext.Proposal
        {
            get { return this; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Project IComponentContext.Project
        {
            get { return this.ParentProject; }
        }

        #endregion

        #region Security

        /// <summary>
        /// Security checks for this object and its sub-entities are evaluated against the proposal
        /// itself, as an IComponentContext.
        /// </summary>
        internal override IComponentContext GetSecurityContext()
        {
            return this;
        }

        #endregion

        #region SubEntityManager

        /// <summary>
        /// Gets the sub-entity manager associated with the proposal.
        /// </summary>
        internal ProposalEntityManager SubEntityManager
        {
            // The field is passed by ref so GetManager can fill it on first use. OnChanged reads
            // the raw field and skips it when null, so change notification never goes through this
            // getter.
            get { return BORootManager<Proposal>.GetManager(ref this.subEntityManager, this); }
        }

        #endregion

        #region Sub-Entities

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalCoverSheetInfo CoverSheetInfo
        {
            // Each sub-entity getter delegates to its slot in the manager: ResolveItem for single
            // objects, ResolveCollection for collections.
            get { return SubEntityManager.CoverSheetInfo.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalFWPFormInfo FWPFormInfo
        {
            get { return SubEntityManager.FWPFormInfo.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalDOEForm4620Info DOEForm4620Info
        {
            get { return SubEntityManager.DOEForm4620Info.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LaborCategoryCollection LaborCategories
        {
            get { return SubEntityManager.LaborCategory.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MSProjectMapping MSProjectMapping
        {
            get { return SubEntityManager.MSProjectMapping.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProcessLogEntryCollection ProcessLogEntries
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ProcessLog.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RateCardElementCollection RateCardElements
        {
            get { return SubEntityManager.RateCardElement.ResolveCollection(this); }
        }

        public ResourceInfoMap ResourceInfoMap
        {
            get { return SubEntityManager.ResourceInfoMap.ResolveItem(this); }
        }

        public SectionBInfo SectionBInfo
        {
            get { return SubEntityManager.SectionBInfo.ResolveItem(this); }
        }

        public SummaryFieldMap SummaryFieldMap
        {
            get { return SubEntityManager.SummaryFieldMap.ResolveItem(this); }
        }

        public SummaryFieldTextInfo SOW
        {
            // SOW and BOE are the same kind of summary text info, resolved by category through
            // GetTextInfo.
            get { return GetTextInfo(TaskTextCategory.SOW); }
        }

        public SummaryFieldTextInfo BOE
        {
            get { return GetTextInfo(TaskTextCategory.BOE); }
        }

        public SummaryFieldTextInfo GetTextInfo(TaskTextCategory type)
        {
            return SubEntityManager.SummaryFieldTextInfo.ResolveItem(this, type);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ThreePointEstimateCollection ThreePointEstimates
        {
            get { return SubEntityManager.ThreePointEstimate.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TaskLinkCollection TaskLinks
        {
            get { return SubEntityManager.TaskLink.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkflowRoleCollection WorkflowRoles
        {
            get { return SubEntityManager.WorkflowRole.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IEnumerable<WorkflowRole> CoreWorkflowRoles
        {
            // The Core* properties wrap the public collection in CoreEnumerable's safe iterator
            // for internal enumeration.
            get { return CoreEnumerable.GetSafeIterator<WorkflowRole>(WorkflowRoles, 0); }
        }

        public RiskAssessments RiskAssessments
        {
            get { return SubEntityManager.RiskAssessments.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DefaultTaskPermissionInfo DefaultTaskPermissionInfo
        {
            get { return SubEntityManager.DefaultTaskPermissionInfo.ResolveItem(this); }
        }

        public AutogroupCollection Autogroups
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.Autogroup.ResolveCollection(this); }
        }

        public ResourceAllocationCollection ResourceAllocations
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ResourceAllocation.ResolveCollection(this); }
        }

        internal IEnumerable<ResourceAllocation> CoreResourceAllocations
        {
            get { return CoreEnumerable.GetSafeIterator<ResourceAllocation>(ResourceAllocations, 0); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BandRateOverrideCollection BandRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.BandRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BurdenRateOverrideCollection BurdenRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.BurdenRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ExchangeRateOverrideCollection ExchangeRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ExchangeRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FactorRateOverrideCollection FactorRateOverrides
        {
            get { return SubEntityManager.FactorRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalNotes Notes
        {
            get { return SubEntityManager.Notes.ResolveItem(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DirectRateOverrideCollection DirectRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.DirectRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ScheduledRateOverrideCollection ScheduledRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ScheduledRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProductAssignmentCollection ProductAssignments
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ProductAssignment.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceSelectionCollection ResourceSelections
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.ResourceSelection.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TaskSelectionCollection TaskSelections
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.TaskSelection.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TravelRateOverrideCollection TravelRateOverrides
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.TravelRateOverride.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkflowStepCollection WorkflowSteps
        {
            get { return SubEntityManager.WorkflowStep.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IEnumerable<WorkflowStep> CoreWorkflowSteps
        {
            get { return CoreEnumerable.GetSafeIterator<WorkflowStep>(WorkflowSteps, 0); }
        }

        public MaterialAssignmentCollection Materials
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.MaterialAssignment.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PrpResourceFieldDefinitionCollection ResourceFieldDefinitions
        {
            get { return SubEntityManager.ResourceFieldDefinition.ResolveCollection(this); }
        }

        public SummaryFieldDefinitionCollection SummaryFieldDefinitions
        {
            [DebuggerStepThrough]
            get { return SubEntityManager.SummaryFieldDefinition.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TaskCollection Tasks
        {
            get { return SubEntityManager.Task.ResolveCollection(this); }
        }

        #endregion

        #region Component Callbacks

        /// <summary>
        /// The component title is the proposal's Title, which reads OwnerTitle from the data buffer
        /// inside an accessible scope.
        /// </summary>
        protected override string GetComponentTitle()
        {
            return this.Title;
        }

        protected override void OnPinned() { }

        /// <summary>
        /// Pinning does nothing, while unpinning hands control to ManageContent.
        /// </summary>
        protected override void OnUnpinned()
        {
            ManageContent();
        }

        protected override void OnInitialized()
        {
            // Timescale information is set up before the base initialization runs.
            InitializeTimescaleInfo();
            base.OnInitialized();
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            // Restore information comes from the edit context's initialization state. A null value
            // means a brand-new proposal rather than a restored one.
            var restoreInfo = this.editContext.InitializationState as ProposalRestoreInfo;

            // A new proposal, or a restored one that was not locked, shares the workspace's global
            // library. Only a locked restore gets a library of its own, built from this proposal.
            this.library = restoreInfo == null || !restoreInfo.Locked ? this.ParentWorkspace.GlobalLibrary : new Library(this);
            OpenLibrary();

            // Creator and creation date are stamped at creation. When content arrives later while
            // still initializing with the Master flag, UpdateContent overwrites them with the
            // stored values.
            this.dataBuffer.Creator = this.Parent.CurrentUser;
            this.dataBuffer.CreationDate = DateTime.Now;

            // A brand-new proposal takes the buffer defaults. A restored one copies name, version
            // and period unit, and converts the period into that unit.
            if (restoreInfo == null)
                this.dataBuffer.InitializeDefaults();
            else
            {
                this.dataBuffer.Name = restoreInfo.Name;
                this.dataBuffer.Version = restoreInfo.Version;
                this.dataBuffer.PeriodUnit = restoreInfo.PeriodUnit;
                this.dataBuffer.Period = restoreInfo.Period.GetContent(restoreInfo.PeriodUnit);
            }

            // Summary text info and the phases collection are initialized for both new and
            // restored proposals.
            SubEntityManager.SummaryFieldTextInfo.InitializeNew();
            ChildEntity<Proposal, PhaseCollection, Phase, PhaseData, PhaseDataBuffer, PhaseEditContext>.BMCollection.Initialize(ref this.phases, this);

            if (restoreInfo == null)
            {
                // Default sub-entity content is created only for brand-new proposals. Security is
                // suppressed so the defaults are built whatever the current user's permissions on
                // those sub-entities.
                using (SecurityContext.CurrentScope.SuppressSecurity())
                {
                    SummaryFieldDefinitions.InitializeDefaults();
                    Autogroups.InitializeDefaults();
                    WorkflowRoles.InitializeDefaults();
                    WorkflowSteps.InitializeDefaults();
                    ThreePointEstimates.InitializeDefaults();

                    DOEForm4620Info.InitializeDefaults();
                    FWPFormInfo.InitializeDefaults();
                }
            }

            // The proposal is marked loaded only after the library, buffer, phases and defaults
            // are all in place.
            SetLoaded();
        }

        /// <summary>
        /// Each part of the incoming data is applied only when its flag is present. Master covers
        /// the locked state, buffer fields, creator and dates; Master2 covers the task auto-number;
        /// Detail1 covers phases.
        /// </summary>
        protected override void UpdateContent(ProposalData source)
        {
            base.UpdateContent(source);

            // The locked state is updated before the data buffer takes the new content.
            if (source.dataFlags[CoreDataFlags.Master])
                UpdateLockedStateCore(source.Locked);

            this.dataBuffer.UpdateContent(source);

            // Creator and dates are taken from the source only during initialization, so later
            // refreshes leave them unchanged. The creator becomes null when the source has no
            // creator id.
            if (source.dataFlags[CoreDataFlags.Master] && StateIs(StateFlags.Initializing))
            {
                this.dataBuffer.Creator = source.CreatorId.HasValue ? this.Parent.Users.Resolve(source.CreatorId.Value) : null;
                this.dataBuffer.CreationDate = source.CreationDate.ToLocalTime();
                this.modificationDate = source.ModificationDate?.ToLocalTime();
            }

            if (source.dataFlags[CoreDataFlags.Master2])
                this.TaskAutoNumber.Value = source.TaskAutoNumber;

            // Phases are created on first arrival or updated in place, and only when the data
            // carries Detail1.
            if (source.dataFlags[CoreDataFlags.Detail1])
                ChildEntity<Proposal, PhaseCollection, Phase, PhaseData, PhaseDataBuffer, PhaseEditContext>.BMCollection.InitializeOrUpdate(ref this.phases, this, source.Phases);
        }

        /// <summary>
        /// PushContent mirrors UpdateContent: the task auto-number is written under Master2 and
        /// phases under Detail1, so the two flag sets must stay aligned.
        /// </summary>
        protected override void PushContent(ProposalData target)
        {
            base.PushContent(target);

            this.dataBuffer.PushContent(target);

            if (target.dataFlags[CoreDataFlags.Master2])
                target.TaskAutoNumber = this.TaskAutoNumber.Value;

            if (target.dataFlags[CoreDataFlags.Detail1])
                target.Phases = this.phases.GetContent();
        }

        /// <summary>
        /// The current buffer is compared with the edit context's original. The Master flag follows
        /// master-data differences and the Master1 flag follows info-data differences, which tells
        /// the edit context which parts need saving.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();

            this.editContext.SetModificationFlags(CoreDataFlags.Master, !this.dataBuffer.MasterDataEquals(this.editContext.OriginalDataBuffer));
            this.editContext.SetModificationFlags(CoreDataFlags.Master1, !this.dataBuffer.InfoDataEquals(this.editContext.OriginalDataBuffer));
        }

        protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
        {
            // Edits to the phases collection set Detail1, the same flag under which phases are
            // loaded and pushed.
            if (sender == this.phases)
                this.editContext.SetModificationFlags(CoreDataFlags.Detail1, true);
        }

        /// <summary>
        /// The sender is matched by reference against the backing fields. Rate and allocation
        /// collections notify the price manager, skipped when there is none. Summary field
        /// definitions refresh the parent project's summary fields. Any collection matched here
        /// does not reach the base handler; only unmatched ones do.
        /// </summary>
        protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
        {
            if (sender == this.autogroups)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnAutogroupsChanged();
            }
            else if (sender == this.resourceAllocations)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnResourceAllocationsChanged();
            }
            else if (sender == this.rateCardElements)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnCardRateChanged();
            }
            else if (sender == this.burdenRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnBurdenRateOverrideChanged();
            }
            else if (sender == this.directRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnDirectRateOverrideChanged();
            }
            else if (sender == this.bandRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnBandRateOverrideChanged();
            }
            else if (sender == this.scheduledRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnScheduledRateOverrideChanged();
            }
            else if (sender == this.exchangeRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnExchangeRateOverrideChanged();
            }
            else if (sender == this.factorRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnFactorRateOverrideChanged();
            }
            else if (sender == this.travelRateOverrides)
            {
                if (this.PriceManager != null)
                    this.PriceManager.OnTravelRateOverrideChanged();
            }
            else if (sender == this.summaryFieldDefinitions)
            {
                if (this.parentProjectItem != null && parentProjectItem.Parent.summaryFields != null)
                    parentProjectItem.Parent.summaryFields.RaiseRefresh();
            }
            else
                base.OnChildCollectionChanged(sender, e);
        }

        /// <summary>
        /// Notifications run in a fixed order: the timescale is refreshed first, then the resource
        /// info map, sub-entity manager, price manager, parent project item and three-point
        /// estimates are told, each skipped when null. OnChangedCore runs last.
        /// </summary>
        protected override void OnChanged()
        {
            UpdateTimescaleInfo();

            if (this.resourceInfoMap != null)
                this.resourceInfoMap.OnParentChanged();

            if (this.subEntityManager != null)
                this.subEntityManager.OnProposalChanged();

            if (this.PriceManager != null)
                this.PriceManager.OnProposalChanged();

            if (this.parentProjectItem != null)
                this.parentProjectItem.OnReferencedObjectChanged(this);

            if (this.threePointEstimates != null)
                this.threePointEstimates.OnParentChanged();

            OnChangedCore();
        }

        private void OnChangedCore()
        {
            // When the parent collection's UpdateVisibleState returns true, the base change
            // notification is not raised at all.
            if (this.parentCollection.UpdateVisibleState(this))
                return;

            base.OnChanged();
        }

        internal override void OnReferencedObjectChanged(BusinessObject sender)
        {
            // Changes to User objects are ignored here and never reach the base handler.
            if (sender is User)
                return;

            base.OnReferencedObjectChanged(sender);
        }

        /// <summary>
        /// The mask is non-zero only when both the incoming data and this buffer carry Master1. For
        /// example, data flags Master|Master1 with a buffer holding Master1 give Master1, so the
        /// scheduled rate table is tracked; data holding only Master gives 0, so it is not.
        /// </summary>
        internal override void ApplyExternalUpdate(ProposalData data)
        {
            var mask = data.DataFlags & this.DataBuffer.DataFlags & CoreDataFlags.Master1;
            ScheduledRateTable prevScheduledRateTable = null;

            // The previous scheduled rate table stays open in this scope until the remapping below
            // finishes, and is closed when the using block ends.
            using (var dummy = new OpenScope())
            {
                if (mask != 0)
                {
                    prevScheduledRateTable = this.dataBuffer.ScheduledRateTable;
                    if (prevScheduledRateTable != null)
                        dummy.Open(prevScheduledRateTable);
                }

                base.ApplyExternalUpdate(data);

                // Remapping happens only when a table was tracked and the update replaced it with
                // a different instance. The same instance means nothing to remap.
                if (prevScheduledRateTable != null)
                {
                    if (prevScheduledRateTable != this.dataBuffer.ScheduledRateTable)
                    {
                        // The change cache maps elements of the old table to their counterparts in
                        // the new one.
                        var changeCache = ScheduledRateElementsChangeCache.GetCache(this, this.dataBuffer.ScheduledRateTable);

                        // Each pair returned by GetNewScheduledRateElementAssignments is applied
                        // by updating its first item with its second.
                        foreach (var item in this.GetNewScheduledRateElementAssignments(changeCache))
                            item.Item1.Update(item.Item2);

                        // An override is repointed only when the cache has a new element for its
                        // current one. Overrides with no mapping keep their element.
                        foreach (var item in this.ScheduledRateOverrides.items)
                        {
                            var newElement = changeCache.GetNewElement(item.ScheduledRateTableElement);
                            if (newElement != null)
                                item.SetScheduledRate(newElement);
                        }
                    }
                }
            }
        }

        #endregion

        #region Permission

        internal ProposalPermissionInfoProposalView permissionInfo;
        private LockedProposalPermissionInfoProposalView lockedPermissionInfo;

        #endregion

        #region Save & Lock

        protected override void OnSave(Transaction transaction)
        {
            bool lockedLibraryHandled = false;

            // For a locked proposal, the proposal's own library gets a create command when it is
            // new, stamped with the proposal's creation date.
            if (this.Locked)
            {
                if (this.library.IsNew())
                    this.library.PushCreateCommand(transaction, this.dataBuffer.CreationDate);

                var childModifications = this.editContext.ChildModifications;
                // When child changes include library modifications, the save is assembled here
                // instead of by the base: library-related items are pushed first, then the
                // proposal's own save command, then all other items.
                if (childModifications != null && childModifications.ContainsProposalLibraryModifications)
                {
                    foreach (var item in childModifications.items)
                    {
                        if (item.IsLibraryRelated)
                            transaction.Push(item, (IComponentContext)this);
                    }

                    PushSaveCommand(transaction);

                    foreach (var item in childModifications.items)
                    {
                        if (!item.IsLibraryRelated)
                            transaction.Push(item, (IComponentContext)this);
                    }

                    lockedLibraryHandled = true;
                }
            }

            // Unlocked proposals, and locked ones without library-related child changes, use the
            // base save.
            if (!lockedLibraryHandled)
                base.OnSave(transaction);

            // Scheduled rates are pushed into the transaction after the proposal's own save in
            // every case.
            UpdateScheduledRates(transaction);
        }

        /// <summary>
        /// Sets additional locks required for editing this component.
        /// </summary>
        /// <param name="request">The lock request.</param>
        /// <param name="type">The lock type.</param>
        protected override void PutLock(ref LockRequest request, LockType type)
        {
            base.PutLock(ref request, type);

            // An extra write lock on the parent project item is requested only when taking a write
            // lock during deletion, and only if there is such an item.
            if (this.parentProjectItem != null && type == LockType.Write && StateIs(StateFlags.Deleting))
                PutComponentLocks(this.parentProjectItem, ref request, LockType.Write);
        }

        internal override void EnsureCanDelete()
        {
            // Deleting a proposal that belongs to a project also requires edit permission on that
            // project.
            base.EnsureCanDelete();

            if (this.ParentProject != null)
                this.ParentProject.DemandModifyPermission(PermissionSet.Edit);
        }

        #endregion

        #region Validation

        /// <summary>
        /// The validation rules come from the nested Rules class.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return Rules.GetRules();
        }

        /// <summary>
        /// Uniqueness covers name together with version. Proposals found under the same name are
        /// checked, skipping this instance, and versions are compared ordinally ignoring case. For
        /// example, Alpha/1.0 against Alpha/1.0 fails, while Alpha/1.0 against Alpha/2.0 passes.
        /// Two null versions compare equal under string.Compare and so collide.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            foreach (var item in this.parentCollection.FindAllInternal(this.dataBuffer.Name))
            {
                if (!Object.ReferenceEquals(item, this))
                {
                    if (string.Compare(item.dataBuffer.Version, this.dataBuffer.Version, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        sender.SetErrorInfo((BusinessObject)this, ref errorInfo);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the proposal's library.
        /// </summary>
        public Library Library
        {
            get { return this.library; }
        }

        /// <summary>
        /// Gets the proposal's lock state.
        /// </summary>
        public bool Locked
        {
            // There is no separate lock flag; a proposal counts as locked whenever its library is
            // not the global one.
            get { return !this.library.IsGlobal; }
        }

        /// <summary>
        /// Gets or sets the proposal's name.
        /// </summary>
        public string Name
        {
            // Name, Description and Version are read and written through their property
            // descriptors rather than directly on the data buffer.
            get { return Proposal.Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Proposal.Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the proposal's description.
        /// </summary>
        public string Description
        {
            get { return Proposal.Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Proposal.Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the proposal's version.
        /// </summary>
        public string Version
        {
            get { return Proposal.Properties.VersionProperty.GetDescriptor().GetValue(this); }
            set { Proposal.Properties.VersionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets the title of the proposal.
        /// </summary>
        public string Title
        {
            get
            {
                // OwnerTitle is read inside an accessible scope, which is disposed when the getter
                // returns.
                using (this.OpenAccessibleScope())
                    return this.dataBuffer.OwnerTitle;
            }
        }

        #endregion

        #region Operations

        public CardRateInfo GetCardRateInfo(IBaseResource resource, TimeFrame period)
        {
            // Card rate lookup is delegated to the price manager inside an accessible scope.
            using (this.OpenAccessibleScope())
                return PriceManager.GetRateInfo(resource, period);
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts. The proposal is opened
        /// first, and nothing is yielded when workflow is disabled or the server returns no
        /// entries.
        /// </summary>
        public IEnumerable<WorkflowLogEntry> GetWorkflowLog()
        {
            OpenScope openScope = new OpenScope();
            var syncScope = this.OpenAccessibleScope();
            try
            {
                openScope.Open(this);

                if (!this.EnableWorkflow)
                    yield break;

                // The whole log is pulled from the server in one call before any entry is built.
                DataContainer<DataRecord2<WorkflowLogData>> container = this.PullWorkflowLogContent();

                var dataSet = container.Items;
                int count = dataSet.Count;
                if (count == 0)
                    yield break;

                // The workspace's users collection is opened only when there are entries, and
                // before any entry is built.
                openScope.Open(this.Parent.Users);

                for (int i = 0; i < count; i++)
                {
                    // The accessible scope is held only while an entry is being built and is
                    // exited before each yield. On the next item it is re-entered and
                    // accessibility is checked again, so caller code running between items never
                    // executes inside the scope.
                    if (!syncScope.Entered)
                    {
                        syncScope.Enter();
                        EnsureIsAccessible();
                    }

                    var item = new WorkflowLogEntry(this, dataSet[i]);

                    syncScope.Exit();
                    yield return item;
                }
            }
            finally
            {
                // Both scopes are released when enumeration completes or the enumerator is
                // disposed early.
                openScope.Close();
                syncScope.Exit();
            }
        }

        internal DataContainer<DataRecord2<WorkflowLogData>> PullWorkflowLogContent()
        {
            // The server command is keyed by the proposal's Id and returns the raw log records
            // consumed by GetWorkflowLog.
            return DataManager.ExecuteServerCommand<DataContainer<DataRecord2<WorkflowLogData>>>(
                new GetWorkflowLogEntries(this.Id));
        }

        public bool AnyWorkflowLogEntries()
        {
            // Asks the server whether any log entry exists, inside an accessible scope, without
            // pulling the records. The BooleanValue result is cast to bool.
            using (this.OpenAccessibleScope())
                return (bool)this.DataManager.ExecuteServerCommand<BooleanValue>(new AnyWorkflowLogEntries(this.id));
        }

        #endregion
    }
}
