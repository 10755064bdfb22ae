/*
 * Persistence contract for a DestinationLibrary, found by its own id or by proposal id. The
 * finders are asynchronous and the three writes are synchronous.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IDestinationLibraryRepository : IRepository
    {
        Task<DestinationLibrary> FindByAsync(EntityId id);

        Task<DestinationLibrary> FindByProposalAsync(EntityId proposal);

        void Create(DestinationLibrary library);

        void Update(DestinationLibrary library);

        void Delete(DestinationLibrary library);
    }
}
