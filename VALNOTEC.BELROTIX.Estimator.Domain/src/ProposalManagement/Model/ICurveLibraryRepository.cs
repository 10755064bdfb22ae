/*
 * Persistence contract for a CurveLibrary, found by its own id or by proposal id. Lookups are
 * asynchronous and writes are synchronous.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ICurveLibraryRepository : IRepository
    {
        Task<CurveLibrary> FindByAsync(EntityId id);

        Task<CurveLibrary> FindByProposalAsync(EntityId proposal);

        void Create(CurveLibrary library);

        void Update(CurveLibrary library);

        void Delete(CurveLibrary library);
    }
}
