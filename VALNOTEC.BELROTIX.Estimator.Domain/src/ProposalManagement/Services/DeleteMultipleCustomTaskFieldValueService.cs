/*
 * Removes list values from a custom field definition held in memory and reports each requested id
 * as deleted, failed or not found. Values are found with FindValue on the given definition and
 * removed with DeleteValue. Nothing in this class saves the definition. CanDeleteFieldValueAsync
 * allows a deletion when the definition is not required, or when no task uses the value.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DeleteMultipleCustomTaskFieldValueService : IDeleteMultipleCustomTaskFieldValueService
    {
        private readonly IEntityUseVerificationService verificationService;

        public DeleteMultipleCustomTaskFieldValueService(IEntityUseVerificationService verificationService)
        {
            this.verificationService = verificationService ?? throw new ArgumentNullException(nameof(verificationService));
        }

        public async Task<BatchDomainResult> DeleteAsync(TaskCustomFieldDefinition definition, EntityId[] values)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var successList = new List<DomainSuccessResult>();
            var failedList = new List<DomainFailResult>();
            var notFoundList = new List<DomainNotFoundResult>();

            foreach (var id in values)
            {
                TaskCustomFieldDefinitionListValue value = definition.FindValue(id);
                // An id with no matching value goes to NotFound, and the verification service is
                // not called for it.
                if (value == null)
                {
                    notFoundList.Add(new DomainNotFoundResult(id));
                    continue;
                }

                try
                {
                    // A value that is still in use ends up as a failure with a fixed message
                    // rather than as an exception.
                    if (await CanDeleteFieldValueAsync(definition, value))
                    {
                        definition.DeleteValue(id);

                        // The success result holds the removed value object together with its
                        // definition.
                        successList.Add(new DomainSuccessResult(definition, value));
                        continue;
                    }

                    failedList.Add(new DomainFailResult(value.Id, "Task Custom Field Value is being used."));
                }
                catch (Exception ex)
                {
                    // Exceptions thrown by the use check or by DeleteValue become failures for
                    // that value. The remaining ids are still processed.
                    failedList.Add(new DomainFailResult(value.Id, ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = successList,
                Failed = failedList,
                NotFound = notFoundList
            };
        }

        /// <summary>
        /// The check short-circuits: for a definition that is not required, the verification
        /// service is never called and the value can always be deleted.
        /// </summary>
        private async Task<bool> CanDeleteFieldValueAsync(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            return (value != null && (!definition.Required || !await verificationService.IsTaskCustomFieldValueUsedInAnyTask(definition, value)));
        }
    }
}
