namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;

    /// Defines the <see cref="UpdateTaskCustomFieldDataTypeService" />. </summary>
    public sealed class UpdateTaskCustomFieldDataTypeService : IUpdateTaskCustomFieldDataTypeService
    {
        /// Defines the taskRepository. </summary>
        private readonly ITaskRepository taskRepository;

        /// Defines the verificationService. </summary>
        private readonly IEntityUseVerificationService verificationService;

        /// <summary> Initializes a new instance of the <see cref="UpdateTaskCustomFieldDataTypeService"/> class. </summary>
        /// <param name="taskRepository">The taskRepository<see cref="ITaskRepository"/>. </param>
        /// <param name="verificationService">The verificationService<see cref="IEntityUseVerificationService"/>. </param>
        /// <returns> The <see cref="{UpdateTaskCustomFieldDataTypeService}"/>. </returns>
        public UpdateTaskCustomFieldDataTypeService(ITaskRepository taskRepository, IEntityUseVerificationService verificationService)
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
        /// <param name="dataType">The dataType<see cref="TaskCustomFieldDataType"/>. </param>
        /// <returns> The <see cref="Task"/>. </returns>
        public async Task UpdateAsync(TaskCustomFieldDefinition definition, TaskCustomFieldDataType dataType)
        {
            if (definition is null)
                throw new ArgumentNullException(nameof(definition));

            // Only a change away from Text is guarded; changing to the same type, or
            // from any other type, is applied without checks.
            if (definition.DataType != dataType && definition.DataType == TaskCustomFieldDataType.Text)
            {
                // The task existence check comes first, so the use check runs only for proposals
                // that have tasks.
                var hasTasks = await this.taskRepository.HasTasksAsync(definition.Proposal);

                if (hasTasks)
                {
                    var isUsed = await this.verificationService.IsTaskCustomFieldDefinitionUsedInAnyTask(definition);

                    // Converting multi-line text that tasks already hold could lose or break their
                    // content, so a field in use keeps its type.
                    if (isUsed)
                        throw new CustomTaskFieldRequiredIsUsedException(definition);
                }
            }

            // Reached when no guard threw, including when dataType equals the current type.
            definition.UpdateDataType(dataType);
        }
    }
}
