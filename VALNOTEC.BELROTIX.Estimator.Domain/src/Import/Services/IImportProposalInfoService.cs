/*
 * Async import that turns a ProposalInfo into a Proposal.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalInfoService
    {
        Task<Proposal> ImportAsync(ProposalInfo proposalInfo);
    }
}
