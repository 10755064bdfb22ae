/*
 * Storage contract for ResourceFieldLibrary, looked up by its own id or by its proposal's id, with
 * synchronous create, update and delete.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IResourceFieldLibraryRepository : IRepository
    {
        Task<ResourceFieldLibrary> FindByAsync(EntityId id);
        Task<ResourceFieldLibrary> FindByProposalAsync(EntityId proposal);

        void Create(ResourceFieldLibrary library);
        void Update(ResourceFieldLibrary library);
        void Delete(ResourceFieldLibrary library);
    }
}
