/*
 * Renames a proposal's breakdown-structure label through ProposalGeneralInfo.Update, after asking
 * the custom-field repository whether that proposal already has a task custom field with the same
 * text. A clash throws PBSNameExistsAsCustomTaskFieldException. Because the check is awaited
 * before the update, generalInfo only changes when no clash is found.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalBreakdownStructureNameService : IUpdateProposalBreakdownStructureNameService
    {
        private readonly ITaskCustomFieldDefinitionRepository customFieldRepository;
        
        public UpdateProposalBreakdownStructureNameService(ITaskCustomFieldDefinitionRepository customFieldRepository)
        {
            if (customFieldRepository is null)
            {
                throw new ArgumentNullException(nameof(customFieldRepository));
            }

            this.customFieldRepository = customFieldRepository;
        }

        public async Task UpdateAsync(ProposalGeneralInfo generalInfo, PBSName name)
        {
            if (generalInfo is null)
            {
                throw new ArgumentNullException(nameof(generalInfo));
            }

            if (name is null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            
            // The PBS name is wrapped as a TaskCustomFieldName so it can be compared with the
            // custom field names of generalInfo.Proposal. A match aborts the rename before
            // anything is written.
            if (await customFieldRepository.ExistsAsync(generalInfo.Proposal, new TaskCustomFieldName(name.Value)))
            {
                throw new PBSNameExistsAsCustomTaskFieldException(name);
            }

            generalInfo.Update(name);
        }
    }
}
