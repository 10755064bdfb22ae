/*
 * Repository contract for ProposalBreakdownStructureComment objects, with async lookups by id, by
 * activity feed id or by proposal id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalBreakdownStructureCommentRepository : IRepository
    {
        Task<ProposalBreakdownStructureComment> FindByAsync(EntityId id);
        Task<IEnumerable<ProposalBreakdownStructureComment>> FindByActivityAsync(EntityId activity);
        Task<IEnumerable<ProposalBreakdownStructureComment>> FindByProposalAsync(EntityId proposalId);

        /// <summary>
        /// Create, delete and update return void and are not async, unlike the lookups above.
        /// </summary>
        void Create(ProposalBreakdownStructureComment comment);
        void Delete(ProposalBreakdownStructureComment comment);
        void Update(ProposalBreakdownStructureComment comment);
    }
}
