using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The EntityLock store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class EntityLockRootEditManager : RootEditManager<ILockRepository>, ILockRepository
    {
        public EntityLockRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(EntityLock @lock)
        {
            await repository.CreateAsync(@lock);
            ThrowIfAny();
        }

        public async Task DeleteAsync(EntityLock @lock)
        {
            await repository.DeleteAsync(@lock);
            ThrowIfAny();
        }

        public async Task UpdateAsync(IEnumerable<EntityLock> @lock)
        {
            await repository.UpdateAsync(@lock);
            ThrowIfAny();
        }

        public async Task<IEnumerable<EntityLock>> FindByProposalAsync(EntityId proposal)
            => await repository.FindByProposalAsync(proposal);

        public async Task<EntityLock> FindByRootAsync(EntityId source, LockAggregateType type)
            => await repository.FindByRootAsync(source, type);

        public async Task<IEnumerable<EntityLock>> FindByRootAsync(LockAggregateType type, params EntityId[] roots)
            => await repository.FindByRootAsync(type, roots);

        public async Task<IEnumerable<EntityLock>> FindByUserAsync(User user)
            => await repository.FindByUserAsync(user);

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(params AggregateRoot[] aggregates)
            => await repository.ResolveLockInfoCollectionAsync(aggregates);

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(LockAggregateType type, params EntityId[] ids)
            => await repository.ResolveLockInfoCollectionAsync(type, ids);
    }
}
