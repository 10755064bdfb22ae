using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BelroTix.Data;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Changes the date type of a proposal.
    /// </summary>
    public interface IUpdateProposalDateTypeService
    {
        /// <summary>
        /// The date type is expressed as a TimeUnit.
        /// </summary>
        Task UpdateAsync(Proposal proposal, TimeUnit dateType);
    }
}
