/*
 * Storage contract for RateBandLibrary, reached either by its own id or by its proposal's id, with
 * synchronous create, update and delete.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IRateBandLibraryRepository : IRepository
    {
        Task<RateBandLibrary> FindByAsync(EntityId id);
        /// <summary>
        /// Takes a proposal id and yields a single library object.
        /// </summary>
        Task<RateBandLibrary> FindByProposalAsync(EntityId proposal);

        void Create(RateBandLibrary library);
        void Update(RateBandLibrary library);
        void Delete(RateBandLibrary library);
    }
}
