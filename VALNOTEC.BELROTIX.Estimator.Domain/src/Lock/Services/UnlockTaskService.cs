/*
 * Unlocks a single task. It looks up the lock whose root is the task and, if there is one, deletes
 * it through EntityLock.DeleteAsync with the repository delete as the callback.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class UnlockTaskService : IUnlockTaskService
    {
        private readonly IServiceProvider provider;

        public UnlockTaskService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IDomainEventRecorder> UnlockAsync(Task task)
        {
            var repository = provider.GetService<ILockRepository>();

            var @lock = await repository.FindByRootAsync(task.Id, LockAggregateType.Task);

            // A task with no lock yields the shared empty recorder, so callers always get a
            // recorder back and never null.
            if (@lock == null)
            {
                return EmptyEventRecorder.Instance;
            }

            await EntityLock.DeleteAsync(@lock, async l =>
            {
                await repository.DeleteAsync(l);
            });

            // The deleted lock is returned as the recorder because DeleteAsync recorded the unlock
            // event on it.
            return @lock;
        }
    }
}
