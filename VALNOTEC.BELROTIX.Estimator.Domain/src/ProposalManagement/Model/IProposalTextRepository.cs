/*
 * Storage contract for a proposal's ProposalText: lookup by owning proposal id or by the text's
 * own id, plus synchronous create, update and delete.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalTextRepository : IRepository
    {
        /// <summary>
        /// The argument is the owning proposal's id; use FindByIdAsync to look up by the text's own
        /// id.
        /// </summary>
        Task<ProposalText> FindByAsync(EntityId proposal);
        Task<ProposalText> FindByIdAsync(EntityId id);
        void Create(ProposalText content);
        void Update(ProposalText content);
        void Delete(ProposalText content);
    }
}
