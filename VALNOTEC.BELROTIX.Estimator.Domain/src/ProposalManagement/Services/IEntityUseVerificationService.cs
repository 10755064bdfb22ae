/*
 * Declares asynchronous yes or no queries on whether task custom field definitions and values, or
 * local resource custom fields and values, are in use by tasks or aliases.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IEntityUseVerificationService
    {
        Task<bool> IsTaskCustomFieldDefinitionUsedInAnyTask(TaskCustomFieldDefinition definition);

        /// <summary>
        /// Differs from the query above only in asking about all tasks rather than any task.
        /// </summary>
        Task<bool> IsTaskCustomFieldDefinitionUsedInAllTasks(TaskCustomFieldDefinition definition);

        /// <summary>
        /// Value queries take the owning definition as well as the value, so the value is checked
        /// in the context of that definition.
        /// </summary>
        Task<bool> IsTaskCustomFieldValueUsedInAnyTask(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value);

        Task<bool> IsLocalResourceCustomFieldDefinitionUsedInAnyAlias(LocalResourceCustomField definition);

        Task<bool> IsLocalResourceCustomFieldValueUsedInAnyAlias(LocalResourceCustomField definition, LocalResourceCustomFieldValue value);
    }
}
