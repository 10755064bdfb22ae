/*
 * Deletes a list of custom field definitions by id and sorts each id into success, failure or not
 * found. Each id is looked up through the repository. A missing id goes to NotFound without
 * calling the verification service. A required definition that any task uses is reported as failed
 * with a fixed message. Other definitions are passed to the repository's Delete.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DeleteMultipleCustomTaskFieldService : IDeleteMultipleCustomTaskFieldService
    {
        private readonly IEntityUseVerificationService verificationService;
        private readonly ITaskCustomFieldDefinitionRepository repository;

        public DeleteMultipleCustomTaskFieldService(ITaskCustomFieldDefinitionRepository repository, IEntityUseVerificationService verificationService)
        {
            this.verificationService = verificationService ?? throw new ArgumentNullException(nameof(verificationService));
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task<BatchDomainResult> DeleteAsync(EntityId proposal, EntityId[] definitions)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException(nameof(definitions));
            }

            var successList = new List<DomainSuccessResult>();
            var failedList = new List<DomainFailResult>();
            var notFoundList = new List<DomainNotFoundResult>();

            foreach (var definitionId in definitions)
            {
                // The lookup runs outside the try block, so an exception here ends the whole batch
                // instead of becoming a per-item failure.
                var definition = await repository.FindByIdAsync(definitionId);

                if (definition == null)
                {
                    notFoundList.Add(new DomainNotFoundResult(definitionId));
                    continue;
                }

                try
                {
                    // Only required definitions are checked for use. A definition that is not
                    // required is deleted even if tasks use it.
                    if (definition.Required && await verificationService.IsTaskCustomFieldDefinitionUsedInAnyTask(definition))
                    {
                        failedList.Add(new DomainFailResult(definition.Id, "Task Custom Field Definition is being used."));
                        continue;
                    }

                    repository.Delete(definition);

                    successList.Add(new DomainSuccessResult(definition));
                }
                catch (Exception ex)
                {
                    // Exceptions from the verification service or from Delete are recorded under
                    // the definition's id, together with the exception message.
                    failedList.Add(new DomainFailResult(definition.Id, ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = successList,
                Failed = failedList,
                NotFound = notFoundList
            };
        }
    }
}
