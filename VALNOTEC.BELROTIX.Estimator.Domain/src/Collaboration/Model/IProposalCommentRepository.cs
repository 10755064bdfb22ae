/*
 * Repository contract for ProposalComment objects, with async lookups by id, activity feed id or
 * proposal id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalCommentRepository : IRepository
    {
        Task<ProposalComment> FindByAsync(EntityId id);
        Task<IEnumerable<ProposalComment>> FindByActivityAsync(EntityId activity);
        Task<IEnumerable<ProposalComment>> FindByProposalAsync(EntityId proposalId);

        /// <summary>
        /// The write methods are synchronous and return void, unlike the async lookups.
        /// </summary>
        void Create(ProposalComment comment);
        void Delete(ProposalComment comment);
        void Update(ProposalComment comment);
    }
}
