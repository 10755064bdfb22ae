/*
 * Deletes a batch of custom field definitions by id and reports the outcome of each id instead of
 * stopping at the first problem. Each id is looked up through the repository and sorted into a
 * not-found, failed or success list. The three lists are returned together as a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System.Threading.Tasks;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <inheritdoc cref="IDeleteMultipleCustomResourceFieldService"/>
    public sealed class DeleteMultipleCustomResourceFieldService : IDeleteMultipleCustomResourceFieldService
    {
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="IDeleteMultipleCustomResourceFieldService(IServiceProvider)"/>
        public DeleteMultipleCustomResourceFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        ///<inheritdoc />
        public async Task<BatchDomainResult> DeleteAsync(EntityId proposal, EntityId[] definitions)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (definitions == null)
            {
                throw new ArgumentNullException(nameof(definitions));
            }

            var verificationService = provider.GetService<IEntityUseVerificationService>();
            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();

            var successList = new List<DomainSuccessResult>();
            var failedList = new List<DomainFailResult>();
            var notFoundList = new List<DomainNotFoundResult>();

            // An empty array yields a result whose three lists are all empty. FindByAsync sits
            // outside the try block, so an exception it throws escapes and ends the whole batch.
            foreach (var definitionId in definitions)
            {
                var definition = await repository.FindByAsync(definitionId);
                if (definition == null)
                {
                    notFoundList.Add(new DomainNotFoundResult(definitionId));
                    continue;
                }

                // Exceptions from the usage check or from Delete are recorded against that
                // definition's id with the exception message, and the loop moves on to the next
                // id.
                try
                {
                    if (await verificationService.IsLocalResourceCustomFieldDefinitionUsedInAnyAlias(definition))
                    {
                        // A definition still referenced by an alias is reported as failed with a
                        // fixed message and is left in the repository.
                        failedList.Add(new DomainFailResult(definition.Id, "Local Resource Custom Field Definition is being used."));
                        continue;
                    }
                    // Deletion is handed to the repository per definition as the loop goes, so
                    // definitions removed before a later failure stay removed.
                    repository.Delete(definition);
                    successList.Add(new DomainSuccessResult(definition));
                }
                catch (Exception ex)
                {
                    failedList.Add(new DomainFailResult(definition.Id, ex.Message));
                }
            }

            var result = new BatchDomainResult
            {
                Success = successList,
                Failed = failedList,
                NotFound = notFoundList
            };

            return result;
        }
    }
}
