namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Task = System.Threading.Tasks.Task;

    /// Defines the <see cref="DeleteTaskCustomFieldValueService" />. </summary>
    public sealed class DeleteTaskCustomFieldValueService : IDeleteTaskCustomFieldValueService
    {
        /// Defines the verificationService. </summary>
        private readonly IEntityUseVerificationService verificationService;

        /// <summary> Initializes a new instance of the <see cref="DeleteTaskCustomFieldValueService"/> class. </summary>
        /// <param name="verificationService">The verificationService<see cref="IEntityUseVerificationService"/>. </param>
        /// <returns> The <see cref="{DeleteTaskCustomFieldValueService}"/>. </returns>
        public DeleteTaskCustomFieldValueService(IEntityUseVerificationService verificationService)
        {
            if (verificationService == null)
                throw new ArgumentNullException(nameof(verificationService));

            this.verificationService = verificationService;
        }

        /// <summary> Delete the custom field task value. </summary>
        /// <param name="definition">The custom field definition.</param>
        /// <param name="valueId">The value identifier.</param>
        /// <returns> Return a task.</returns>
        public async Task DeleteValueAsync(TaskCustomFieldDefinition definition, EntityId valueId)
        {
            if (definition is null)
                throw new ArgumentNullException(nameof(definition));

            if (valueId is null)
                throw new ArgumentNullException(nameof(valueId));

            // A value id not found in the definition is treated as already deleted, so repeated
            // calls return without error.
            var value = definition.FindValue(valueId);
            if (value is null)
                return;

            // The use check runs only for required fields; values of an optional field can be
            // removed even while tasks still reference them.
            var required = definition.Required;
            if (required)
                required = await verificationService.IsTaskCustomFieldValueUsedInAnyTask(definition, value);

            // A required field whose value is still assigned to any task cannot lose that value,
            // because those tasks would be left without a valid required entry.
            if (required)
                throw new CustomTaskFieldRequiredValueIsUsedException(value);

            // The value is removed first and then passed to OnDeleteValue, using the instance
            // captured before removal.
            definition.DeleteValue(valueId);
            definition.OnDeleteValue(value);
        }

        /// <summary> the CanDeleteFieldValue </summary>
        /// <param name="definition">The definition<see cref="TaskCustomFieldDefinition"/>. </param>
        /// <param name="value">The value<see cref="TaskCustomFieldDefinitionListValue"/>. </param>
        /// <returns> The <see cref="Task{bool}"/>. </returns>
        private async Task<bool> CanDeleteFieldValue(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            var result = value != null;

            if (result)
                result = !definition.Required || !await this.verificationService.IsTaskCustomFieldValueUsedInAnyTask(definition, value);

            return result;
        }
    }
}
