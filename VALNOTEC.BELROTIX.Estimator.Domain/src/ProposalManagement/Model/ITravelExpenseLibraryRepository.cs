/*
 * Storage contract for TravelExpenseLibrary, looked up by its own id or by its proposal's id, with
 * synchronous create, update and delete.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITravelExpenseLibraryRepository : IRepository
    {
        Task<TravelExpenseLibrary> FindByAsync(EntityId id);
        Task<TravelExpenseLibrary> FindByProposalAsync(EntityId proposal);

        void Create(TravelExpenseLibrary library);
        void Update(TravelExpenseLibrary library);
        void Delete(TravelExpenseLibrary library);
    }
}
