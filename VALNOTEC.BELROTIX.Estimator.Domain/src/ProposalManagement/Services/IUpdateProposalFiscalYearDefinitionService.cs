/*
 * Declares the asynchronous update of a proposal's fiscal year definition.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalFiscalYearDefinitionService
    {
        /// <summary>
        /// The definition is passed as the FiscalYearDefinition type.
        /// </summary>
        Task UpdateAsync(Proposal proposal, FiscalYearDefinition fiscalYearDefinition);
    }
}
