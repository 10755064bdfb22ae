/*
 * Copies a batch of task custom field definitions into one proposal by handing each one to the
 * single-field copy service. Sources are processed one at a time in ascending Position order, and
 * each copy is awaited before the next starts. A field can be renamed through an optional map
 * keyed by source name. Its target position is the repository's definition count for the proposal
 * plus one, read fresh for each field. The first copy that throws stops the loop: fields copied
 * before it are not undone here, and later ones are not attempted.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyMultipleCustomTaskFieldService : ICopyMultipleCustomTaskFieldService
    {
        private readonly ICopyCustomTaskFieldService copyService;
        private readonly ITaskCustomFieldDefinitionRepository repository;

        public CopyMultipleCustomTaskFieldService(ICopyCustomTaskFieldService copyService, ITaskCustomFieldDefinitionRepository repository)
        {
            this.copyService = copyService ?? throw new ArgumentNullException(nameof(copyService));
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task<IEnumerable<TaskCustomFieldDefinition>> CopyAsync(IEnumerable<TaskCustomFieldDefinition> source, Estimator.SharedKernel.ValueObjects.EntityId targetProposal, Dictionary<string, string> nameMap)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            if (targetProposal is null)
                throw new ArgumentNullException(nameof(targetProposal));

            var result = new List<TaskCustomFieldDefinition>();
            foreach (var sourceField in source.OrderBy(s => s.Position))
            {
                var targetName = this.GetTargetName(sourceField, nameMap);
                // Example: if the repository reports 3 definitions, this field is copied at
                // position 4.
                var position = await this.repository.GetDefinitionCountAsync(targetProposal);
                var definition = await this.copyService.Copy(sourceField, targetProposal, targetName, ++position);
                result.Add(definition);
            }
            return result;
        }

        /// <summary>
        /// A null map or an unmapped name keeps the source name, and a mapped entry replaces it
        /// exactly as stored. The lookup uses the dictionary's own comparer.
        /// </summary>
        private string GetTargetName(TaskCustomFieldDefinition source, Dictionary<string, string> nameMap)
        {
            string targetName = string.Empty;
            if (nameMap != null && nameMap.TryGetValue(source.Name.Value, out targetName))
                return targetName;
            
            return source.Name.Value;
        }
    }
}
