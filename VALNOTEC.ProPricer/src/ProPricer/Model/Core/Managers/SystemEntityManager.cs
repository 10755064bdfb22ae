/*
 * Root manager for the workspace: it owns the system-wide sub-managers and handles external
 * updates to libraries. Initialize registers this manager as the library modification service.
 * Through that service, only updates are accepted; create and delete calls throw
 * NotSupportedException. Each updated record is matched to a loaded library, either the global
 * library or the library of a proposal found with the same id. The record's data is then applied
 * to that library, and the library's child content is refreshed when the data names a copy source.
 * Sub-manager properties hand their backing fields to GetSubManager.
 */
using System ;
using System.Diagnostics ;

using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class SystemEntityManager : BORootManager<Workspace>, IEntityModificationService<Library, LibraryData>, IDataService
    {
        private SystemEntityManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();
            
            // Registered on this root manager itself, so incoming library modifications are routed
            // to the interface members below.
            RegisterModificationService<IEntityModificationService<Library, LibraryData>>(this);
        }

        #region Interface Implementation

        /// <summary>
        /// Libraries cannot be created through this service; any call throws.
        /// </summary>
        void IEntityModificationService<Library, LibraryData>.CreateEntities(DataContainer<DataRecord<LibraryData>> dataSet, DataContainer<EntityId> parentIdSet)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Records whose id matches no loaded library are skipped, so updates for libraries that
        /// are not open have no effect here.
        /// </summary>
        void IEntityModificationService<Library, LibraryData>.UpdateEntities(DataContainer<DataRecord<LibraryData>> dataSet)
        {
            foreach (DataRecord<LibraryData> record in dataSet)
            {
                Library library = FindLibrary(record.Id);
                if (library != null)
                {
                    library.ApplyExternalUpdate(record.Data);
                    // A non-null CopySourceId makes the library's entity manager reload its child
                    // content for this library, after the library's own data has been applied.
                    if (record.Data.CopySourceId != null)
                    {
                        library.LibraryEntityManager.RefreshChildContent(library);
                    }
                }
            }
        }

        /// <summary>
        /// Libraries cannot be deleted through this service; any call throws.
        /// </summary>
        void IEntityModificationService<Library, LibraryData>.DeleteEntities(DataContainer<EntityId> idSet)
        {
            throw new NotSupportedException();
        }

        #endregion
        
        /// <summary>
        /// Resolves an id in two steps: the global library matches first, if it is loaded and its
        /// id is equal; otherwise the id is treated as a proposal id, and that proposal's library
        /// is returned. The result is null when neither step matches.
        /// </summary>
        private Library FindLibrary(EntityId id)
        {
            Library library = Item.GlobalLibrary;
            if (library != null && id == library.Id)
            {
                return library;
            }

            // A null proposal means the id belongs to no loaded proposal, so there is no library
            // to update.
            Proposal proposal = Proposal.FindCore(id);
            if (proposal == null)
            {
                return null;
            }
            return proposal.Library;
        }

        /// <summary>
        /// Backing fields below are passed by reference to GetSubManager, which can store the
        /// sub-manager it returns in them.
        /// </summary>
        private ProjectManager projectManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProjectManager Project
        {
            get { return GetSubManager(ref projectManager); }
        }

        private ArchiveJobLogManager archiveJobLogManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArchiveJobLogManager ArchiveJobLog
        {
            get { return GetSubManager(ref archiveJobLogManager); }
        }

        private CompanyInfoManager companyInfoManager;
        public CompanyInfoManager CompanyInfo
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref companyInfoManager); }
        }

        private DefaultLockedProposalPermissionInfoManager defaultProposalPermissionInfo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DefaultLockedProposalPermissionInfoManager DefaultLockedProposalPermissionInfo
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref defaultProposalPermissionInfo); }
        }

        /// <summary>
        /// This backing field, like the ones for the project and proposal permission managers and
        /// for the proposal manager, is internal rather than private, so other types in the
        /// assembly can reach it directly.
        /// </summary>
        internal LockedProposalPermissionInfoManager lockedProposalPermissionInfoManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LockedProposalPermissionInfoManager LockedProposalPermissionInfo
        {
            get { return GetSubManager(ref lockedProposalPermissionInfoManager); }
        }

        internal ProjectPermissionInfoManager projectPermissionInfoManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProjectPermissionInfoManager ProjectPermissionInfo
        {
            get { return GetSubManager(ref projectPermissionInfoManager); }
        }

        internal ProposalPermissionInfoManager proposalPermissionInfoManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalPermissionInfoManager ProposalPermissionInfo
        {
            get { return GetSubManager(ref proposalPermissionInfoManager); }
        }

        private ProposalDefaultsManager proposalDefaultsManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalDefaultsManager ProposalDefaults
        {
            get { return GetSubManager(ref proposalDefaultsManager); }
        }

        private ProposalSelectionManager proposalSelectionManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProposalSelectionManager ProposalSelection
        {
            get { return GetSubManager(ref proposalSelectionManager); }
        }

        private AccessTagManager accessTagManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AccessTagManager AccessTag
        {
            get { return GetSubManager(ref accessTagManager); }
        }

        private RoleManager roleManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RoleManager Role
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref roleManager); }
        }

        private ReportDefaultsManager reportDefaultsManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ReportDefaultsManager ReportDefaults
        {
            get { return GetSubManager(ref reportDefaultsManager); }
        }

        private ArchiveJobManager archiveJobManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArchiveJobManager ArchiveJob
        {
            get { return GetSubManager(ref archiveJobManager); }
        }

        private UserManager userManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UserManager User
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref userManager); }
        }

        private ReportManager reportManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ReportManager Report
        {
            get { return GetSubManager(ref reportManager); }
        }

        private ResourceSummaryDefinitionManager resourceSummaryDefinitionManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ResourceSummaryDefinitionManager ResourceSummaryDefinition
        {
            get { return GetSubManager(ref resourceSummaryDefinitionManager); }
        }

        /// <summary>
        /// The Proposal property below is the name that FindLibrary's Proposal.FindCore call
        /// resolves to inside this class.
        /// </summary>
        internal ProposalManager proposalManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProposalManager Proposal
        {
            get { return GetSubManager(ref proposalManager); }
        }

        private MaterialCostRuleSetManager materialCostRuleSetManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal MaterialCostRuleSetManager MaterialCostRuleSet
        {
            get { return GetSubManager(ref materialCostRuleSetManager); }
        }

        private CurrencyManager currencyManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CurrencyManager Currency
        {
            [DebuggerStepThrough]
            get { return GetSubManager(ref currencyManager); }
        }

        private SystemSettingsManager systemSettingsManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SystemSettingsManager SystemSettings
        {
            get { return GetSubManager(ref systemSettingsManager); }
        }

        /// <summary>
        /// Вызывается предшественником в начале выполнения метода OnCurrentUserAllowedTagsChanging
        /// для информирования о наступлении указанного события.
        /// </summary>
        /// <param name="context">Контекст операции.</param>
        internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
        {
            // The global library is notified before the base handling runs. Item.GlobalLibrary is
            // dereferenced here without a null check.
            Item.GlobalLibrary.OnCurrentUserAllowedTagsChanging(context);
            base.OnCurrentUserAllowedTagsChanging(context);
        }
    }
}
