/*
 * Persistence contract for entity locks. Locks can be found by root aggregate, by user or by
 * proposal, and can be resolved into a LockInfoCollection from aggregates or from typed ids.
 * Writes are asynchronous create, update and delete calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public interface ILockRepository : IRepository
    {
        Task<EntityLock> FindByRootAsync(EntityId source, LockAggregateType type);

        /// <summary>
        /// Unlike the single-root lookup above, which returns one EntityLock, this overload takes
        /// many roots of one type and returns a sequence.
        /// </summary>
        Task<IEnumerable<EntityLock>> FindByRootAsync(LockAggregateType type, params EntityId[] roots);

        Task<IEnumerable<EntityLock>> FindByUserAsync(User user);

        Task<IEnumerable<EntityLock>> FindByProposalAsync(EntityId proposal);

        Task<LockInfoCollection> ResolveLockInfoCollectionAsync(params AggregateRoot[] aggregates);

        Task<LockInfoCollection> ResolveLockInfoCollectionAsync(LockAggregateType type, params EntityId[] ids);

        Task CreateAsync(EntityLock @lock);

        Task UpdateAsync(IEnumerable<EntityLock> @lock);

        Task DeleteAsync(EntityLock @lock);
    }
}
