/*
 * Fills a dependency-injection service collection with the Entity Framework implementations of the
 * domain's repository and service interfaces. Every registration is transient, so each resolution
 * yields a new instance. Each overridden method covers one area and only adds registrations; none
 * reads configuration or resolves anything while registering. Simple repositories map an interface
 * straight to a class. Editable aggregates use a factory instead: when the interface is resolved,
 * it takes the EstimatorDatabaseContext from the resolving provider and builds a fresh repository.
 * It wraps that repository in a workflow associated-user layer, wraps the result in a lock or
 * access-tag edit manager, and returns a root edit manager around both as the interface's
 * implementation.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    /// <summary>
    /// Default Entity Framework layer configuration, used when running full application stacks
    /// </summary>
    public abstract class DefaultEntityFrameworkConfiguration : EntityFrameworkConfiguration
    {        
        #region Protected Interface

        /// <summary>
        /// Registers components used in consuming Proposal
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddProposalRepositories(IServiceCollection services)
        {
            // The container constructs these plain mappings itself, so every constructor parameter
            // of each class must be resolvable from the same collection; otherwise resolution
            // fails when the interface is first requested.
            services.AddTransient<IProposalRepository, ProposalRepository>();
            services.AddTransient<IProposalGeneralInfoRepository, ProposalGeneralInfoRepository>();
            // The mapping goes by type alone, so a request for IProposalIntegrationInfoRepository
            // receives a ProposalExternalInfoRepository.
            services.AddTransient<IProposalIntegrationInfoRepository, ProposalExternalInfoRepository>();
            services.AddTransient<IProposalTravelInfoRepository, ProposalTravelInfoRepository>();
            services.AddTransient<IProposalNotesRepository, ProposalNotesRepository>();
            services.AddTransient<IProposalTextRepository, ProposalTextRepository>();
            services.AddTransient<IProposalTemplateRepository, ProposalTemplateRepository>();
            // The domain's checks against stored proposal data.
            services.AddTransient<Domain.ProposalManagement.Services.IEnsureProposalIsUnlockedVerificationService, Services.EnsureProposalIsUnlockedVerificationService>();
            services.AddTransient<Domain.ProposalManagement.Services.IEntityUseVerificationService, Services.EntityUseVerificationService>();
            services.AddTransient<Domain.ProposalManagement.Services.ITextLinkTypeVerificationService, Services.TextLinkTypeVerificationService>();
            // Task, estimate and travel estimate constraint changes each have their own interface
            // and class, so each can be resolved and replaced on its own.
            services.AddTransient<Domain.ProposalManagement.Services.ITaskConstraintChangePersistenceService, Services.TaskConstraintChangePersistenceService>();
            services.AddTransient<Domain.ProposalManagement.Services.IEstimateConstraintChangePersistenceService, Services.EstimateConstraintChangePersistenceService>();
            services.AddTransient<Domain.ProposalManagement.Services.ITravelEstimateConstraintChangePersistenceService, Services.TravelEstimateConstraintChangePersistenceService>();
        }

        /// <summary>
        /// Registers components used in consuming Source Data
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddSourceDataRepositories(IServiceCollection services)
        {
            // Source-data libraries and rate tables get no edit-manager chain; each resolution
            // returns a bare repository built by the container.
            services.AddTransient<IAccountingCalendarLibraryRepository, AccountingCalendarLibraryRepository>();
            services.AddTransient<ICurveLibraryRepository, CurveLibraryRepository>();
            services.AddTransient<IDestinationLibraryRepository, DestinationLibraryRepository>();
            services.AddTransient<IIndirectPoolLibraryRepository, IndirectPoolLibraryRepository>();
            services.AddTransient<IRateBandLibraryRepository, RateBandLibraryRepository>();
            services.AddTransient<IResourceFieldLibraryRepository, ResourceFieldLibraryRepository>();
            services.AddTransient<IResourceLibraryRepository, ResourceLibraryRepository>();
            services.AddTransient<ITravelExpenseLibraryRepository, TravelExpenseLibraryRepository>();
            services.AddTransient<IDirectRateTableRepository, DirectRateTableRepository>();
            services.AddTransient<ITravelRateTableRepository, TravelRateTableRepository>();
        }

        /// <summary>
        /// Registers components used to store Task Custom Fields 
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskCustomFieldRepositories(IServiceCollection services)
        {
            // If ITaskCustomFieldDefinitionRepository is registered again later in the same
            // collection, a single-service resolution returns that later registration instead of
            // this one.
            services.AddTransient<ITaskCustomFieldDefinitionRepository, TaskCustomFieldRepository>();
        }

        /// <summary>
        /// Registers components used to store LocalResource Custom Fields 
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddLocalResourceCustomFieldRepositories(IServiceCollection services)
        {
            // Like the task custom fields, this is one plain mapping with no workflow or lock
            // layer.
            services.AddTransient<ILocalResourceCustomFieldRepository, LocalResourceCustomFieldRepository>();
        }

        /// <summary>
        /// Registers Proposal Breakdown Structure repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddPBSRepositories(IServiceCollection services)
        {
            // The factory overload is used because the returned object needs a hand-built chain
            // rather than plain constructor injection. It runs on every resolution, so resolving
            // IProposalBreakdownStructureRepository twice creates two
            // ProposalBreakdownStructureRepository objects and two PBSRootEditManager objects.
            services.AddTransient<IProposalBreakdownStructureRepository, PBSRootEditManager>(p =>
            {
                // p is the provider doing the resolution, so inside a scope it is that scope's
                // provider, and the context's lifetime comes from its own registration rather than
                // this transient one; GetService returns null instead of throwing when no context
                // is registered.
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                // The EF repository is the innermost object and the only one in the chain that is
                // handed the database context directly.
                IProposalBreakdownStructureRepository repository = 
                    new ProposalBreakdownStructureRepository(dbContext);
                // Reassigning the same interface-typed variable works because the workflow
                // associated-user layer implements IProposalBreakdownStructureRepository itself;
                // it receives the provider and the inner repository.
                repository = new WorkflowProposalBreakdownStructureAssociatedUserEditManager(p, repository);
                // From here the chain is held only as IEditManager, which is what the root edit
                // manager accepts; the lock layer receives the workflow layer, not the raw
                // repository, so swapping these steps would change which object wraps which.
                IEditManager editManager = new PBSLockEditManager(p, repository);

                // The root edit manager is the outermost object and the one returned, so it is
                // what every consumer of IProposalBreakdownStructureRepository receives; its type
                // matches the second type argument of AddTransient.
                return new PBSRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Proposal Breakdown Structure BOE repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddPBSBOERepositories(IServiceCollection services)
        {
            // Same four-step build as the breakdown-structure factory: the EF repository, then the
            // workflow associated-user layer, then the BOE lock edit manager, with the BOE root
            // edit manager returned.
            services.AddTransient<IPBSBOERepository, PBSBOERootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IPBSBOERepository repository = new PBSBOERepository(dbContext);
                repository = new WorkflowPBSBOEAssociatedUserEditManager(p, repository);
                IEditManager editManager = new PBSBOELockEditManager(p, repository);

                return new PBSBOERootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Proposal Breakdown Structure Statement of Work repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddPBSSOWRepositories(IServiceCollection services)
        {
            // Same build order, using the statement-of-work repository with its own workflow, lock
            // and root edit managers.
            services.AddTransient<IPBSSOWRepository, PBSSOWRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IPBSSOWRepository repository = new PBSSOWRepository(dbContext);
                repository = new WorkflowPBSSOWAssociatedUserEditManager(p, repository);
                IEditManager editManager = new PBSSOWLockEditManager(p, repository);

                return new PBSSOWRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Proposal Breakdown Structure BOE Attachment repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddPBSBOEAttachmentRepositories(IServiceCollection services)
        {
            // BOE attachments get a chain separate from the BOE one, so resolving
            // IPBSBOEAttachmentRepository performs its own context lookup and builds its own
            // wrapper objects.
            services.AddTransient<IPBSBOEAttachmentRepository, PBSBOEAttachmentRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IPBSBOEAttachmentRepository repository = 
                    new PBSBOEAttachmentRepository(dbContext);
                repository = new WorkflowPBSBOEAttachmentAssociatedUserEditManager(p, repository);
                IEditManager editManager = new PBSBOEAttachmentLockEditManager(p, repository);

                return new PBSBOEAttachmentRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Proposal Breakdown Structure Statement of Work Attachment repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddPBSSOWAttachmentRepositories(IServiceCollection services)
        {
            // Same chain shape for statement-of-work attachments; each factory looks up the
            // context independently of the others.
            services.AddTransient<IPBSSOWAttachmentRepository, PBSSOWAttachmentRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IPBSSOWAttachmentRepository repository = 
                    new PBSSOWAttachmentRepository(dbContext);
                repository = new WorkflowPBSSOWAttachmentAssociatedUserEditManager(p, repository);
                IEditManager editManager = new PBSSOWAttachmentLockEditManager(p, repository);

                return new PBSSOWAttachmentRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Task repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskRepositories(IServiceCollection services)
        {
            // Task repositories follow the same layering as the breakdown-structure ones:
            // TaskRepository, then the workflow associated-user layer, then TaskLockEditManager,
            // with TaskRootEditManager returned.
            services.AddTransient<ITaskRepository, TaskRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITaskRepository repository = 
                    new TaskRepository(dbContext);
                repository = new WorkflowTaskAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TaskLockEditManager(p, repository);

                return new TaskRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Task BOE repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskBOERepositories(IServiceCollection services)
        {
            // Same build order for task BOE, each step wrapping the object built before it.
            services.AddTransient<ITaskBOERepository, TaskBOERootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITaskBOERepository repository = new TaskBOERepository(dbContext);
                repository = new WorkflowTaskBOEAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TaskBOELockEditManager(p, repository);

                return new TaskBOERootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Task Statement of Work repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskSOWRepositories(IServiceCollection services)
        {
            // Same build order for task statements of work.
            services.AddTransient<ITaskSOWRepository, TaskSOWRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITaskSOWRepository repository = new TaskSOWRepository(dbContext);
                repository = new WorkflowTaskSOWAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TaskSOWLockEditManager(p, repository);

                return new TaskSOWRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Task BOE Attachment repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskBOEAttachmentRepositories(IServiceCollection services)
        {
            // Same build order for task BOE attachments, separate from the task BOE chain.
            services.AddTransient<ITaskBOEAttachmentRepository, TaskBOEAttachmentRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITaskBOEAttachmentRepository repository = 
                    new TaskBOEAttachmentRepository(dbContext);
                repository = new WorkflowTaskBOEAttachmentAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TaskBOEAttachmentLockEditManager(p, repository);

                return new TaskBOEAttachmentRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Task Statement of Work Attachment repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTaskSOWAttachmentRepositories(IServiceCollection services)
        {
            // Same build order for task statement-of-work attachments.
            services.AddTransient<ITaskSOWAttachmentRepository, TaskSOWAttachmentRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITaskSOWAttachmentRepository repository = 
                    new TaskSOWAttachmentRepository(dbContext);
                repository = new WorkflowTaskSOWAttachmentAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TaskSOWAttachmentLockEditManager(p, repository);

                return new TaskSOWAttachmentRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers aliaser components.
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddAliasRepositories(IServiceCollection services)
        {
            // Resource aliases use the same chain shape, with ResourceAliasLockEditManager as the
            // lock layer and ResourceAliasRootEditManager returned.
            services.AddTransient<IResourceAliasRepository, ResourceAliasRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IResourceAliasRepository repository = 
                    new ResourceAliasRepository(dbContext);
                repository = new WorkflowResourceAliasAssociatedUserEditManager(p, repository);
                IEditManager editManager = new ResourceAliasLockEditManager(p, repository);

                return new ResourceAliasRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers Trip repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddTravelRepositories(IServiceCollection services)
        {
            // In the travel chain the lock layer is TripLockEditManager; it still wraps the
            // workflow travel layer and is wrapped by TravelRootEditManager.
            services.AddTransient<ITravelRepository, TravelRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITravelRepository repository = new TravelRepository(dbContext);
                repository = new WorkflowTravelAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TripLockEditManager(p, repository);

                return new TravelRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Registers repositories
        /// </summary>
        /// <param name="services">Configuration interface for dependency injection</param>
        protected override void AddEstimateRepositories(IServiceCollection services)
        {
            // This method registers two independent chains, so resolving one interface never
            // builds the other.
            services.AddTransient<IResourceEstimateRepository, ResourceEstimateRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IResourceEstimateRepository repository = 
                    new ResourceEstimateRepository(dbContext);
                repository = new WorkflowResourceEstimateAssociatedUserEditManager(p, repository);
                IEditManager editManager = new ResourceEstimateLockEditManager(p, repository);

                return new ResourceEstimateRootEditManager(p, editManager);
            });
            // The travel estimate chain mirrors the resource estimate one, with its own context
            // lookup and its own wrappers.
            services.AddTransient<ITravelEstimateRepository, TravelEstimateRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ITravelEstimateRepository repository = new TravelEstimateRepository(dbContext);
                repository = new WorkflowTravelEstimateAssociatedUserEditManager(p, repository);
                IEditManager editManager = new TravelEstimateLockEditManager(p, repository);

                return new TravelEstimateRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Collaboration repositories are plain mappings with no edit-manager chain. They cover
        /// activities, comments and event info at system, proposal, breakdown-structure and task
        /// level, plus notifications.
        /// </summary>
        protected override void AddCollaborationRepositories(IServiceCollection services)
        {
            services.AddTransient<ISystemActivityRepository, SystemActivityRepository>();
            services.AddTransient<ISystemCommentRepository, SystemCommentRepository>();
            services.AddTransient<ISystemEventInfoRepository, SystemEventInfoRepository>();
            services.AddTransient<IProposalActivityRepository, ProposalActivityRepository>();
            services.AddTransient<IProposalCommentRepository, ProposalCommentRepository>();
            services.AddTransient<IProposalEventInfoRepository, ProposalEventInfoRepository>();
            services.AddTransient<IProposalBreakdownStructureActivityRepository, ProposalBreakdownStructureActivityRepository>();
            services.AddTransient<IProposalBreakdownStructureEventInfoRepository, ProposalBreakdownStructureEventInfoRepository>();
            services.AddTransient<IProposalBreakdownStructureCommentRepository, ProposalBreakdownStructureCommentRepository>();
            services.AddTransient<ITaskActivityRepository, TaskActivityRepository>();
            services.AddTransient<ITaskEventInfoRepository, TaskEventInfoRepository>();
            services.AddTransient<ITaskCommentRepository, TaskCommentRepository>();
            // Notifications share this method with the collaboration records but have a single
            // repository rather than one per level.
            services.AddTransient<INotificationRepository, NotificationRepository>();
        }

        /// <summary>
        /// Users and security roles are plain mappings, so no workflow or lock layer applies when
        /// they are resolved.
        /// </summary>
        protected override void AddSystemRepositories(IServiceCollection services)
        {
            services.AddTransient<IUserRepository, UserRepository>();
            services.AddTransient<ISecurityRoleRepository, SecurityRoleRepository>();
        }

        /// <summary>
        /// Import reports are one plain mapping.
        /// </summary>
        protected override void AddImportRepositories(IServiceCollection services)
        {
            services.AddTransient<IImportReportRepository, ImportReportRepository>();
        }

        /// <summary>
        /// What-if reports are one plain mapping.
        /// </summary>
        protected override void AddWhatIfsRepositories(IServiceCollection services)
        {
            services.AddTransient<IWhatIfReportRepository, WhatIfReportRepository>();
        }

        /// <summary>
        /// Company and report defaults are plain mappings without any edit-manager layer.
        /// </summary>
        protected override void AddSystemSettingsRepositories(IServiceCollection services)
        {
            services.AddTransient<ICompanyDefaultsRepository, CompanyDefaultsRepository>();
            services.AddTransient<IReportDefaultsRepository, ReportDefaultsRepository>();
        }

        /// <summary>
        /// Access tags, taggable components and taggable users are plain mappings.
        /// </summary>
        protected override void AddAccessTagRepositories(IServiceCollection services)
        {
            services.AddTransient<IAccessTagRepository, AccessTagRepository>();
            services.AddTransient<ITaggableComponentRepository, TaggableComponentRepository>();
            services.AddTransient<ITaggableUserRepository, TaggableUserRepository>();
            // A service from the WhatIfs domain namespace is added here alongside the tag
            // repositories; consumers resolve it by its interface no matter which method
            // registered it.
            services.AddTransient<Domain.WhatIfs.Services.IGetTaskFilterByUserTagsService, Services.GetTaskFilterByUserTagsService>();
        }

        protected override void AddLockRepositories(IServiceCollection services)
        {
            // The lock services find what a lock covers from the stored data.
            services.AddTransient<Domain.Lock.Services.IResolveLocksToPromoteService, Services.Lock.ResolveLocksToPromoteService>();
            services.AddTransient<Domain.Lock.Services.IResolveRelatedPBSAggregatesService, Services.Lock.ResolveRelatedPBSAggregatesService>();
            services.AddTransient<Domain.Lock.Services.IResolveRelatedTaskAggregatesService, Services.Lock.ResolveRelatedTaskAggregatesService>();
            // The lock repository's chain differs in its middle layer: after the workflow
            // associated-user layer it uses EntityLockAccessTagEditManager rather than a lock edit
            // manager.
            services.AddTransient<ILockRepository, EntityLockRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                ILockRepository repository = 
                    new LockRepository(dbContext);
                repository = new WorkflowLockAssociatedUserEditManager(p, repository);
                IEditManager editManager = new EntityLockAccessTagEditManager(p, repository);
                
                // Consumers of ILockRepository receive this root edit manager, so lock storage is
                // reached through the same kind of outermost layer as the other aggregates.
                return new EntityLockRootEditManager(p, editManager);
            });
        }

        /// <summary>
        /// Workflows, steps, step assignments and associated-user edit manager records are plain
        /// mappings; only step overrides get an edit-manager chain.
        /// </summary>
        protected override void AddWorkflowRepositories(IServiceCollection services)
        {
            services.AddTransient<IWorkflowRepository, WorkflowRepository>();
            services.AddTransient<IWorkflowStepRepository, WorkflowStepRepository>();
            services.AddTransient<IWorkflowStepAssignmentRepository, WorkflowStepAssignmentRepository>();
            services.AddTransient<IWorkflowAssociatedUserEditManagerRepository, WorkflowAssociatedUserEditManagerRepository>();
            // Step overrides are the only workflow data built through a factory, and a new chain
            // is built on each resolution.
            services.AddTransient<IWorkflowStepOverrideRepository, WorkflowStepOverrideRootEditManager>(p =>
            {
                EstimatorDatabaseContext dbContext = p.GetService<EstimatorDatabaseContext>();
                IWorkflowStepOverrideRepository repository = 
                    new WorkflowStepOverrideRepository(dbContext);
                // The associated-user layer here is WorkflowStepOverrideAssociatedUserEditManager,
                // and the lock layer that follows receives it as its inner object.
                repository = new WorkflowStepOverrideAssociatedUserEditManager(p, repository);
                IEditManager editManager = new WorkflowStepOverrideLockEditManager(p, repository);
                
                // WorkflowStepOverrideRootEditManager is returned as the
                // IWorkflowStepOverrideRepository implementation, holding the lock layer and,
                // through it, the workflow layer and the EF repository.
                return new WorkflowStepOverrideRootEditManager(p, editManager);
            });
        }

        #endregion
    }
}
