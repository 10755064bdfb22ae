/*
 * Storage contract for ResourceLibrary, looked up by its own id or by its proposal's id, with
 * synchronous create, update and delete.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IResourceLibraryRepository : IRepository
    {
        Task<ResourceLibrary> FindByAsync(EntityId id);
        Task<ResourceLibrary> FindByProposalAsync(EntityId proposal);

        void Create(ResourceLibrary library);
        void Update(ResourceLibrary library);
        void Delete(ResourceLibrary library);
    }
}
