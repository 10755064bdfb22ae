/*
 * Persistence contract for ProposalNotes, found by proposal id or by its own id. Reads are
 * asynchronous and writes are synchronous.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalNotesRepository : IRepository
    {
        Task<ProposalNotes> FindByAsync(EntityId proposal);

        Task<ProposalNotes> FindByIdAsync(EntityId id);

        void Create(ProposalNotes notes);

        void Update(ProposalNotes notes);

        void Delete(ProposalNotes notes);
    }
}
