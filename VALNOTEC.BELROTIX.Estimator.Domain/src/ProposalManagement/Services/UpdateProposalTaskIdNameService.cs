/*
 * Renames a proposal's task id label through ProposalGeneralInfo.Update after checking that no
 * task custom field of the same proposal already uses that text. A clash throws
 * TaskIdExistsAsCustomTaskFieldException, and generalInfo is left as it was.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalTaskIdNameService : IUpdateProposalTaskIdNameService
    {
        private readonly ITaskCustomFieldDefinitionRepository customFieldRepository;
        
        public UpdateProposalTaskIdNameService(ITaskCustomFieldDefinitionRepository customFieldRepository)
        {
            if (customFieldRepository is null)
            {
                throw new ArgumentNullException(nameof(customFieldRepository));
            }

            this.customFieldRepository = customFieldRepository;
        }

        public async Task UpdateAsync(ProposalGeneralInfo generalInfo, TaskIdName name)
        {
            if (generalInfo is null)
            {
                throw new ArgumentNullException(nameof(generalInfo));
            }

            if (name is null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            
            // The task id name is turned into a TaskCustomFieldName so it can be matched against
            // custom field names of generalInfo.Proposal. This is the same check used for the
            // breakdown-structure name.
            if (await customFieldRepository.ExistsAsync(generalInfo.Proposal, new TaskCustomFieldName(name.Value)))
            {
                throw new TaskIdExistsAsCustomTaskFieldException(name);
            }

            generalInfo.Update(name);
        }
    }
}
