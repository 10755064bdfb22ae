/*
 * Part of the proposal entity that covers its settings, its content lifecycle and its permissions.
 * Public settings read and write through property descriptors, and the three-point-estimate rate
 * tables return a fallback when the data model does not support them. OnOpen opens the proposal on
 * the server and loads master data and sub-entities through one load context, then SetLoaded
 * registers the proposal in the parent's open set. The unload and dispose paths undo that work in
 * a fixed order. Period and timescale edits are checked against resource allocations and tasks
 * before SetPeriod stores them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal :
        NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject,
        IComponentContext,
        IFolderItem,
        ITimescaledConstrainingPeriodProvider,
        IFlexShiftTarget
    {
        #region Properties

        /// <summary>
        /// Public settings like this one go through their property descriptor instead of the data
        /// buffer, so every get and set runs whatever checks and notifications the descriptor
        /// applies.
        /// </summary>
        public bool ApplyResourceAllocations
        {
            get { return Properties.ApplyResourceAllocationsProperty.GetDescriptor().GetValue(this); }
            set { Properties.ApplyResourceAllocationsProperty.GetDescriptor().SetValue(this, value); }
        }

        public bool EnableWorkflow
        {
            get => Properties.EnableWorkflowProperty.GetDescriptor().GetValue(this);
            set => Properties.EnableWorkflowProperty.GetDescriptor().SetValue(this, value);
        }

        public bool EnableWorkflowNotifications
        {
            get => Properties.EnableWorkflowNotificationsProperty.GetDescriptor().GetValue(this);
            set => Properties.EnableWorkflowNotificationsProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Reads the buffer directly and skips the descriptor, so it works for internal callers
        /// that should not trigger descriptor handling.
        /// </summary>
        internal bool ApplyTaskSecurityInternal => dataBuffer.ApplyTaskSecurity;

        public TrackingStatus TrackingStatus
        {
            get { return Properties.TrackingStatusProperty.GetDescriptor().GetValue(this); }
            set { Properties.TrackingStatusProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The rate-card timescale members are aliases for the proposal's own timescaled settings:
        /// public members forward to public ones and internal members to internal ones.
        /// </summary>
        public TimescaleInfo RateCardTimescaleInfo { get { return TimescaleInfo; } }
        internal TimescaleInfo RateCardTimescaleInfoInternal { get { return TimescaleInfoInternal; } }

        public TimeUnit RateCardTimescale { get { return Timescale; } }
        internal TimeUnit RateCardTimescaleInternal { get { return TimescaleInternal; } }

        public PeriodType RateCardPeriodType { get { return TimescaledPeriodType; } }
        internal PeriodType RateCardPeriodTypeInternal { get { return TimescaledPeriodTypeInternal; } }

        public int RateCardPeriodFiscalOffset { get { return TimescaledPeriodFiscalOffset; } }
        internal int RateCardPeriodFiscalOffsetInternal { get { return TimescaledPeriodFiscalOffsetInternal; } }

        /// <summary>
        /// Unlike the neighbouring aliases, this one wraps the read in an accessible scope before
        /// reading the internal period.
        /// </summary>
        public TimePeriod RateCardPeriod
        {
            get
            {
                using (OpenAccessibleScope())
                    return RateCardPeriodInternal;
            }
        }
        internal TimePeriod RateCardPeriodInternal { get { return TimescaledPeriodInternal; } }

        public bool BurdenCapPerHead
        {
            get { return Properties.BurdenCapPerHeadProperty.GetDescriptor().GetValue(this); }
            set { Properties.BurdenCapPerHeadProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// A constant that ignores every proposal setting.
        /// </summary>
        public int BurdenCapFiscalOffset => 0;

        public bool EnableThreePointEstimate
        {
            get { return Properties.EnableThreePointEstimateProperty.GetDescriptor().GetValue(this); }
            set { Properties.EnableThreePointEstimateProperty.GetDescriptor().SetValue(this, value); }
        }

        public double TPEBestCaseFactor
        {
            get { return Properties.TPEBestCaseFactorProperty.GetDescriptor().GetValue(this); }
            set { Properties.TPEBestCaseFactorProperty.GetDescriptor().SetValue(this, value); }
        }

        public double TPEWorstCaseFactor
        {
            get { return Properties.TPEWorstCaseFactorProperty.GetDescriptor().GetValue(this); }
            set { Properties.TPEWorstCaseFactorProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The getter returns null when the data model lacks three-point-estimate rate tables, but
        /// the setter does not check that flag, so a stored value stays hidden until support is
        /// present.
        /// </summary>
        public IResourceRateTable TPEBestCaseDirectRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return null;
                return Properties.TPEBestCaseDirectRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEBestCaseDirectRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// Returns the descriptor's actual (effective) value rather than the stored one. Without
        /// rate-table support it falls back to the proposal's DirectRateTable.
        /// </summary>
        public IResourceRateTable TPEBestCaseActualDirectRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return DirectRateTable;
                return Properties.TPEBestCaseDirectRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }
        /// <summary>
        /// Band tables need both rate-table and rate-band support, and the getter returns null if
        /// either one is missing.
        /// </summary>
        public BandRateTable TPEBestCaseBandRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable || !DataModel.SupportsRateBand) return null;
                return Properties.TPEBestCaseBandRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEBestCaseBandRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// The fallback is ActualBandRateTable, the effective band table, and not the plain stored
        /// property.
        /// </summary>
        public BandRateTable TPEBestCaseActualBandRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable || !DataModel.SupportsRateBand) return ActualBandRateTable;
                return Properties.TPEBestCaseBandRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }

        /// <summary>
        /// Same gating as the direct table; only the rate-table support flag is checked because
        /// burden tables do not depend on rate bands.
        /// </summary>
        public BurdenRateTable TPEBestCaseBurdenRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return null;
                return Properties.TPEBestCaseBurdenRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEBestCaseBurdenRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// Falls back to ActualBurdenRateTable when the data model lacks rate-table support.
        /// </summary>
        public BurdenRateTable TPEBestCaseActualBurdenRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return ActualBurdenRateTable;
                return Properties.TPEBestCaseBurdenRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }

        /// <summary>
        /// The worst-case tables mirror the best-case ones, with the same support checks and
        /// fallbacks, but use the worst-case descriptors.
        /// </summary>
        public IResourceRateTable TPEWorstCaseDirectRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return null;
                return Properties.TPEWorstCaseDirectRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEWorstCaseDirectRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public IResourceRateTable TPEWorstCaseActualDirectRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return DirectRateTable;
                return Properties.TPEWorstCaseDirectRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }
        public BandRateTable TPEWorstCaseBandRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable || !DataModel.SupportsRateBand) return null;
                return Properties.TPEWorstCaseBandRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEWorstCaseBandRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public BandRateTable TPEWorstCaseActualBandRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable || !DataModel.SupportsRateBand) return ActualBandRateTable;
                return Properties.TPEWorstCaseBandRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }

        public BurdenRateTable TPEWorstCaseBurdenRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return null;
                return Properties.TPEWorstCaseBurdenRateTableProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TPEWorstCaseBurdenRateTableProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public BurdenRateTable TPEWorstCaseActualBurdenRateTable
        {
            get
            {
                if (!DataModel.SupportsTPERateTable) return ActualBurdenRateTable;
                return Properties.TPEWorstCaseBurdenRateTableProperty.GetDescriptor().GetActualPropertyValue(this).Value;
            }
        }

        public bool EnableProcessLog
        {
            get { return Properties.EnableProcessLogProperty.GetDescriptor().GetValue(this); }
            set { Properties.EnableProcessLogProperty.GetDescriptor().SetValue(this, value); }
        }

        public bool EnableProcessLogCopy
        {
            get { return Properties.EnableProcessLogCopyProperty.GetDescriptor().GetValue(this); }
            set { Properties.EnableProcessLogCopyProperty.GetDescriptor().SetValue(this, value); }
        }

        public LaborResDisplay LaborResDisplay
        {
            get { return Properties.LaborResDisplayProperty.GetDescriptor().GetValue(this); }
            set { Properties.LaborResDisplayProperty.GetDescriptor().SetValue(this, value); }
        }

        public Curve Curve
        {
            get { return Properties.CurveProperty.GetDescriptor().GetValue(this); }
            set { Properties.CurveProperty.GetDescriptor().SetValue(this, value); }
        }

        public MaterialCostRuleSet MaterialCostRuleSet
        {
            get { return Properties.MaterialCostRuleSetProperty.GetDescriptor().GetValue(this); }
            set { Properties.MaterialCostRuleSetProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Checks accessibility before handing out the phase collection, because the collection is
        /// torn down in the unload and dispose paths.
        /// </summary>
        public PhaseCollection Phases
        {
            get
            {
                EnsureIsAccessible();
                return phases;
            }
        }

        #endregion

        #region Content

        /// <summary>
        /// Content may load when it is locked, when StateIs matches the New and Initializing flags,
        /// or when the proposal is already loaded.
        /// </summary>
        protected override bool CanLoadContentCore()
        {
            return IsContentLocked() ||
                StateIs(StateFlags.New | StateFlags.Initializing) ||
                StateIs(StateFlags.Loaded);
        }

        /// <summary>
        /// Returns at once if already loaded. Otherwise the server open happens first and
        /// openedOnServer is set, so a failure later in this method still releases it through
        /// CloseOnServer.
        /// </summary>
        protected override void OnOpen()
        {
            if (StateIs(StateFlags.Loaded))
                return;

            var content = DataManager.OpenProposal(id);
            openedOnServer = true;

            SetStateFlags(StateFlags.Loading, true);

            var loader = new BOLoadContext();
            try
            {
                // Loaders are only registered here, and none of them is applied until
                // loader.Execute runs.
                loader.Add(SubEntityManager.SummaryFieldDefinition.PrepareLoader(ref content.SummaryFieldDefinitions));
                loader.Add(SubEntityManager.SummaryFieldDefinition.StandardValue.PrepareLoader(ref content.SummaryFieldValues));
                loader.Add(SubEntityManager.SummaryFieldMap.PrepareLoader(content.SummaryFieldMap));
                loader.Add(SubEntityManager.ResourceFieldDefinition.PrepareLoader(ref content.PrpResourceFieldDefinitions));
                loader.Add(SubEntityManager.ResourceFieldDefinition.Value.PrepareLoader(ref content.PrpResourceFieldValues));
                loader.Add(SubEntityManager.ResourceInfoMap.PrepareLoader(content.ResourceInfoMap));
                loader.Add(SubEntityManager.Autogroup.PrepareLoader(ref content.Autogroups));
                loader.Add(subEntityManager.ResourceAllocation.PrepareLoader(ref content.ResourceAllocations));
                loader.Add(subEntityManager.ThreePointEstimate.PrepareLoader(ref content.ThreePointEstimates));
                loader.Add(SubEntityManager.ProductAssignment.PrepareLoader(ref content.ProductAssignments));
                loader.Add(subEntityManager.WorkflowRole.PrepareLoader(ref content.WorkflowRoles));
                loader.Add(subEntityManager.WorkflowRole.User.PrepareLoader(ref content.WorkflowRoleUsers));
                loader.Add(subEntityManager.WorkflowStep.PrepareLoader(ref content.WorkflowSteps));
                loader.Add(subEntityManager.SectionBInfo.PrepareLoader(content.SectionBInfo));
                loader.Add(subEntityManager.SummaryFieldTextInfo.PrepareLoader(content.SummaryFieldTextInfo));

                // The library is opened and master data loaded before the registered sub-entity
                // loaders run.
                OpenLibrary();
                LoadContent(content.MasterData);
                loader.Execute();
            }
            catch
            {
                // Tears down whatever was partly loaded, including the library and the server
                // open, before the exception is rethrown.
                UnloadContentCore();
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the load context is always disposed and the
                // Loading flag never stays set.
                loader.Dispose();
                SetStateFlags(StateFlags.Loading, false);
            }

            // Reached only when loading succeeded, so a failed open never marks the proposal as
            // loaded.
            SetLoaded();
        }

        internal override void EnsureDataIsAvailable(CoreDataFlags dataNeeded)
        {
            // Flags this entity does not support are dropped first, so they cannot reach the base
            // loader; a proposal has no lock data flag, so lock data is never asked for here.
            dataNeeded &= SupportedDataFlags;

            base.EnsureDataIsAvailable(dataNeeded);
        }

        /// <summary>
        /// Marks the proposal loaded, adds it to the parent's open set and gives it a new price
        /// manager. UnloadContentCore reverses each of these steps.
        /// </summary>
        private void SetLoaded()
        {
            SetStateFlags(StateFlags.Loaded, true);

            parentCollection.openSet.Put(this);

            PriceManager = new CallaTiaManager(this);
        }

        /// <summary>
        /// Calls nest through a counter, and only the 0 to 1 step pins. For example, two
        /// SuspendClose calls followed by one ResumeClose leave the count at 1 and the proposal
        /// still pinned; the second ResumeClose brings it to 0 and unpins.
        /// </summary>
        public void SuspendClose()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();

                if (++suspendCloseCount == 1) Pin();
            }
        }

        public void ResumeClose()
        {
            using (this.OpenSynchronizationScope())
            {
                // Rejects a ResumeClose that has no matching SuspendClose, so the counter cannot
                // go below zero.
                EnsureStateCondition(suspendCloseCount > 0);

                if (--suspendCloseCount == 0) Unpin();
            }
        }

        /// <summary>
        /// While any close suspension is active, content is never unloaded, whatever the base class
        /// decides.
        /// </summary>
        internal override bool CanUnloadContent()
        {
            return suspendCloseCount == 0 && base.CanUnloadContent();
        }

        /// <summary>
        /// Does nothing if the proposal is not loaded, and clears the Loaded flag only after
        /// teardown has finished.
        /// </summary>
        internal override void UnloadContent()
        {
            if (!StateIs(StateFlags.Loaded))
                return;

            UnloadContentCore();
            SetStateFlags(StateFlags.Loaded, false);
        }

        /// <summary>
        /// Shared by normal unload and by a failed OnOpen. It leaves the open set first, then
        /// disposes the price manager, phases, base content and sub-entities, and releases the
        /// library and the server open last. dataBuffer is checked for null because this can run on
        /// partly loaded state.
        /// </summary>
        private void UnloadContentCore()
        {
            parentCollection.openSet.Remove(this);
            DisposePriceManager();
            CoreComponent.Dispose(ref phases);
            base.UnloadContent();
            DisposeSubEntities();
            dataBuffer?.UnloadContent();
            PriceManager = null;

            CloseLibrary();
            CloseOnServer();
        }

        /// <summary>
        /// Also disposes both permission views. A global library is only closed here, while a
        /// non-global one is closed and disposed; the field is cleared in both cases. The server
        /// close is left to OnDisposed.
        /// </summary>
        protected override void DisposeChildContent()
        {
            parentCollection.openSet.Remove(this);
            DisposeLockedPermissionInfo();
            DisposePermissionInfo();
            DisposePriceManager();
            CoreComponent.Dispose(ref phases);

            base.DisposeChildContent();

            if (library != null)
            {
                CloseLibrary();

                if (!library.IsGlobal)
                    library.Dispose();

                library = null;
            }

            DisposeSubEntities();
            PriceManager = null;
        }

        /// <summary>
        /// Phases, base content and sub-entities are deleted under one undo context.
        /// subEntityManager can be null here, because DisposeSubEntities clears it.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            CoreComponent.DeleteChildContent(phases, undoContext);
            base.DeleteChildContent(undoContext);

            if (subEntityManager != null)
                subEntityManager.DeleteChildContent(this, undoContext);
        }

        /// <summary>
        /// Clears the field after disposing, so later calls from the unload and dispose paths
        /// return early instead of disposing twice.
        /// </summary>
        private void DisposeSubEntities()
        {
            if (subEntityManager == null)
                return;

            subEntityManager.DisposeChildContent(this);
            subEntityManager.Dispose();
            subEntityManager = null;
        }

        /// <summary>
        /// Read locks and the server open are released before the base class finishes disposal.
        /// </summary>
        protected override void OnDisposed()
        {
            DisposeHelper.Dispose(ref readLocks);

            CloseOnServer();
            base.OnDisposed();
        }

        /// <summary>
        /// The openedOnServer flag makes this a no-op unless an open is outstanding, so calls from
        /// unload, failed open and dispose send CloseProposal once per open.
        /// </summary>
        private void CloseOnServer()
        {
            if (!openedOnServer)
                return;

            // Server errors are swallowed so that teardown can continue, and the flag is cleared
            // whether or not the call succeeded.
            try
            {
                DataManager.CloseProposal(Id);
            }
            catch
            {
            }

            openedOnServer = false;
        }

        /// <summary>
        /// Takes the synchronization scope. The internal variant does not take it, so it suits
        /// callers already inside one.
        /// </summary>
        public void EnsureIsLoaded()
        {
            using (this.OpenSynchronizationScope())
                EnsureIsLoadedInternal();
        }

        internal void EnsureIsLoadedInternal()
        {
            // After the base content loads, each listed collection is loaded right away instead of
            // on first use.
            base.EnsureIsLoaded();

            // Eager loading.
            Tasks.EnsureIsLoaded();
            Materials.EnsureIsLoaded();
            SOW.Elements.EnsureIsLoaded();
            BOE.Elements.EnsureIsLoaded();
            BurdenRateOverrides.EnsureIsLoaded();
            DirectRateOverrides.EnsureIsLoaded();
            BandRateOverrides.EnsureIsLoaded();
            ScheduledRateOverrides.EnsureIsLoaded();
            ExchangeRateOverrides.EnsureIsLoaded();
            TravelRateOverrides.EnsureIsLoaded();
            FactorRateOverrides.EnsureIsLoaded();
            LaborCategories.EnsureIsLoaded();
            RateCardElements.EnsureIsLoaded();
            DOEForm4620Info.EnsureIsLoaded();
            FWPFormInfo.EnsureIsLoaded();
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Created lazily under the synchronization scope after an accessibility check. The same
        /// instance is returned until DisposePermissionInfo runs during DisposeChildContent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalPermissionInfoProposalView PermissionInfo
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return permissionInfo ?? (permissionInfo = new ProposalPermissionInfoProposalView(this));
                }
            }
        }

        private void DisposePermissionInfo()
        {
            if (permissionInfo == null)
                return;

            permissionInfo.Dispose();
            permissionInfo = null;
        }

        /// <summary>
        /// A proposal that belongs to a project is visible exactly when its project is. Otherwise
        /// the current user's own permissions decide.
        /// </summary>
        internal override bool IsViewable()
        {
            // Implicit ownership from the project.
            return IsProjectItem ? ParentProject.IsVisible() : AllowViewInternal();
        }

        /// <summary>
        /// Makes the parent collection recompute whether this proposal is visible to the new
        /// current user.
        /// </summary>
        internal void OnCurrentUserChanged()
        {
            parentCollection.UpdateVisibleState(this);
        }

        /// <summary>
        /// Only changes for the current user on an attached proposal trigger a visibility update,
        /// so permission changes for other users are ignored.
        /// </summary>
        internal void OnPermissionInfoChanged(ProposalPermissionInfo info)
        {
            if (StateIs(StateFlags.Attached) && info.User.IsCurrentUser())
                parentCollection.UpdateVisibleState(this);
        }

        /// <summary>
        /// Public checks take the synchronization scope and check accessibility; the internal ones
        /// go straight to the permission lookup.
        /// </summary>
        public bool AllowView() { return GetCustomPermissions().AllowView(); }
        internal bool AllowViewInternal() { return GetCustomPermissionsInternal().AllowView(); }
        public bool AllowLock() { return GetCustomPermissions().AllowLock(); }
        internal bool AllowLockInternal() { return GetCustomPermissionsInternal().AllowLock(); }

        private ProposalPermissionSet GetCustomPermissions()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                return GetCustomPermissionsInternal();
            }
        }

        /// <summary>
        /// Resolves the effective permission set for this proposal from the current user's proposal
        /// permission info on the parent.
        /// </summary>
        internal ProposalPermissionSet GetCustomPermissionsInternal()
        {
            return Parent.CurrentUser.ProposalPermissionInfo.GetActualPermissions(this);
        }

        #region IAccessTagNode Members

        /// <summary>
        /// Project items pass this check outright, because access is decided at the project level.
        /// </summary>
        protected override bool AllowUserAccess()
        {
            return IsProjectItem || base.AllowUserAccess();
        }

        /// <summary>
        /// For project items the demand is skipped here and made against the project through
        /// DemandParentUserAccessCore.
        /// </summary>
        protected override void DemandUserAccessCore()
        {
            if (!IsProjectItem)
                base.DemandUserAccessCore();
        }

        /// <summary>
        /// Project items send the parent demand to their project instead of to the default parent
        /// chain.
        /// </summary>
        protected override void DemandParentUserAccessCore()
        {
            if (IsProjectItem)
                ParentProject.DemandUserAccessInternal();
            else
                base.DemandParentUserAccessCore();
        }

        #endregion

        /// <summary>
        /// Project items skip the base tag handling, but a non-global library is told about the tag
        /// change for every proposal.
        /// </summary>
        internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
        {
            // Implicit ownership from the project.
            if (!IsProjectItem)
                base.OnCurrentUserAllowedTagsChanging(context);

            if (library != null && !library.IsGlobal)
                library.OnCurrentUserAllowedTagsChanging(context);
        }

        #endregion

        #region Locked Permissions

        /// <summary>
        /// Follows the same lazy, scoped creation as PermissionInfo and is disposed in
        /// DisposeChildContent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LockedProposalPermissionInfoProposalView LockedPermissionInfo
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return lockedPermissionInfo ?? (lockedPermissionInfo = new LockedProposalPermissionInfoProposalView(this));
                }
            }
        }

        private void DisposeLockedPermissionInfo()
        {
            if (lockedPermissionInfo == null)
                return;

            lockedPermissionInfo.Dispose();
            lockedPermissionInfo = null;
        }

        #endregion
        #region Details

        #region Period Properties

        /// <summary>
        /// The start and end checks each build the candidate period by replacing one bound of the
        /// current period, then validate it without storing anything.
        /// </summary>
        private void EnsureCanChangeStartDate(TimeFrame value)
        {
            EnsureCanChangePeriod(dataBuffer.Period.WithStart(value));
        }

        private void EnsureCanChangeEndDate(TimeFrame value)
        {
            EnsureCanChangePeriod(dataBuffer.Period.WithEnd(value));
        }

        /// <summary>
        /// Applies AdjustEnd first, as SetPeriod does, so validation sees the period that would
        /// actually be stored. If the new period includes the old one, nothing can fall outside it
        /// and the check returns at once.
        /// </summary>
        private void EnsureCanChangePeriod(TimePeriod newPeriod)
        {
            newPeriod = AdjustEnd(newPeriod);

            if (newPeriod.Includes(dataBuffer.Period))
                return;

            // A timescaled form of the new period is needed for discrete spreads and for CER base
            // filter bounds.
            var timescaledNewPeriod = ToTimescaledPeriodInternal(newPeriod);

            // Allocation spreads that have a duration must lie inside the new period. Discrete
            // spreads may not have values in periods outside the timescaled period.
            foreach (var allocationItem in ResourceAllocations.items.SelectMany(ra => ra.items.items))
            {
                var spread = allocationItem.DataBuffer.Spread;
                var period = spread.Period;

                if (period.HasDuration && !newPeriod.Includes(period))
                    throw new BOException(this, BOExceptionMessage.Proposal_Period_ResourceAllocationSpread);

                if (spread.Method.IsDiscrete() && spread.HasOutsidePeriods(timescaledNewPeriod))
                    throw new BOException(this, BOExceptionMessage.Proposal_Period_ResourceAllocationDiscrete);
            }

            // For example, if the end is moved earlier while a detail task still ends after the
            // new end, Proposal_Period_Task is thrown. The first violation found aborts the
            // change.
            foreach (var task in Tasks.items)
            {
                if (task.DataBuffer.Type == TaskType.Summary)
                {
                    foreach (var assignment in task.ResourceGroups.items)
                    {
                        var basePeriod = assignment.BaseFilterPeriodInternal;
                        // Read as (has start and start outside) or (has end and end outside), so
                        // an open side of the filter is never checked.
                        if (basePeriod.HasStart && !timescaledNewPeriod.Includes(basePeriod.Start.Value)
                                || basePeriod.HasEnd && !timescaledNewPeriod.Includes(basePeriod.End.Value))
                            throw new BOException(this, BOExceptionMessage.Proposal_Period_SummaryTaskCerBasePeriodFilter);

                        foreach (var item in assignment.DerivativeResources.items)
                        {
                            var spread = item.Spread;
                            // Only non-discrete derivative spreads are checked here, against the
                            // untimescaled period.
                            if (!spread.Method.IsDiscrete() && !newPeriod.Includes(spread.Period))
                                throw new BOException(this, BOExceptionMessage.Proposal_Period_SummaryTaskCerDerivativeResourceSpread);
                        }
                    }
                }
                else if (!newPeriod.Includes(task.DataBuffer.Period))
                    throw new BOException(this, BOExceptionMessage.Proposal_Period_Task);
            }
        }

        private void SetStartDate(TimeFrame value) { SetPeriod(dataBuffer.Period.WithStart(value)); }
        private void SetEndDate(TimeFrame value) { SetPeriod(dataBuffer.Period.WithEnd(value)); }

        /// <summary>
        /// If the adjusted period equals the stored one, nothing is written, invalidated or sent to
        /// phases.
        /// </summary>
        private void SetPeriod(TimePeriod newPeriod)
        {
            newPeriod = AdjustEnd(newPeriod);
            var oldPeriod = dataBuffer.Period;

            if (oldPeriod == newPeriod)
                return;

            dataBuffer.Period = newPeriod;
            // Both bounds are invalidated, because a change from either setter replaces the whole
            // period.
            ValidationManager.Invalidate(PropertyIds.StartDate);
            ValidationManager.Invalidate(PropertyIds.EndDate);

            // Phases receive both the old and the new period so they can respond to the change.
            Phases.OnParentPeriodModified(oldPeriod, newPeriod);
        }

        #endregion

        #region Timescale Properties

        /// <summary>
        /// Each timescale check builds a candidate TimescaleInfo with one field replaced and passes
        /// it to EnsureCanChangeTimescaleInfo.
        /// </summary>
        private void EnsureCanChangeTimescale(PeriodUnit value) { EnsureCanChangeTimescaleInfo(TimescaleInfoInternal.WithPeriodUnit(value)); }
        private void EnsureCanChangeFiscalYearStartMonth(byte value) { EnsureCanChangeTimescaleInfo(TimescaleInfoInternal.WithFiscalYearStartMonth(value)); }
        private void EnsureCanChangeFiscalYearDefinition(FiscalYearDefinition value) { EnsureCanChangeTimescaleInfo(TimescaleInfoInternal.WithFiscalYearDefinition(value)); }
        #endregion

        #endregion
    }
}
