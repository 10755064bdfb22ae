/*
 * Unlocks a batch of PBS ids and reports each outcome as success, failure or not found in one
 * BatchDomainResult. Ids are first resolved to PBS one by one through ResolveCollectionAsync; ids
 * with no PBS go to NotFound, and only the rest are passed to the lock repository to load their
 * PBS locks. A PBS with no lock counts as a success with no further work, while each lock is
 * deleted through EntityLock.DeleteAsync with the repository delete as callback. For example, ids
 * A, B, C where B has no PBS and only A is locked give NotFound B, Success for C's PBS, then
 * Success or Failed for A's lock.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class UnlockPBSCollectionService : IUnlockPBSCollectionService
    {
        private readonly IServiceProvider provider;

        public UnlockPBSCollectionService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> UnlockAsync(EntityId[] collection)
        {
            // The repository is resolved from the provider on each call, not held as a field.
            var repository = provider.GetService<ILockRepository>();
            var notFound = new List<DomainNotFoundResult>();
            var failed   = new List<DomainFailResult>();
            var succeed  = new List<DomainSuccessResult>();

            GetContext();

            // 1) Resolve PBS for each id
            var pbsItems = await ResolveCollectionAsync(collection);

            // 2) Collect ids without PBS
            var pbsNotFound = pbsItems
                .Where(kv => kv.Value == null)
                .Select(kv => kv.Key)
                .ToArray();

            notFound.AddRange(pbsNotFound.Select(p => new DomainNotFoundResult(p)));


            // 3) Keep only ids we have PBS for
            collection = collection
                .Where(id => !pbsNotFound.Any(p => p == id))
                .ToArray();

            // 4) Load related locks for those root PBS ids
            var locks = await repository.FindByRootAsync(LockAggregateType.PBS, collection);

            // 5) Report success for PBS without locks
            succeed.AddRange(
                pbsItems
                    .Where(kv => kv.Value != null && !locks.Any(l => l.Root.Source == kv.Key))
                    .Select(kv => new DomainSuccessResult(kv.Value, null))
            );

            // 6) Delete each lock
            foreach (var @lock in locks)
            {
                // The try wraps one lock, so an EditCollectionException marks only that lock as
                // failed and the loop goes on; any other exception leaves the method and the
                // results collected so far are lost.
                try
                {
                    await EntityLock.DeleteAsync(@lock, async l =>
                    {
                        await repository.DeleteAsync(l);
                    });

                    // Successes here carry the lock, whereas lock-free successes carry the PBS.
                    succeed.Add(new DomainSuccessResult(@lock, null));
                }
                catch (Domain.EditManager.EditCollectionException ex)
                {
                    // The failure is reported under the lock's Root.Source id.
                    failed.Add(new DomainFailResult(@lock.Root.Source, ex.Message));
                }
            }

            // 7) Batch result
            return new BatchDomainResult()
            {
                Success  = succeed,
                Failed   = failed,
                NotFound = notFound
            };
        }

        /// <summary>
        /// Queries run one after another, one call per id, in input order; a null PBS stays in its
        /// pair so the caller can tell missing ids apart.
        /// </summary>
        private async Task<KeyValuePair<EntityId, ProposalBreakdownStructure>[]> ResolveCollectionAsync(EntityId[] collection)
        {
            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            var result = new List<KeyValuePair<EntityId, ProposalBreakdownStructure>>();

            foreach (var id in collection)
            {
                var pbs = await repository.FindByAsync(id);
                result.Add(new KeyValuePair<EntityId, ProposalBreakdownStructure>(id, pbs));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Builds the domain context from the dispatcher's current context.
        /// </summary>
        private global::VALNOTEC.BELROTIX.Estimator.Domain.Context.DomainContext GetContext()
        {
            return global::VALNOTEC.BELROTIX.Estimator.Domain.Context.ContextHelpers
                .GetDomainContext(
                    provider.GetService<global::VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher.IDomainDispatcher>().Context
                );
        }
    }
}
