/*
 * Registers repository services in a dependency-injection container through a template: a derived
 * class fills in one abstract hook per repository group, and Configure validates its arguments and
 * then runs InitializeRepositories. That method calls every hook in a fixed order against the same
 * IServiceCollection. Partway through, it also maps IRepositoryContext onto the
 * EstimatorDatabaseContext registration, so the AddRepositoryContext hook has to register that
 * context type.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    public abstract class EntityFrameworkConfiguration
    {
        /// <summary>
        /// Hooks receive only the service collection, not the connection string, so any connection
        /// a registration needs must come from the derived class itself.
        /// </summary>
        protected abstract void AddProposalRepositories(IServiceCollection services);

        protected abstract void AddSourceDataRepositories(IServiceCollection services);

        protected abstract void AddTaskCustomFieldRepositories(IServiceCollection services);

        protected abstract void AddLocalResourceCustomFieldRepositories(IServiceCollection services);

        protected abstract void AddPBSRepositories(IServiceCollection services);

        protected abstract void AddPBSBOERepositories(IServiceCollection services);

        protected abstract void AddPBSSOWRepositories(IServiceCollection services);

        protected abstract void AddPBSBOEAttachmentRepositories(IServiceCollection services);

        protected abstract void AddPBSSOWAttachmentRepositories(IServiceCollection services);

        protected abstract void AddTaskRepositories(IServiceCollection services);

        protected abstract void AddTaskBOERepositories(IServiceCollection services);

        protected abstract void AddTaskSOWRepositories(IServiceCollection services);

        protected abstract void AddTaskBOEAttachmentRepositories(IServiceCollection services);

        protected abstract void AddTaskSOWAttachmentRepositories(IServiceCollection services);

        protected abstract void AddAliasRepositories(IServiceCollection services);

        protected abstract void AddTravelRepositories(IServiceCollection services);

        protected abstract void AddEstimateRepositories(IServiceCollection services);

        protected abstract void AddCollaborationRepositories(IServiceCollection services);

        protected abstract void AddSystemRepositories(IServiceCollection services);

        protected abstract void AddImportRepositories(IServiceCollection services);

        protected abstract void AddWhatIfsRepositories(IServiceCollection services);

        protected abstract void AddSystemSettingsRepositories(IServiceCollection services);

        protected abstract void AddAccessTagRepositories(IServiceCollection services);

        /// <summary>
        /// Expected to register EstimatorDatabaseContext, because the IRepositoryContext mapping
        /// added right after this call resolves through that type.
        /// </summary>
        protected abstract void AddRepositoryContext(IServiceCollection services);

        protected abstract void AddLockRepositories(IServiceCollection services);

        protected abstract void AddWorkflowRepositories(IServiceCollection services);

        /// <summary>
        /// Calling this again runs every hook again on the same collection.
        /// </summary>
        public void Configure(IServiceCollection services, string connection)
        {
            // Check parameters.
            if (services == null)
                throw new ArgumentNullException("services");
            // Both null and empty connections raise ArgumentNullException; the value is only
            // checked here and is not handed to InitializeRepositories.
            if (string.IsNullOrEmpty(connection))
                throw new ArgumentNullException("connection");

            // Add database Repository dependencies  
            this.InitializeRepositories(services);
        }

        /// <summary>
        /// Virtual, so a derived class can reorder or extend registration; an override that does
        /// not call the base also drops the IRepositoryContext mapping.
        /// </summary>
        protected virtual void InitializeRepositories(IServiceCollection services)
        {
            this.AddProposalRepositories(services);
            this.AddSourceDataRepositories(services);
            this.AddTaskCustomFieldRepositories(services);
            this.AddLocalResourceCustomFieldRepositories(services);
            this.AddPBSRepositories(services);
            this.AddPBSBOERepositories(services);
            this.AddPBSSOWRepositories(services);
            this.AddPBSBOEAttachmentRepositories(services);
            this.AddPBSSOWAttachmentRepositories(services);
            this.AddTaskRepositories(services);
            this.AddTaskBOERepositories(services);
            this.AddTaskSOWRepositories(services);
            this.AddTaskBOEAttachmentRepositories(services);
            this.AddTaskSOWAttachmentRepositories(services);
            this.AddAliasRepositories(services);
            this.AddTravelRepositories(services);
            this.AddEstimateRepositories(services);
            this.AddCollaborationRepositories(services);
            this.AddSystemRepositories(services);
            this.AddImportRepositories(services);
            this.AddWhatIfsRepositories(services);
            this.AddRepositoryContext(services);
            // Transient factory: each IRepositoryContext request resolves EstimatorDatabaseContext
            // from the provider, so both service types share whatever instance that registration's
            // lifetime yields, for example one per scope if it was added as scoped. If nothing
            // registered EstimatorDatabaseContext, GetRequiredService throws when
            // IRepositoryContext is first resolved, not when this line runs.
            services.AddTransient<SharedKernel.IRepositoryContext>(s => s.GetRequiredService<EstimatorDatabaseContext>());
            this.AddSystemSettingsRepositories(services);
            this.AddAccessTagRepositories(services);
            this.AddLockRepositories(services);
            // Workflow registrations are added last, after every other hook's entries in the
            // collection.
            this.AddWorkflowRepositories(services);
        }
    }
}
