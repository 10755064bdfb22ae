namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;

    /// Defines the <see cref="UpdateTaskCustomFieldRequiredService" />. </summary>
    public sealed class UpdateTaskCustomFieldRequiredService : IUpdateTaskCustomFieldRequiredService
    {
        /// Defines the taskRepository. </summary>
        private readonly ITaskRepository taskRepository;

        /// Defines the verificationService. </summary>
        private readonly IEntityUseVerificationService verificationService;

        /// <summary> Initializes a new instance of the <see cref="UpdateTaskCustomFieldRequiredService"/> class. </summary>
        /// <param name="taskRepository">The taskRepository<see cref="ITaskRepository"/>. </param>
        /// <param name="verificationService">The verificationService<see cref="IEntityUseVerificationService"/>. </param>
        /// <returns> The <see cref="{UpdateTaskCustomFieldRequiredService}"/>. </returns>
        public UpdateTaskCustomFieldRequiredService(ITaskRepository taskRepository, IEntityUseVerificationService verificationService)
        {
            if (taskRepository == null)
                throw new ArgumentNullException(nameof(taskRepository));

            if (verificationService == null)
                throw new ArgumentNullException(nameof(verificationService));

            this.taskRepository = taskRepository;
            this.verificationService = verificationService;
        }

        /// <summary> The UpdateAsync. </summary>
        /// <param name="definition">The definition<see cref="TaskCustomFieldDefinition"/>. </param>
        /// <param name="required">The required<see cref="bool"/>. </param>
        /// <returns> The <see cref="Task"/>. </returns>
        public async Task UpdateAsync(TaskCustomFieldDefinition definition, bool required)
        {
            if (definition is null)
                throw new ArgumentNullException(nameof(definition));

            // Clearing the required flag needs no check; only turning it on must be valid for
            // existing tasks.
            if (required)
            {
                var hasTasks = await this.taskRepository.HasTasksAsync(definition.Proposal);

                if (hasTasks)
                {
                    // A proposal without tasks can make the field required at once; otherwise
                    // every existing task must already have a value for it.
                    var isUsedInAllTasks = await this.verificationService.IsTaskCustomFieldDefinitionUsedInAllTasks(definition);

                    // Marking the field required while some task lacks a value would leave that
                    // task breaking the rule.
                    if (!isUsedInAllTasks)
                        throw new RequiredCustomTaskFieldIsNotAssignedInAllTasksException(definition);
                }
            }

            // Also runs when required is already the current value.
            definition.UpdateRequired(required);
        }
    }
}
