/*
 * Deletes a single task custom field definition after checking that it may be removed. A required
 * definition used in any task raises CustomTaskFieldRequiredIsUsedException. Any other definition
 * is passed to the static TaskCustomFieldDefinition.Delete together with the caller's onDelete
 * callback.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DeleteTaskCustomFieldService : IDeleteTaskCustomFieldService
    {
        private readonly IEntityUseVerificationService verificationService;

        public DeleteTaskCustomFieldService(IEntityUseVerificationService verificationService)
        {
            this.verificationService = verificationService ?? throw new ArgumentNullException(nameof(verificationService));
        }

        public async System.Threading.Tasks.Task DeleteAsync(TaskCustomFieldDefinition definition, Action<TaskCustomFieldDefinition> onDelete)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (onDelete == null)
            {
                throw new ArgumentNullException(nameof(onDelete));
            }

            // Unlike the batch services, this method throws when a deletion is blocked instead of
            // reporting it. Definitions that are not required skip the use check.
            if (definition.Required && await verificationService.IsTaskCustomFieldDefinitionUsedInAnyTask(definition))
            {
                throw new CustomTaskFieldRequiredIsUsedException(definition);
            }

            TaskCustomFieldDefinition.Delete(definition, onDelete);
        }
    }
}
