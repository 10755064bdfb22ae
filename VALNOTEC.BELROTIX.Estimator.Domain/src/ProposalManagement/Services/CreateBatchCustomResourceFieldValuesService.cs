/*
 * Adds a batch of new values to one custom resource field definition and reports the outcome of
 * each value. The definition is loaded once from an ILocalResourceCustomFieldRepository resolved
 * through the service provider. Each input row is then turned into a value, given its description
 * and added to that same definition, and the definition is passed to Update. A failure on one row
 * is caught and recorded with its id and message, so the other rows still run. The caller receives
 * both lists in a BatchDomainResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Input row for one value: Id becomes the value's EntityId, Name its SpecialFieldValueName and
    /// Description its StandardText.
    /// </summary>
    public class CreateInnerBatchCustomResourceFieldValueData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public sealed class CreateBatchCustomResourceFieldValuesService : ICreateBatchCustomResourceFieldValuesService
    {
        private readonly IServiceProvider provider;

        public CreateBatchCustomResourceFieldValuesService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchCustomResourceFieldValueData[] valuesData, Guid definitionId)
        {
            if(valuesData == null) { throw new ArgumentNullException("valuesData"); }

            var repository = this.provider.GetService<ILocalResourceCustomFieldRepository>();
            var catalogCustomField =  await repository.FindByAsync(new EntityId(definitionId));
            // A missing definition stops the whole batch by throwing before any row is processed,
            // instead of failing each row.
            if(catalogCustomField == null) { throw new CustomResourceFieldNotFoundException(new EntityId(definitionId)); }

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (var value in valuesData)
            {
                try
                {
                    var inputValue = LocalResourceCustomFieldValue.Factory.Create(new EntityId(value.Id), new SpecialFieldValueName(value.Name));
                    inputValue.UpdateDescription(new StandardText(value.Description));

                    catalogCustomField.AddValue(inputValue);

                    // Update receives the same definition object on each pass, so by the last row
                    // it holds every value added so far.
                    repository.Update(catalogCustomField);

                    success.Add(new DomainSuccessResult(catalogCustomField, inputValue));
                }
                catch(Exception e)
                {
                    // Any exception from building, describing, adding or updating lands here; the
                    // row is reported under its input Id and the loop carries on with the next
                    // one.
                    failed.Add(new DomainFailResult(new EntityId(value.Id), e.Message));
                }
            }
            return new BatchDomainResult()
            {
                Success = success,
                Failed = failed
            };
        }
    }
}
