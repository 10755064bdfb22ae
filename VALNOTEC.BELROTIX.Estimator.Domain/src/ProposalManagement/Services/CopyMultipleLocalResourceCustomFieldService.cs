/*
 * Copies a batch of local resource custom fields into one proposal, making one call to the
 * single-field copy service per field. Fields go in ascending Position order, and each copy is
 * awaited before the next starts. A field's name is replaced when the optional map has an entry
 * for its source name; otherwise it is kept. Its position is the resource count the repository
 * gives for the target proposal plus one, re-read for every field. An exception from any copy ends
 * the batch, and copies already made are not rolled back here.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyMultipleLocalResourceCustomFieldService : ICopyMultipleLocalResourceCustomFieldService
    {
        private readonly ICopyLocalResourceCustomFieldService copyService;
        private readonly ILocalResourceCustomFieldRepository repository;

        public CopyMultipleLocalResourceCustomFieldService(ICopyLocalResourceCustomFieldService copyService, ILocalResourceCustomFieldRepository repository)
        {
            this.copyService = copyService ?? throw new ArgumentNullException(nameof(copyService));
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task<IEnumerable<LocalResourceCustomField>> CopyAsync(IEnumerable<LocalResourceCustomField> source, Estimator.SharedKernel.ValueObjects.EntityId targetProposal, Dictionary<string, string> nameMap)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            if (targetProposal is null)
                throw new ArgumentNullException(nameof(targetProposal));

            var result = new List<LocalResourceCustomField>();
            foreach (var sourceField in source.OrderBy(s => s.Position))
            {
                var targetName = this.GetTargetName(sourceField, nameMap);
                // With a reported count of 0, the first field lands at position 1.
                var position = await this.repository.GetResourceCountAsync(targetProposal);
                var definition = await this.copyService.Copy(sourceField, targetProposal, targetName, ++position);
                result.Add(definition);
            }
            return result;
        }

        /// <summary>
        /// Returns the mapped name when nameMap is non-null and has the source name as a key;
        /// otherwise returns the source name itself.
        /// </summary>
        private string GetTargetName(LocalResourceCustomField source, Dictionary<string, string> nameMap)
        {
            string targetName = string.Empty;
            if (nameMap != null && nameMap.TryGetValue(source.Name.Value, out targetName))
                return targetName;

            return source.Name.Value;
        }
    }
}
