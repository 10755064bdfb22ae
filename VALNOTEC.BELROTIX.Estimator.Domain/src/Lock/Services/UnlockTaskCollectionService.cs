/*
 * Unlocks a batch of tasks by id and sorts each outcome into success, failed or not-found results.
 * UnlockAsync first resolves every id through the task repository, one at a time, then drops the
 * ids with no task and fetches task locks only for the rest. Tasks with no lock count as successes
 * straight away. Each lock found is then deleted through EntityLock.DeleteAsync, which records its
 * unlock event before the repository removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class UnlockTaskCollectionService : IUnlockTaskCollectionService
    {
        private readonly IServiceProvider provider;

        public UnlockTaskCollectionService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> UnlockAsync(EntityId[] collection)
        {
            var repository = provider.GetService<ILockRepository>();

            var notFound = new List<DomainNotFoundResult>();
            var failed = new List<DomainFailResult>();
            var succeed = new List<DomainSuccessResult>();

            var dc = GetContext();

            var taskItems = await ResolveCollectionAsync(collection);

            var taskNotFound = taskItems
                .Where(kv => kv.Value == null)
                .Select(kv => kv.Key)
                .ToArray();

            notFound.AddRange(taskNotFound.Select(p => new DomainNotFoundResult(p)));
            // Removes every copy of an unresolved id, so the lock query below only sees ids that
            // have a task.
            collection = collection.Where(id => !taskNotFound.Any(p => p == id)).ToArray();
            
            var locks = await repository.FindByRootAsync(LockAggregateType.Task, collection);

            // Example: for ids A, B, C where B has no task and only A has a lock, NotFound holds B
            // and Success holds C's task; after the loop Success also holds A's lock.
            succeed.AddRange(taskItems
                .Where(kv => kv.Value != null && !locks.Any(l => l.Root.Source == kv.Key))
                .Select(kv => new DomainSuccessResult(kv.Value))
            );

            foreach (var @lock in locks)
            {
                try
                {
                    await EntityLock.DeleteAsync(@lock, async l =>
                    {
                        await repository.DeleteAsync(l);
                    });

                    succeed.Add(new DomainSuccessResult(@lock));
                }
                catch (EditCollectionException c)
                {
                    failed.Add(new DomainFailResult(@lock.Root.Source, c.Message));
                }
            }          

            return new BatchDomainResult()
            {
                Success = succeed, 
                Failed = failed,
                NotFound = notFound
            };
        }

        /// <summary>
        /// Pairs each requested id with its task, or with null when the repository finds none,
        /// keeping the input order and any duplicates.
        /// </summary>
        private async Task<IEnumerable<KeyValuePair<EntityId, Task>>> ResolveCollectionAsync(EntityId[] collection)
        {
            var result = new List<KeyValuePair<EntityId, Task>>();

            var repository = provider.GetService<ITaskRepository>();

            foreach (var id in collection)
            {
                var task = await repository.FindByAsync(id);

                result.Add(new KeyValuePair<EntityId, Task>(id, task));
            }

            return result;
        }

        private DomainContext GetContext()
        {
            var dd = provider.GetService<IDomainDispatcher>();

            return dd.Context.GetDomainContext();
        }
    }
}
