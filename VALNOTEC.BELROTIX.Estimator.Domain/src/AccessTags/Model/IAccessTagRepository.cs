/*
 * Persistence contract for access tags: lookup by one id or many, existence checks by name or by a
 * set of ids, an in-use check, and create, update and delete.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public interface IAccessTagRepository : IRepository
    {
        /// <summary>
        /// The cache parameter defaults to null, so callers may omit it.
        /// </summary>
        Task<AccessTag> FindByIdAsync(EntityId id, IAccessTagCache cache = null);
        Task<IEnumerable<AccessTag>> FindAllByIdAsync(IEnumerable<EntityId> tags);
        Task<bool> ExistsAsync(StandardName tagName);
        Task<bool> ExistsAsync(IEnumerable<EntityId> tags);
        Task<bool> IsInUseAsync(EntityId id);
        void Create(AccessTag accessTag);
        void Update(AccessTag accessTag);
        void Delete(AccessTag accessTag);
    }
}
