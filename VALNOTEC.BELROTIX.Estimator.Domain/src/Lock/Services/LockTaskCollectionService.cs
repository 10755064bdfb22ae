/*
 * Locks a batch of tasks by id and reports each id as not found, succeeded or failed in one
 * BatchDomainResult. Ids are first resolved to tasks one by one, then the found tasks are checked
 * against existing locks, and only the unlocked ones get a new EntityLock that also covers their
 * related aggregates. The domain context is read once, so every lock in the batch shares the same
 * user and zone.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    using SharedKernel;
    using SharedKernel.Results;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SharedKernel.ValueObjects;

    using Model;
    using Context;
    using Domain.EditManager;
     
    using ProposalManagement.Model;
    using SharedKernel.Dispatcher;

    using Task = ProposalManagement.Model.Task;

    public sealed class LockTaskCollectionService : ILockTaskCollectionService
    {
        private readonly IServiceProvider provider;

        public LockTaskCollectionService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Already locked tasks count as successes and get no new lock; a failed save is recorded
        /// and the loop goes on, but any exception other than EditCollectionException ends the
        /// whole batch.
        /// </summary>
        public async Task<BatchDomainResult> LockAsync(EntityId[] collection)
        {
            var repository = provider.GetService<ILockRepository>();

            var notFound = new List<DomainNotFoundResult>();
            var failed = new List<DomainFailResult>();
            var succeed = new List<DomainSuccessResult>();

            var context = GetContext();

            var resolve = await ResolveCollectionAsync(collection);

            var process = resolve
                .Where(i => i.Value != null)
                .Select(i => i.Value)
                .ToArray();

            // Ids whose FindByAsync returned null become not-found results keyed by the requested
            // id.
            notFound.AddRange(resolve.Where(i => i.Value == null).Select(i => new DomainNotFoundResult(i.Key)));

            var lockInfo = await repository.ResolveLockInfoCollectionAsync(process);

            // A task counts as locked when any existing lock's Entity equals its Id; its success
            // result wraps the task itself, not a lock.
            var alreadyLocked = process.Where(p => lockInfo.Locks.Any(l => l.Entity == p.Id)).ToArray();

            if (alreadyLocked.Any())
            {
                succeed.AddRange(alreadyLocked.Select(l => new DomainSuccessResult(l)));
            }

            // Dropping the locked tasks here keeps them out of both the aggregate lookup and the
            // creation loop.
            process = process.Where(i => !alreadyLocked.Any(p => p == i)).ToArray();

            var aggregateFactory = 
                provider.GetService<IResolveRelatedTaskAggregatesService>();

            // Related aggregates are resolved once for all remaining tasks, then looked up per
            // task id in the loop.
            RelatedAggregateCollection aggregates = await aggregateFactory.ResolveAsync(process);

            foreach (var task in process)
            {
                var user = LockUserInfo.Factory.Create(context.User);

                var root = LockObject.Factory.CreateRoot(task.Id, Data.Lock.LockAggregateType.Task);

                // Each lock gets a fresh id, belongs to the task's proposal and is stamped with
                // the zone from the shared context.
                var @lock = EntityLock.Factory.Create(EntityId.NextId(), task.Proposal, new ZoneTimestamp(context.Zone), user, root);

                foreach (var aggregate in 
                    aggregates.GetLocksFrom(task.Id))
                {
                    @lock.Lock(aggregate.Key, aggregate.Value);
                }

                try
                {
                    await repository.CreateAsync(@lock);

                    succeed.Add(new DomainSuccessResult(@lock));
                }
                catch (EditCollectionException ex)
                {
                    failed.Add(new DomainFailResult(task.Id, ex.Message));
                }
            }

            BatchDomainResult result = new BatchDomainResult()
            {
                Success = succeed,
                Failed = failed,
                NotFound = notFound
            };

            return result;
        }

        /// <summary>
        /// Issues one FindByAsync per id in order, keeping the requested id beside a possibly null
        /// task so missing ids can still be reported.
        /// </summary>
        private async Task<IEnumerable<KeyValuePair<EntityId, Task>>> ResolveCollectionAsync(EntityId[] collection)
        {
            var result = new List<KeyValuePair<EntityId, Task>>();
            var repository = provider.GetService<ITaskRepository>();

            foreach (var id in collection)
            {
                Task task = await repository.FindByAsync(id);

                result.Add(new KeyValuePair<EntityId, Task>(id, task));
            }

            return result;
        }

         private DomainContext GetContext()
        {
            var dispatcher = provider.GetService<IDomainDispatcher>();

            return ContextHelpers.GetDomainContext(dispatcher.Context);
        }
    }
}
