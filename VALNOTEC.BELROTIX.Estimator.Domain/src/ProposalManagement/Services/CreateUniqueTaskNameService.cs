/*
 * Finds a task name not yet used within a proposal by asking the repository repeatedly and
 * appending an increasing number to the requested name until no match is found.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateUniqueTaskNameService : ICreateUniqueTaskNameService
    {
        private ITaskRepository repository;
        
        public CreateUniqueTaskNameService(ITaskRepository repository)
        {
            this.repository = repository;
        }
        
        public async Task<StandardName> GenerateUniqueName(StandardName taskName, EntityId proposal)
        {
            var name = taskName.Value;
            const int maxLength = 255;
            var index = 0;
            var newName = name;
            // Each pass makes one repository query; the first check uses the unchanged name, so a
            // free name comes back as given.
            while (await repository.ExistsAsync(proposal, (StandardName)newName))
            {
                if (newName.Length == maxLength && newName == new string('9', maxLength))
                {
                    return (StandardName)newName;
                }
                index++;
                var c = index.ToString().Length;
                // Trims the base so base plus digits stays within 255. For example, a
                // 254-character name at index 10 keeps 253 characters, and the trimmed base
                // carries over to later indexes.
                if (name.Length + c > maxLength)
                    name = name.Substring(0, maxLength - c);
                newName = name + index.ToString();
            }
            return (StandardName)newName;
        }
    }
}
