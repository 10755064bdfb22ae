/*
 * Deletes many values from one custom field definition and reports each value id as deleted,
 * failed or not found. The definition is loaded once, and every deletion is made on that in-memory
 * aggregate. A single repository Update after the loop saves whatever changed. A missing
 * definition throws rather than being reported, because there is nothing to delete values from.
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
    /// <inheritdoc cref="IDeleteMultipleCustomResourceFieldValueService"/>
    public sealed class DeleteMultipleCustomResourceFieldValueService : IDeleteMultipleCustomResourceFieldValueService
    {
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="IDeleteMultipleCustomResourceFieldValueService(IServiceProvider)"/>
        public DeleteMultipleCustomResourceFieldValueService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        ///<inheritdoc />
        public async Task<BatchDomainResult> DeleteAsync(EntityId definitionId, EntityId[] values)
        {
            if (definitionId == null)
            {
                throw new ArgumentNullException(nameof(definitionId));
            }

            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();
            var definition = await repository.FindByAsync(definitionId);
            if (definition == null)
            {
                throw new CustomResourceFieldNotFoundException(definitionId);
            }

            var verificationService = provider.GetService<IEntityUseVerificationService>();

            var successList = new List<DomainSuccessResult>();
            var failedList = new List<DomainFailResult>();
            var notFoundList = new List<DomainNotFoundResult>();

            foreach (var id in values)
            {
                // Values are looked up in the loaded definition, not the repository, so an id that
                // this definition does not hold is reported as not found.
                var value = definition.FindValue(id);
                if (value == null)
                {
                    notFoundList.Add(new DomainNotFoundResult(id));
                    continue;
                }
                // A thrown exception marks only this value as failed, with its message. Earlier
                // deletions stay applied to the definition and are still saved by the Update
                // below.
                try
                {
                    if (await verificationService.IsLocalResourceCustomFieldValueUsedInAnyAlias(definition, value))
                    {
                        failedList.Add(new DomainFailResult(value.Id, "Value is being used."));
                        continue;
                    }
                    definition.DeleteValue(id);
                    // Success entries carry both the definition and the removed value, unlike the
                    // definition-only entries of the batch definition delete.
                    successList.Add(new DomainSuccessResult(definition, value));
                }
                catch (Exception ex)
                {
                    failedList.Add(new DomainFailResult(value.Id, ex.Message));
                }
            }

            // Update runs once even when every id failed or was missing, so an empty array still
            // leads to one Update call with the definition unchanged.
            repository.Update(definition);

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
