/*
 * Represents a pricing library, either the workspace-wide global one (no parent proposal) or one
 * owned by a proposal, and exposes its many sub-entity collections. Every collection getter goes
 * through a shared LibraryEntityManager, which DisposeSubEntities tears down and resets. The
 * constructors fetch LibraryData, either through PullContent or from the global library's export.
 * UpdateContent copies that data into the data buffer, and PushContent writes the buffer back out.
 * Currency and EnableMaterialMultiCurrency are read and written only through nested property
 * descriptors, whose validation can query the server. For proposal libraries, the openedOnServer
 * flag pairs the open command sent by OnOpen with the close command sent by CloseOnServer.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General.Rules;

using ServerCommand = VALNOTEC.ProPricer.Data.Core.ServerCommand;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Points the descriptor lookup at the nested Descriptor class, which resolves the Currency and
    /// EnableMaterialMultiCurrency property ids to their shared descriptors and hands every other
    /// id to the base class.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class Library:
        BusinessEntity<LibraryData, LibraryDataBuffer, BOEditContext<LibraryDataBuffer>>,
        IComponentContext, INotifyChanged
    {
        /// <summary>
        /// The validation rules are static and shared by every library, and GetValidationRules
        /// returns this same array. The single rule makes Currency required, which matches
        /// CurrencyProperty.CoreIsRequired returning true.
        /// </summary>
        private static readonly BOValidationRule[] rules =
            new BOValidationRule[]
            {
                new BORequiredPropertyRule(Properties.CurrencyProperty.GetDescriptor())
            };

        internal CerTableCollection cerTables;
        internal TravelExpenseDefinitionCollection travelExpenses;
        internal ResourceSetTableCollection resourceSetTables;
        internal WorkScheduleLibrary workSchedules;
        internal WorkScheduleTableCollection workScheduleTables;
        internal FolderCollection folders;
        internal EscalationRateTableCollection escalationRateTables;
        internal FactorLibrary factors;
        internal MaterialSelectionCollection materialSelections;
        internal TravelRateTableCollection travelRateTables;
        internal AccountingCalendarLibrary accountingCalendars;
        internal AlgorithmCollection algorithms;
        internal AssetTableCollection assetTables;
        internal BandRateTableCollection bandRateTables;
        internal BurdenPoolLibrary burdenPools;
        internal BurdenRateTableCollection burdenRateTables;
        internal ResourceRateTableCollection resourceRateTables;
        internal CurveLibrary curves;
        internal ExchangeRateTableCollection exchangeRateTables;
        internal FactorRateTableCollection factorRateTables;
        internal MaterialLibraryCollection materialLibraries;
        internal MaterialCostSourceFieldDefinitionCollection materialCostSourceFieldDefinitions;
        internal MaterialFieldDefinitionCollection materialFieldDefinitions;
        internal ProductCollection products;
        internal ScheduledRateTableCollection scheduledRateTables;
        internal SOWTextTemplateLibrary sOWTextTemplates;
        internal BOETextTemplateLibrary bOETextTemplates;
        internal ResourceGroupLibrary resourceGroups;

        /// <summary>
        /// Set by both constructors; for a proposal library it is taken from the proposal's own
        /// workspace.
        /// </summary>
        private Workspace parentWorkspace;
        /// <summary>
        /// Null for the global library, and that null is what IsGlobal, GetLogLocation, PullContent
        /// and GetStateFlags test to tell the two kinds apart.
        /// </summary>
        private Proposal parentProposal;
        /// <summary>
        /// Backing store for SubEntityManager; it is passed by reference to BORootManager and set
        /// back to null by DisposeSubEntities.
        /// </summary>
        internal LibraryEntityManager subEntityManager;
        /// <summary>
        /// Set by OnOpen after the open command succeeds and cleared by CloseOnServer, so each open
        /// is followed by at most one close.
        /// </summary>
        private Boolean openedOnServer = false;

        // Resource
        internal ResourceSetLibrary resouceSets;
        internal RateBandLibrary rateBands;
        internal ResourceLibrary resources;
        internal ResourceClassLibrary resourceClasses;
        internal ResourceFieldDefinitionCollection resourceFieldDefinitions;
        internal SmallBusinessCodeLibrary smallBusinessCodes;
        internal TitleTableCollection titleTables;
        internal TravelLibrary travels;
        internal VendorFieldDefinitionCollection vendorFieldDefinitions;
        
        /// <summary>
        /// Gets the collection of Cer Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public CerTableCollection CerTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                // Like every collection getter here, this one builds nothing itself: it asks the
                // matching member of SubEntityManager to resolve the collection for this library,
                // so all collections share one manager's lifetime.
                return SubEntityManager.CerTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of TravelExpenseDefinitions that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TravelExpenseDefinitionCollection TravelExpenseDefinitions {
            get {
                return SubEntityManager.TravelExpenseDefinition.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Resource Set Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceSetTableCollection ResourceSetTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.ResourceSetTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of WorkSchedules that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public WorkScheduleLibrary WorkSchedules {
            get {
                return SubEntityManager.WorkSchedule.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Work Schedule Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public WorkScheduleTableCollection WorkScheduleTables {
            get {
                return SubEntityManager.WorkScheduleTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Folders that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FolderCollection Folders {
            get {
                return SubEntityManager.Folder.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Escalation Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EscalationRateTableCollection EscalationRateTables {
            get {
                return SubEntityManager.EscalationRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Factors that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FactorLibrary Factors {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.Factor.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Material Selections that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MaterialSelectionCollection MaterialSelections {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.MaterialSelection.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Travel Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TravelRateTableCollection TravelRateTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.TravelRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Accounting Calendars that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AccountingCalendarLibrary AccountingCalendars {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.AccountingCalendar.ResolveCollection(this);
            }
        }


        /// <summary>
        /// Gets the collection of algorithms that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AlgorithmCollection Algorithms {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.Algorithm.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Asset Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AssetTableCollection AssetTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.AssetTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Band Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BandRateTableCollection BandRateTables {
            get {
                return SubEntityManager.BandRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of BurdenPools that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BurdenPoolLibrary BurdenPools {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.BurdenPool.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Burden Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BurdenRateTableCollection BurdenRateTables {
            get {
                return SubEntityManager.BurdenRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Resource Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceRateTableCollection ResourceRateTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.ResourceRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Curves that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public CurveLibrary Curves {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.Curve.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Exchange Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExchangeRateTableCollection ExchangeRateTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.ExchangeRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Factor Rate Tables that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FactorRateTableCollection FactorRateTables {
            get {
                return SubEntityManager.FactorRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Material Libraries that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MaterialLibraryCollection MaterialLibraries {
            get {
                return SubEntityManager.MaterialLibrary.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Material MaterialCostSourceFieldDefinitions that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MaterialCostSourceFieldDefinitionCollection MaterialCostSourceFieldDefinitions {
            get {
                return SubEntityManager.MaterialCostSourceFieldDefinition.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Material MaterialFieldDefinitions that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MaterialFieldDefinitionCollection MaterialFieldDefinitions {
            get {
                return SubEntityManager.MaterialFieldDefinition.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of products that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ProductCollection Products {
            get {
                return SubEntityManager.Product.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Scheduled Rate Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ScheduledRateTableCollection ScheduledRateTables {
            get {
                return SubEntityManager.ScheduledRateTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Scope of Work Text Templates that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SOWTextTemplateLibrary SOWTextTemplates {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.SOWTextTemplate.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of BOE Text Templates that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BOETextTemplateLibrary BOETextTemplates {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.BOETextTemplate.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Resource Groups that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceGroupLibrary ResourceGroups {
            get {
                return SubEntityManager.ResourceGroup.ResolveCollection(this);
            }
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal LibraryEntityManager SubEntityManager {
            get {
                // Hands the backing field to BORootManager by reference, so the manager ends up
                // stored in subEntityManager. After DisposeSubEntities has nulled the field, the
                // next collection access goes through GetManager again.
                return BORootManager<Library>.GetManager(ref subEntityManager, this);
            }
        }

        protected override PermissionSet GetPermissionsCore()
        {
            // The same Component permission set applies whether the library is global or belongs
            // to a proposal.
            return PermissionSet.Component;
        }
        
        /// <summary>
        /// Builds the global library. The parents are set before PullContent runs because
        /// PullContent checks parentProposal; here it is null, so data comes straight from
        /// DataManager.
        /// </summary>
        internal Library(Workspace owner):
            base()
        {
            this.parentWorkspace = owner;
            this.parentProposal = null;
            // Every global library object uses the fixed DataConstants.GlobalLibraryId, not an id
            // of its own.
            this.id = DataConstants.GlobalLibraryId;

            this.OnPreInitialize();
            LibraryData data = PullContent(CoreDataFlags.Master);
            // Initialization has to finish before the object is flagged Attached.
            this.Initialize(data);

            this.SetStateFlags(StateFlags.Attached, true);
        }
        
        /// <summary>
        /// Builds a proposal's library. Its id is the proposal's Id, so the lock key and the server
        /// open and close commands all use the proposal's id.
        /// </summary>
        internal Library(Proposal owner):
            base()
        {
            this.parentWorkspace = owner.ParentWorkspace;
            this.parentProposal = owner;
            this.id = owner.Id;

            this.OnPreInitialize();

            LibraryData data;
            // While the proposal is locking or is not persistent, the content is copied from the
            // global library's export rather than pulled by id. A new proposal library therefore
            // starts with the global currency and multi-currency setting.
            if (owner.StateIs(StateFlags.Locking) || !owner.IsPersistent())
            {
                // use global library data
                data = parentWorkspace.GlobalLibrary.ExportContent();
            }
            else
            {
                // load current library data
                data = PullContent(CoreDataFlags.Master);
            }

            Initialize(data);

            // The library's own Persistent bit is cleared; when it is the proposal's current
            // library, GetStateFlags takes the proposal's Persistent state instead.
            this.SetStateFlags(StateFlags.Persistent, false);
            this.SetStateFlags(StateFlags.Attached, true);
        }

        public static new BODescriptor GetDescriptor() => BODescriptor.GetDescriptor<Library>();
        protected override BODescriptor GetComponentDescriptor() => GetDescriptor();

        #region IComponentContext Members

        /// <summary>
        /// A library is never an item of a collection, so this and GetParentCollection both return
        /// null.
        /// </summary>
        public Null ParentCollection => null;

        protected override CoreCollection GetParentCollection() => null;

        internal Workspace ParentEntity => parentWorkspace;

        /// <summary>
        /// The proposal counts as the parent when there is one; otherwise the parent is the
        /// workspace.
        /// </summary>
        protected override CoreObject GetParentObject() => (CoreObject)parentProposal ?? parentWorkspace;

        #endregion

        /// <summary>
        /// The update command is keyed by Id, which for a proposal library is the proposal's id.
        /// </summary>
        internal override Modification GetUpdateCommand(LibraryData data) =>
            Modification.UpdateEntity<Library, LibraryData>(Id, data);

        /// <summary>
        /// For a proposal library and a Master request, it first asks the proposal collection's
        /// manager for already-held library data. It falls back to DataManager when that lookup
        /// returns null, when other flags are requested, or for the global library.
        /// </summary>
        protected override LibraryData PullContent(CoreDataFlags flags)
        {
            if (parentProposal != null && flags == CoreDataFlags.Master)
            {
                LibraryData data = parentProposal.ParentCollection.Manager.GetLibraryData(id);
                if (data != null) return data;
            }

            return DataManager.GetEntityData<Library, LibraryData>(Id, flags);
        }

        #region IComponentContext Members

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Workspace IComponentContext.Workspace => parentWorkspace;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Library IComponentContext.Library => this;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Proposal IComponentContext.Proposal => parentProposal;

        /// <summary>
        /// A library never sits under a project, so the Project context is always null.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Project IComponentContext.Project => null;

        #endregion

        protected override Boolean IsLockable() => true;
        /// <summary>
        /// The lock key combines the Library type with id, so a proposal library and its proposal
        /// can share an id value while their keys still differ by type.
        /// </summary>
        protected override LockKey GetLockKey() => LockKey.Create<Library>(id);

        /// <summary>
        /// Adds proposal-derived state bits on top of the base result. A library that is not the
        /// proposal's current Library reports New whenever New is requested. Otherwise the New,
        /// Persistent and Deleted bits are answered by the proposal. For example, a request for
        /// Persistent|Attached on the current library masks down to Persistent, and the proposal's
        /// Persistent bit is ORed into the base result.
        /// </summary>
        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            StateFlags result = base.GetStateFlags(flags);

            if (parentProposal != null)
            {
                // if the library is not that of the parent
                if (parentProposal.Library != this)
                {
                    // it is still considered new until it is persisted
                    result |= flags & StateFlags.New;
                }
                else
                {
                    // Only these three bits are delegated, and other requested bits come from the
                    // base call alone. Because the result is combined with OR, the proposal can
                    // add bits but never clear ones that the base already set.
                    StateFlags parentFlags = flags &
                        (StateFlags.New | StateFlags.Persistent | StateFlags.Deleted);

                    // The proposal is consulted only when the masked flags differ from
                    // StateFlags.Uninitialized.
                    if (parentFlags != StateFlags.Uninitialized)
                    {
                        result |= parentProposal.GetStateFlags(parentFlags);
                    }
                }
            }

            return result;
        }

        internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
        {
            // The null-conditional call forwards the change only to an existing manager and does
            // not create one just to notify it.
            subEntityManager?.OnCurrentUserAllowedTagsChanging(context);
        }

        /// <summary>
        /// Sends the open command only for a persistent proposal library that has not been opened
        /// yet. The global library and unsaved proposal libraries never open on the server.
        /// </summary>
        protected override void OnOpen()
        {
            if (!IsGlobal && IsPersistent() && !openedOnServer)
            {
                DataManager.ExecuteServerCommand(new ServerCommand.OpenProposalLibrary(Id));
                // The flag is set only after the command returns, so a throwing command leaves it
                // false and a later OnOpen tries again.
                openedOnServer = true;
            }

            base.OnOpen();
        }

        protected override void OnPinned()
        {
            // since a collection library has no content, we don't
            // do anything when it gets pinned
        }

        protected override void OnUnpinned()
        {
            // Unlike pinning, unpinning hands control back to ManageContent.
            ManageContent();
        }

        /// <summary>
        /// The global library can always load content; a proposal library can do so only while its
        /// content is locked.
        /// </summary>
        protected override Boolean CanLoadContentCore() => IsGlobal || IsContentLocked();

        protected override void OnInitializeNew()
        {

        }

        /// <summary>
        /// Maps the stored currency id to a Currency object from the workspace's currency list;
        /// ImportContentCore also relies on this method.
        /// </summary>
        protected override void UpdateContent(LibraryData source)
        {
            dataBuffer.Currency = ParentWorkspace.Currencies.Resolve(source.CurrencyId);
            dataBuffer.EnableMaterialMultiCurrency = source.EnableMaterialMultiCurrency;
        }

        /// <summary>
        /// The reverse of UpdateContent: it stores the currency's Id, not the object, next to the
        /// multi-currency flag.
        /// </summary>
        protected override void PushContent(LibraryData target)
        {
            target.CurrencyId = dataBuffer.Currency.Id;
            target.EnableMaterialMultiCurrency = dataBuffer.EnableMaterialMultiCurrency;
        }

        /// <summary>
        /// For proposal libraries, the sub-entities are disposed and the server library is closed
        /// before the base unload runs. The global library keeps its sub-entities when it is
        /// unloaded.
        /// </summary>
        internal override void UnloadContent()
        {
            if (!IsGlobal)
            {
                DisposeSubEntities();

                // NOTE: since OnDisposed will not be called until the GC
                // clears this entity, we tell the server to close this library
                // as soon as possible. This also handles the case when a user
                // explicitly unloads a cell reference that points to this
                // cell's library, from those that have pinned it
                CloseOnServer();
            }

            base.UnloadContent();
        }

        protected sealed override void OnDispose()
        {
            // The sub-entities are released before the base disposal runs.
            DisposeSubEntities();
            base.OnDispose();
        }

        /// <summary>
        /// Can be called repeatedly: the null check makes later calls do nothing. Child content is
        /// disposed before the manager itself, and then the field is cleared.
        /// </summary>
        private void DisposeSubEntities()
        {
            if (subEntityManager == null) return;

            subEntityManager.DisposeChildContent(this);
            subEntityManager.Dispose();
            subEntityManager = null;
        }

        protected sealed override void OnDisposed()
        {
            // CloseOnServer does nothing unless the library is still open, so closing here after
            // UnloadContent has already closed it sends no second command.
            this.CloseOnServer();
            base.OnDisposed();
        }
        
        /// <summary>
        /// Two buffers count as equal when they hold the same currency by reference equality and
        /// the same multi-currency flag.
        /// </summary>
        private static Boolean DataEquals(LibraryDataBuffer x, LibraryDataBuffer y) => 
            x.Currency == y.Currency && x.EnableMaterialMultiCurrency == y.EnableMaterialMultiCurrency;

        /// <summary>
        /// Recomputed against the original buffer each time instead of set when a value is edited.
        /// For example, changing currency A to B sets the Master flag, and changing it back to A
        /// clears it again.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !DataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            base.OnChanged();

            // Subscribers are notified only after the base change handling has finished.
            if (Changed != null) this.Changed.SafeInvoke(this);
        }

        protected override void OnSave(Transaction transaction)
        {
            // The currency conversion runs before the base save, while the edit context still
            // holds the original currency for comparison.
            UpdateCurrencyValues();
            base.OnSave(transaction);
        }

        /// <summary>
        /// Does nothing for a new library or when the currency object is unchanged. Otherwise it
        /// passes the old and new currency to LibraryCurrencyChangeOperation.Process.
        /// </summary>
        private void UpdateCurrencyValues()
        {
            // update is unnecessary in new libraries
            if (this.IsNew()) return;

            // check if the library currency has changed
            Currency originalCurrency = this.editContext.OriginalDataBuffer.Currency;
            // The comparison below is by reference, so it relies on currencies being resolved to
            // shared objects, as UpdateContent does through the workspace's list.
            Currency newCurrency = this.dataBuffer.Currency;

            if (newCurrency == originalCurrency) return;

            // apply the change
            Operations.LibraryCurrencyChangeOperation.Process(this, originalCurrency, newCurrency);
        }

        /// <summary>
        /// Returns the shared static array, so every library is checked against the same
        /// required-currency rule.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() => rules;

        /// <summary>
        /// Global simply means there is no owning proposal; the global-library constructor always
        /// leaves parentProposal null.
        /// </summary>
        public Boolean IsGlobal => parentProposal == null;

        public Currency Currency
        {
            // Goes through the descriptor rather than the buffer, so reads follow the same path as
            // every other property access.
            get { return Properties.CurrencyProperty.GetDescriptor().GetValue(this); }

            // Setting through the descriptor runs EnsureValidValue, which may throw
            // ObjectUsedException after a server usage check.
            set { Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); }
        }

        public Boolean EnableMaterialMultiCurrency
        {
            // Reads go through the shared descriptor, which takes the value from the data buffer.
            get { return Properties.EnableMaterialMultiCurrencyProperty.GetDescriptor().GetValue(this); }

            // Setting to false triggers a server check in EnsureValidValue and can throw an
            // invalid-value exception.
            set { Properties.EnableMaterialMultiCurrencyProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Sends the close command only when OnOpen actually opened the library.
        /// </summary>
        private void CloseOnServer()
        {
            if (!openedOnServer) return;

            try
            {
                // Any exception from the close command is ignored, and the flag is cleared
                // afterwards either way, so disposal and unload carry on and later calls do
                // nothing.
                DataManager.ExecuteServerCommand(new ServerCommand.CloseProposalLibrary(Id));
            }
            catch { }

            openedOnServer = false;
        }

        protected override void ImportContentCore(LibraryData data, CoreDataFlags excludeFlags)
        {
            // Import reuses UpdateContent, so both fields are copied whatever excludeFlags holds.
            UpdateContent(data);
        }

        internal void PushCreateCommand(Transaction transaction, DateTime creationDate)
        {
            // The creation date is converted to UTC, and the content is exported at the moment the
            // command is pushed, so edits made after this push are not included in the create
            // command.
            transaction.Push(new Modification.CreateProposalLibrary(Id, creationDate.ToUniversalTime(),
                ExportContent()), this);
        }
        
        private protected override LogLocation GetLogLocation(BODataBuffer source)
        {
            // Changes to the global library are not logged; changes to a proposal library are
            // logged against that proposal.
            if (parentProposal == null) return LogLocation.None;

            return new LogLocation(parentProposal, null);
        }

        /// <summary>
        /// Gets the collection of ResourceSets that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceSetLibrary ResourceSets {
            get {
                // Resolved through SubEntityManager like the other collections, so it is released
                // together with them when the manager is disposed.
                return SubEntityManager.ResourceSet.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of RateBands that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RateBandLibrary RateBands {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.RateBand.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Resources that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceLibrary Resources {
            get {
                return SubEntityManager.Resource.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Resource Classes that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceClassLibrary ResourceClasses {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.ResourceClass.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of ResourceFieldDefinitions that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceFieldDefinitionCollection ResourceFieldDefinitions {
            get {
                return SubEntityManager.ResourceFieldDefinition.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of SmallBusinessCodes that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SmallBusinessCodeLibrary SmallBusinessCodes {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.SmallBusinessCode.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Title Tables that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TitleTableCollection TitleTables {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.TitleTable.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of Travels that belong to the component.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TravelLibrary Travels {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return SubEntityManager.Travel.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Gets the collection of VendorFieldDefinitions that belong to the library.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public VendorFieldDefinitionCollection VendorFieldDefinitions {
            get {
                return SubEntityManager.VendorFieldDefinition.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Used through the BODescriptorType attribute on Library to turn property ids into the two
        /// nested descriptors.
        /// </summary>
        internal sealed class Descriptor: BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Each id check returns the shared instance of the matching descriptor instead of
                // creating a new one.
                if (propertyId == PropertyIds.Currency)
                {
                    return Library.Properties.CurrencyProperty.GetDescriptor();
                }
                
                if (propertyId == PropertyIds.EnableMaterialMultiCurrency)
                {
                    return Library.Properties.EnableMaterialMultiCurrencyProperty.GetDescriptor();
                }
                
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// The constructor is internal, so this abstract class can be derived only inside this
        /// assembly; it serves mainly as a container for the nested descriptors.
        /// </summary>
        public new abstract class Properties : BusinessObject.Properties
        {
            internal Properties()
            {

            }

            /// <summary>
            /// Represents the metadata and accessor methods of Currency property in the Library object model.
            /// </summary>
            public sealed class CurrencyProperty : BOCurrencyPropertyDescriptorBase<Library>
            {
                /// <summary>
                /// Loads usage information synchronously and throws ObjectUsedException, which
                /// carries that information, when the server reports the currency switch as blocked
                /// by usage.
                /// </summary>
                internal static void EnsureCanSwitchToCurrency(Library component, Currency value)
                {
                    // The UsageInfo constructor already runs the server query, so IsUsed is ready
                    // to read right after construction.
                    UsageInfo usageInfo = new UsageInfo(component, value);
                    if (usageInfo.IsUsed) throw new ObjectUsedException(usageInfo);
                }

                /// <summary>
                /// Couples the library's current currency, which is passed to the base class, with
                /// the candidate currency that is sent to the server.
                /// </summary>
                private sealed class UsageInfo : ServerObjectUsageInfo
                {
                    private Library library;
                    private Currency newCurrency;

                    public UsageInfo(Library library, Currency currency) :
                        base(library.Currency, null)
                    {
                        this.library = library;
                        this.newCurrency = currency;
                        // Loading happens in the constructor, so the server command from
                        // GetCommand runs before the constructor returns.
                        this.LoadSynchronized();
                    }

                    internal override ServerCommand.ObjectUsageFunction GetCommand()
                    {
                        // Sends both the library id and the target currency id, so the server can
                        // judge the switch for this particular library.
                        return new ServerCommand.Library_CurrencyUsageInfo(
                            library.Id, newCurrency.Id);
                    }
                }

                /// <summary>
                /// A single descriptor instance is shared by all libraries; GetDescriptor always
                /// returns it.
                /// </summary>
                private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

                [System.Diagnostics.DebuggerStepThrough()]
                public static CurrencyProperty GetDescriptor()
                {
                    return CurrencyProperty.sharedDescriptor; 
                }

                private CurrencyProperty() : base(null)
                {
                }

                /// <summary>
                /// Always required, whatever the context, which matches the static validation rule
                /// on Library.
                /// </summary>
                protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context) => true;

                /// <summary>
                /// Reads the buffer directly and skips the validation that the setter path runs.
                /// </summary>
                protected sealed override BOPropertyValue<Currency> CoreGetValue(Library component) => component.dataBuffer.Currency;

                /// <summary>
                /// The base checks run first, and then the server usage check; either step can
                /// throw before CoreSetValue changes the buffer.
                /// </summary>
                protected override void EnsureValidValue(Library component, BOPropertyValue<Currency> value)
                {
                    base.EnsureValidValue(component, value);
                    EnsureCanSwitchToCurrency(component, value.Value);
                }

                /// <summary>
                /// Writes only the buffer; modification tracking later compares it with the
                /// original buffer through DataEquals.
                /// </summary>
                protected sealed override void CoreSetValue(Library component, BOPropertyValue<Currency> value) =>
                    component.dataBuffer.Currency = value.Value;
            }

            /// <summary>
            /// Represents the metadata and accessor methods of EnableMaterialMultiCurrency property in the Library object model.
            /// </summary>
            public sealed class EnableMaterialMultiCurrencyProperty : BOBooleanPropertyDescriptor<Library>
            {
                /// <summary>
                /// A single descriptor instance is shared by all libraries; GetDescriptor always
                /// returns it.
                /// </summary>
                private static readonly EnableMaterialMultiCurrencyProperty sharedDescriptor = new EnableMaterialMultiCurrencyProperty();

                [System.Diagnostics.DebuggerStepThrough()]
                public static EnableMaterialMultiCurrencyProperty GetDescriptor()
                {
                    return EnableMaterialMultiCurrencyProperty.sharedDescriptor; 
                }

                /// <summary>
                /// Registered under PropertyIds.EnableMaterialMultiCurrency, which is the same id
                /// the Descriptor checks.
                /// </summary>
                private EnableMaterialMultiCurrencyProperty() : base(PropertyIds.EnableMaterialMultiCurrency)
                {
                }

                protected sealed override BOPropertyValue<Boolean> CoreGetValue(Library component) => 
                    component.dataBuffer.EnableMaterialMultiCurrency;

                /// <summary>
                /// Writes only the buffer; modification tracking later compares it with the
                /// original buffer through DataEquals.
                /// </summary>
                protected sealed override void CoreSetValue(Library component, BOPropertyValue<Boolean> value) => 
                    component.dataBuffer.EnableMaterialMultiCurrency = value.Value;

                /// <summary>
                /// Turning the option on passes once the base checks succeed. Turning it off needs
                /// the server to confirm through CanDisableMaterialMultiCurrency, and otherwise it
                /// throws an invalid-value exception with the multi-currency message.
                /// </summary>
                protected override void EnsureValidValue(Library component, BOPropertyValue<Boolean> value)
                {
                    base.EnsureValidValue(component, value);

                    if (value.Value) return;
                    // The server result is cast to Boolean, so a reply of another type fails the
                    // cast instead of being treated as false.
                    if ((Boolean)component.DataManager.ExecuteServerCommand(new ServerCommand.CanDisableMaterialMultiCurrency(
                        component.Id))) return;

                    throw BOPropertyExceptions.InvalidValue(component, this, value.Value, 
                        BOPropertyExceptionMessage.CannotDisableMultiCurrency_Material, false);
                }
            }
        }
    }
}
