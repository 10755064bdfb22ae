using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    /// <summary>
    /// Represents the Estimator database context.
    /// </summary>
    public abstract class EstimatorDatabaseContext : DbContext, IRepositoryContext
    {
        #region Constructors...

        /// <summary>
        /// Intantializes a new instance of the <see cref="EstimatorDatabaseContext"/> class.
        /// </summary>
        public EstimatorDatabaseContext()
        { }

        /// <summary>
        /// Intantializes a new instance of the <see cref="EstimatorDatabaseContext"/> class.
        /// </summary>
        /// <param name="options">The database context options</param>
        public EstimatorDatabaseContext(DbContextOptions options) : base(options)
        { }

        #endregion

        #region DbSet properties...

        /// <summary>
        /// Proposal set.
        /// </summary>
        public DbSet<ProposalData> ProposalSet { get; set; }

        /// <summary>
        /// Proposal general info set.
        /// </summary>
        public DbSet<ProposalGeneralInfoData> ProposalGeneralInfoSet { get; set; }

        /// <summary>
        /// Proposal travel info set.
        /// </summary>
        public DbSet<ProposalTravelInfoData> ProposalTravelInfoSet { get; set; }

        /// <summary>
        /// Proposal integration info set.
        /// </summary>
        public DbSet<ProposalIntegrationInfoData> ProposalIntegrationInfoSet { get; set; }

        /// <summary>
        /// Proposal notes set.
        /// </summary>
        public DbSet<ProposalNotesData> ProposalNotesSet { get; set; }

        /// <summary>
        /// Proposal text set.
        /// </summary>
        public DbSet<ProposalTextData> ProposalTextSet { get; set; }

        /// <summary>
        /// ProposalBreakdownStructureData set.
        /// </summary>
        public DbSet<ProposalBreakdownStructureData> ProposalBreakdownStructureSet { get; set; }

        /// <summary>
        /// PBSContentData set.
        /// </summary>
        public DbSet<PBSContentData> PBSContentSet { get; set; }

        /// <summary>
        /// PBSAttachmentContentData set.
        /// </summary>
        public DbSet<PBSAttachmentContentData> PBSAttachmentContentSet { get; set; }

        /// <summary>
        /// ProposalAccessSet access set.
        /// </summary>
        public DbSet<ProposalLastAccessData> ProposalLastAccessSet { get; set; }

        /// <summary>
        /// ProposalLastUpdateSet access set.
        /// </summary>
        public DbSet<ProposalLastUpdateData> ProposalLastUpdateSet { get; set; }

        #endregion

        #region Source Data

        #region Support Data Set Properties

        /// <summary>
        /// Accounting calendar library set.
        /// </summary>
        public DbSet<AccountingCalendarLibraryData> AccountingCalendarLibrarySet { get; set; }

        /// <summary>
        /// Curve library set.
        /// </summary>
        public DbSet<CurveLibraryData> CurveLibrarySet { get; set; }

        /// <summary>
        /// Indirect pool library set.
        /// </summary>
        public DbSet<IndirectPoolLibraryData> IndirectPoolLibrarySet { get; set; }

        /// <summary>
        /// Rate band library set.
        /// </summary>
        public DbSet<RateBandLibraryData> RateBandLibrarySet { get; set; }

        /// <summary>
        /// Resource field library set.
        /// </summary>
        public DbSet<ResourceFieldLibraryData> ResourceFieldLibrarySet { get; set; }

        /// <summary>
        /// Resource library set.
        /// </summary>
        public DbSet<ResourceLibraryData> ResourceLibrarySet { get; set; }

        /// <summary>
        /// Travel expense library set.
        /// </summary>
        public DbSet<TravelExpenseDefinitionLibraryData> TravelExpenseLibrarySet { get; set; }

        /// <summary>
        /// Destination library set.
        /// </summary>
        public DbSet<DestinationLibraryData> DestinationLibrarySet { get; set; }

        #endregion

        #region Data Set Properties

        /// <summary>
        /// Accounting calendar set.
        /// </summary>
        public DbSet<AccountingCalendarData> AccountingCalendarSet { get; set; }

        /// <summary>
        /// Curve set.
        /// </summary>
        public DbSet<CurveData> CurveSet { get; set; }

        /// <summary>
        /// Indirect pool set.
        /// </summary>
        public DbSet<IndirectPoolData> IndirectPoolSet { get; set; }

        /// <summary>
        /// Rate band set.
        /// </summary>
        public DbSet<RateBandData> RateBandSet { get; set; }

        /// <summary>
        /// Resource field set.
        /// </summary>
        public DbSet<ResourceFieldData> ResourceFieldSet { get; set; }

        /// <summary>
        /// Resource field value set.
        /// </summary>
        public DbSet<ResourceFieldValueData> ResourceFieldValueSet { get; set; }

        /// <summary>
        /// Resource set.
        /// </summary>
        public DbSet<ResourceData> ResourceSet { get; set; }

        /// <summary>
        /// Travel expense type set.
        /// </summary>
        public DbSet<TravelExpenseDefinitionData> TravelExpenseDefinitionSet { get; set; }

        /// <summary>
        /// Destination set.
        /// </summary>
        public DbSet<DestinationData> DestinationSet { get; set; }

        #endregion

        #region Relation Set Properties

        /// <summary>
        /// Direct rate table set.
        /// </summary>
        public DbSet<DirectRateTableData> DirectRateTableSet { get; set; }

        /// <summary>
        /// Direct rate table element set.
        /// </summary>
        public DbSet<DirectRateTableElementData> DirectRateTableElementSet { get; set; }

        /// <summary>
        /// Default resource field info set.
        /// </summary>
        public DbSet<DefaultResourceFieldInfoData> DefaultResourceFieldInfoSet { get; set; }

        /// <summary>
        /// Indirect rate table set.
        /// </summary>
        public DbSet<IndirectRateTableData> IndirectRateTableSet { get; set; }

        /// <summary>
        /// Indirect rate table element set.
        /// </summary>
        public DbSet<IndirectRateTableElementData> IndirectRateTableElementSet { get; set; }

        /// <summary>
        /// Indirect rate info set.
        /// </summary>
        public DbSet<IndirectRateInfoData> IndirectRateInfoSet { get; set; }

        /// <summary>
        /// Rate band table set.
        /// </summary>
        public DbSet<RateBandTableData> RateBandTableSet { get; set; }

        /// <summary>
        /// Rate band table element set.
        /// </summary>
        public DbSet<RateBandTableElementData> RateBandTableElementSet { get; set; }

        /// <summary>
        /// Travel rate table set.
        /// </summary>
        public DbSet<TravelRateTableData> TravelRateTableSet { get; set; }

        /// <summary>
        /// Travel rate table element set.
        /// </summary>
        public DbSet<TravelRateTableElementData> TravelRateTableElementSet { get; set; }

        /// <summary>
        /// Default travel resource field info set.
        /// </summary>
        public DbSet<DefaultTravelResourceFieldInfoData> DefaultTravelResourceFieldInfoSet { get; set; }

        /// <summary>
        /// Travel rate table element expense set.
        /// </summary>
        public DbSet<TravelRateTableElementExpenseData> TravelRateTableElementExpenseSet { get; set; }

        /// <summary>
        /// Default travel expense resource field info set.
        /// </summary>
        public DbSet<DefaultTravelExpenseResourceFieldInfoData> DefaultTravelExpenseResourceFieldInfoSet { get; set; }

        /// <summary>
        /// Local resource custom fields library set.
        /// </summary>
        public DbSet<LocalResourceCustomFieldData> LocalResourceCustomFieldSet { get; set; }

        /// <summary>
        /// Local resource custom fields library value set.
        /// </summary>
        public DbSet<LocalResourceCustomFieldValueData> LocalResourceCustomFieldValueSet { get; set; }

        #endregion
        #endregion

        #region Estimate Service table sets.
        /// <summary>
        /// Estimate records set.
        /// </summary>
        public DbSet<ResourceEstimateData> ResourceEstimateSet { get; set; }
        #endregion

        #region Alias Service Data Set Properties

        /// <summary>
        /// Alias local resource fields set.
        /// </summary>
        public DbSet<AliasLocalResourceCustomFieldInfoData> AliasLocalResourceCustomFieldInfoSet { get; set; }

        /// <summary>
        /// Alias resource field set.
        /// </summary>
        public DbSet<AliasResourceFieldInfoData> AliasResourceFieldInfoSet { get; set; }

        #endregion

        #region Task and Task Custom Fields Data Set Properties

        #region Task Customer Fields Definition Stuff

        /// <summary>
        /// TaskCustomFieldDefinitionData set.
        /// </summary>
        public DbSet<TaskCustomFieldDefinitionData> TaskCustomFieldDefinitionSet { get; set; }

        /// <summary>
        /// TaskCustomFieldDefinitionListValueData set.
        /// </summary>
        public DbSet<TaskCustomFieldDefinitionListValueData> TaskCustomFieldDefinitionListValueSet { get; set; }

        #endregion

        #region Tasks Stuff

        /// <summary>
        /// Task set.
        /// </summary>
        public DbSet<TaskData> TaskSet { get; set; }

        /// <summary>
        /// TaskContentData set.
        /// </summary>
        public DbSet<TaskContentData> TaskContentSet { get; set; }

        /// <summary>
        /// TaskCustomFieldValueData set.
        /// </summary>
        public DbSet<TaskCustomFieldValueData> TaskCustomFieldValueSet { get; set; }

        /// <summary>
        /// TaskAttachmentContentData set.
        /// </summary>
        public DbSet<TaskAttachmentContentData> TaskAttachmentContentSet { get; set; }

        #endregion

        #endregion

        #region Tenant Data Set Properties

        /// <summary>
        /// Resource alias set.
        /// </summary>
        public DbSet<ResourceAliasData> ResourceAliasSet { get; set; }

        #endregion

        #region Collaboration Set Properties

        /// <summary>
        /// User set.
        /// </summary>
        public DbSet<UserData> UserSet { get; set; }

        /// <summary>
        /// System activity set.
        /// </summary>
        public DbSet<SystemActivityFeedData> SystemActivitySet { get; set; }

        /// <summary>
        /// System comment set.
        /// </summary>
        public DbSet<SystemCommentData> SystemCommentSet { get; set; }

        /// <summary>
        /// System event set.
        /// </summary>
        public DbSet<SystemEventInfoData> SystemEventInfoSet { get; set; }

        /// <summary>
        /// Proposal activity set.
        /// </summary>
        public DbSet<ProposalActivityFeedData> ProposalActivitySet { get; set; }

        /// <summary>
        /// Proposal comment set.
        /// </summary>
        public DbSet<ProposalCommentData> ProposalCommentSet { get; set; }

        /// <summary>
        /// Proposal event set.
        /// </summary>
        public DbSet<ProposalEventInfoData> ProposalEventInfoSet { get; set; }

        /// <summary>
        /// ProposalBreakdownStructureActivityData set.
        /// </summary>
        public DbSet<ProposalBreakdownStructureActivityFeedData> PBSActivitySet { get; set; }

        /// <summary>
        /// ProposalBreakdownStructureCommentData set.
        /// </summary>
        public DbSet<ProposalBreakdownStructureCommentData> PBSCommentSet { get; set; }

        /// <summary>
        /// ProposalBreakdownStructureEventData set.
        /// </summary>
        public DbSet<ProposalBreakdownStructureEventInfoData> PBSEventInfoSet { get; set; }

        /// <summary>
        /// TaskActivityData set.
        /// </summary>
        public DbSet<TaskActivityFeedData> TaskActivitySet { get; set; }

        /// <summary>
        /// TaskCommentData set.
        /// </summary>
        public DbSet<TaskCommentData> TaskCommentSet { get; set; }

        /// <summary>
        /// TaskEventData set.
        /// </summary>
        public DbSet<TaskEventInfoData> TaskEventInfoSet { get; set; }

        /// <summary>
        /// Notification set.
        /// </summary>
        public DbSet<NotificationData> NotificationSet { get; set; }

        #endregion

        #region Import Service Data Set Properties
        /// <summary>
        /// Import report set.
        /// </summary>
        public DbSet<ImportReportData> ImportReportSet { get; set; }
        #endregion

        #region WhatIfs Service

        /// <summary>
        /// Each what-if report is held in this single set; the what-if store group uses it.
        /// </summary>
        public DbSet<WhatIfReportData> WhatIfReportSet { get; set; }

        #endregion

        #region Version Service Data Set Properties
        /// <summary>
        /// Version report set.
        /// </summary>
        public DbSet<VersionData> VersionSet { get; set; }

        /// <summary>
        /// Version sp report set.
        /// </summary>
        public DbSet<VersionSPData> VersionSPSet { get; set; }
        #endregion

        #region Security Role Service
        /// <summary>
        /// Security roles set.
        /// </summary>
        public DbSet<SecurityRoleData> SecurityRoleSet { get; set; }

        /// <summary>
        /// Security permissions set.
        /// </summary>
        public DbSet<SecurityRolePermissionData> SecurityPermissionSet { get; set; }
        #endregion

        #region Travel Service Data Set Properties
        /// <summary>
        /// TravelData set.
        /// </summary>
        public DbSet<TravelData> TravelSet { get; set; }

        /// <summary>
        /// TravelResourceFieldInfoData set.
        /// </summary>
        public DbSet<TravelResourceFieldInfoData> TravelResourceFieldInfoSet { get; set; }

        /// <summary>
        /// TravelLocalResourceCustomFieldInfoData set.
        /// </summary>
        public DbSet<TravelLocalResourceCustomFieldInfoData> TravelLocalResourceCustomFieldInfoDataSet { get; set; }

        /// <summary>
        /// TravelExpenseData set.
        /// </summary>
        public DbSet<TravelExpenseData> TravelExpenseSet { get; set; }

        /// <summary>
        /// TravelExpenseResourceFieldInfoData set.
        /// </summary>
        public DbSet<TravelExpenseResourceFieldInfoData> TravelExpenseResourceFieldInfoSet { get; set; }

        /// <summary>
        /// TravelExpenseLocalResourceCustomFieldInfoData set.
        /// </summary>
        public DbSet<TravelExpenseLocalResourceCustomFieldInfoData> TravelExpenseLocalResourceCustomFieldInfoDataSet { get; set; }

        /// <summary>
        /// TravelEstimateData set.
        /// </summary>
        public DbSet<TravelEstimateData> TravelEstimateSet { get; set; }

        /// <summary>
        /// TravelEstimateExpenseData set.
        /// </summary>
        public DbSet<TravelEstimateExpenseData> TravelEstimateExpenseSet { get; set; }

        /// <summary>
        /// TravelDiscreteValueData set.
        /// </summary>
        public DbSet<TravelDiscreteValueData> TravelDiscreteValueSet { get; set; }
        #endregion

        #region Access Tag Service Data Set Properties
        /// <summary>
        /// Access tags attach to proposals, breakdown structures, tasks and users. Each of those
        /// has its own taggable component set and tag info set.
        /// </summary>
        public DbSet<AccessTagData> AccessTagDataSet { get; set; }
        public DbSet<ProposalTaggableComponentData> ProposalTaggableComponentSet { get; set; }
        public DbSet<ProposalTagInfoData> ProposalTagInfoSet { get; set; }
        public DbSet<PBSTaggableComponentData> PBSTaggableComponentSet { get; set; }
        public DbSet<PBSTagInfoData> PBSTagInfoSet { get; set; }
        public DbSet<TaskTaggableComponentData> TaskTaggableComponentSet { get; set; }
        public DbSet<TaskTagInfoData> TaskTagInfoSet { get; set; }

        /// <summary>
        /// User tagging uses its own taggable and tag info pair, kept apart from the proposal,
        /// breakdown-structure and task pairs above.
        /// </summary>
        public DbSet<UserTaggableData> UserTaggableSet { get; set; }
        public DbSet<UserTagInfoData> UserTagInfoSet { get; set; }
        #endregion

        #region Workflow Service Data Set Properties
        /// <summary>
        /// Workflow definitions, their steps, admins and the users associated with each step.
        /// </summary>
        public DbSet<WorkflowData> WorkflowSet { get; set; }
        public DbSet<WorkflowStepData> WorkflowStepSet { get; set; }
        public DbSet<WorkflowAdminData> WorkflowAdminSet { get; set; }
        public DbSet<WorkflowStepAssociatedUserData> WorkflowStepAssociatedUserSet { get; set; }

        /// <summary>
        /// Per-breakdown-structure step assignments and overrides, with user overrides for those
        /// assignments.
        /// </summary>
        public DbSet<WorkflowStepPBSAssignmentData> WorkflowStepPBSAssignmentSet { get; set; }
        public DbSet<WorkflowStepPBSOverrideData> WorkflowStepPBSOverrideSet { get; set; }
        public DbSet<WorkflowPBSAssociatedUserOverrideData> WorkflowPBSAssociatedUserOverrideSet { get; set; }

        /// <summary>
        /// The task-level counterpart of the breakdown-structure assignment and override sets
        /// above.
        /// </summary>
        public DbSet<WorkflowStepTaskAssignmentData> WorkflowStepTaskAssignmentSet { get; set; }
        public DbSet<WorkflowStepTaskOverrideData> WorkflowStepTaskOverrideSet { get; set; }
        public DbSet<WorkflowTaskAssociatedUserOverrideData> WorkflowTaskAssociatedUserOverrideSet { get; set; }
        #endregion

        #region Lock Service Data Set Properties
        /// <summary>
        /// General entity locks, followed by a lock object set for each lockable kind: breakdown
        /// structure, task, resource alias, resource estimate, travel and travel estimate.
        /// </summary>
        public DbSet<EntityLockData> EntityLockSet { get; set; }
        public DbSet<PBSLockObjectData> PBSLockSet { get; set; }
        public DbSet<TaskLockObjectData> TaskLockSet { get; set; }
        public DbSet<ResourceAliasLockObjectData> ResourceAliasLockSet { get; set; }
        public DbSet<ResourceEstimateLockObjectData> ResourceEstimateLockSet { get; set; }
        public DbSet<TravelLockObjectData> TravelLockSet { get; set; }
        public DbSet<TravelEstimateLockObjectData> TravelEstimateLockSet { get; set; }
        #endregion

        #region Identity Server Data Set Properties
        /// <summary>
        /// Persisted grants are stored in this context alongside the product data.
        /// </summary>
        public DbSet<PersistedGrantData> GrantSet { get; set; }
        #endregion

        #region License Data Set Properties
        /// <summary>
        /// Licensing data: registrations and activations.
        /// </summary>
        public DbSet<RegistrationData> RegistrationSet { get; set; }
        public DbSet<ActivationData> ActivationSet { get; set; }
        #endregion

        #region Company Data Set Properties
        /// <summary>
        /// Company records.
        /// </summary>
        public DbSet<CompanyData> CompanyDataSet { get; set; }
        #endregion

        #region Report Defaults Data Set Properties
        /// <summary>
        /// Defaults that are stored for reports.
        /// </summary>
        public DbSet<ReportDefaultsData> ReportDefaultsSet { get; set; }
        #endregion

        #region Database method overrides.

        /// <summary>
        /// Builds the model creation.
        /// </summary>
        /// <param name="modelBuilder">The model builder.</param>
        /// <exception cref="System.InvalidOperationException">mapping</exception>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base model building runs before the mapping strategy, so the strategy's
            // configuration is applied on top of the defaults.
            base.OnModelCreating(modelBuilder);

            // Add the mappings
            IMappingStrategy mapping = this.GetMapping();
            // A subclass that returns no mapping strategy stops model building with this exception
            // instead of producing an unmapped model.
            if (mapping == null)
                throw new InvalidOperationException("mapping");

            // Configure.
            mapping.Configure(modelBuilder);
        }

        /// <summary>
        /// Saves all changes to database.
        /// </summary>
        /// <returns>The asynchronous response.</returns>
        public virtual async Task<int> SaveAllChangesAsync(CancellationToken cancellationToken = default)
        {
            // Wraps the standard save so that a derived context can add its own behaviour by
            // overriding this method; it returns the number of state entries written.
            return await this.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Discards all changes in the <see cref="EstimatorDatabaseContext"/>; the base implementation does nothing.
        /// </summary>
        public virtual void DiscardAllChanges() { }

        /// <summary>
        /// Returns the database mapping strategy.
        /// </summary>
        /// <returns></returns>
        protected abstract IMappingStrategy GetMapping();

        #endregion
    }
}
