/*
 * Adds a batch of list values to one task custom field definition and reports a result for each
 * item instead of stopping at the first failure. CreateBatchAsync gets the definition repository
 * from the service provider and loads the definition once. For each input it then builds a list
 * value, sets the value's description, adds the value to that definition and passes the definition
 * to the repository's Update. An item that throws is recorded as failed under its input Id, and
 * the batch moves on to the next item.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Input for one list value: Id becomes the value's entity id, Name its value name and
    /// Description its description text.
    /// </summary>
    public class CreateInnerBatchCustomTaskFieldValueData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public sealed class CreateBatchCustomTaskFieldValuesService : ICreateBatchCustomTaskFieldValuesService
    {
        private readonly IServiceProvider provider;

        public CreateBatchCustomTaskFieldValuesService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// A null array or an unknown definitionId throws instead of producing a result. An empty
        /// array returns a result whose Success and Failed lists are both empty.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchCustomTaskFieldValueData[] valuesData, Guid definitionId)
        {
            if (valuesData == null)
            {
                throw new ArgumentNullException(nameof(valuesData));
            }

            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();
            TaskCustomFieldDefinition placeholder = await repository.FindByIdAsync(new EntityId(definitionId));
            if (placeholder == null)
            {
                throw new CustomTaskFieldNotFoundException(new EntityId(definitionId));
            }

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            // Items are handled in array order. Each AddValue call acts on the same definition
            // instance loaded above.
            foreach (var value in valuesData)
            {
                try
                {
                    var valueEntity = TaskCustomFieldDefinitionListValue.Factory.Create(
                        new EntityId(value.Id),
                        new SpecialFieldValueName(value.Name));

                    valueEntity.UpdateDescription(new StandardText(value.Description));

                    placeholder.AddValue(valueEntity);

                    repository.Update(placeholder);

                    success.Add(new DomainSuccessResult(placeholder, valueEntity));
                }
                catch (Exception ex)
                {
                    // The failure records the input Id and the exception message, even when the
                    // value entity was never created.
                    failed.Add(new DomainFailResult(new EntityId(value.Id), ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }
    }
}
