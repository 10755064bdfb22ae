/*
 * Persistence contract for an IndirectPoolLibrary, found by its own id or by proposal id. Reads
 * are asynchronous and create, update and delete are synchronous.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IIndirectPoolLibraryRepository : IRepository
    {
        Task<IndirectPoolLibrary> FindByAsync(EntityId id);

        Task<IndirectPoolLibrary> FindByProposalAsync(EntityId proposal);

        void Create(IndirectPoolLibrary library);

        void Update(IndirectPoolLibrary library);

        void Delete(IndirectPoolLibrary library);
    }
}
