using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Looks up the locks that cover the aggregates in one call and lets each aggregate through
    /// when CanEditEntityCore allows it; a refused aggregate carries the lock that blocked it.
    /// </summary>
    public abstract class LockEditStrategy<TAggregate> : IEditStrategy
        where TAggregate : AggregateRoot
    {
        protected readonly IServiceProvider provider;

        protected LockEditStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The user the edit is for; read only when a lock was found.
        /// </summary>
        protected User EditingUser { get; private set; }

        public async Task<IEnumerable<IBeginEditResult>> BeginEdit(EntityId userId, params AggregateRoot[] aggregates)
        {
            var typed = aggregates.Cast<TAggregate>().ToArray();

            var locks = await provider.GetService<ILockRepository>()
                .ResolveLockInfoCollectionAsync(GetLockSearchType(), GetLockSearchParameters(typed));

            if (locks.Any())
            {
                EditingUser = await provider.GetService<IUserRepository>().FindByIdAsync(userId);
            }

            var results = new List<IBeginEditResult>();

            foreach (var aggregate in typed)
            {
                var @lock = locks.GetInfo(GetLockInfoFor(aggregate));

                results.Add(CanEditEntityCore(aggregate, @lock) ?
                    new LockBeginEditResult(aggregate) :
                    new LockBeginEditResult(aggregate, @lock));
            }

            return results;
        }

        protected abstract LockAggregateType GetLockSearchType();

        protected abstract EntityId[] GetLockSearchParameters(params TAggregate[] aggregates);

        protected abstract EntityId GetLockInfoFor(TAggregate aggregate);

        protected abstract bool CanEditEntityCore(TAggregate aggregate, ILockInfo @lock);

        /// <summary>
        /// True when no lock covers the aggregate or the editing user holds it.
        /// </summary>
        protected bool IsFreeOrOwnLock(ILockInfo @lock)
        {
            return @lock == null || (EditingUser != null && @lock.UserName == EditingUser.Name);
        }
    }
}
