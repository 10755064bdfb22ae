/*
 * Locks a batch of proposal breakdown structures by id and reports each id's outcome in one batch
 * result. Ids are resolved to structures first. Missing ones are reported as not found, and
 * structures that already hold a lock are reported as successes without getting a new lock. For
 * the rest, the locks found for promotion are deleted, then one root lock per structure is created
 * with the related aggregates' locks and stored.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Context;
    using Lock.Model;
    using ProposalManagement.Model;
    using SharedKernel;
    using SharedKernel.Results;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class LockPBSCollectionService : ILockPBSCollectionService
    {
        private readonly IServiceProvider provider;

        public LockPBSCollectionService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// For example, ids A, B and C, where B has no structure and C is already locked, give
        /// NotFound [B], and Success [C's structure] followed by A's new lock if storing it
        /// succeeds.
        /// </summary>
        public async Task<BatchDomainResult> LockAsync(EntityId[] collection)
        {
            var repository = provider.GetService<ILockRepository>();
            var notFound = new List<DomainNotFoundResult>();
            var failed = new List<DomainFailResult>();
            var succeed = new List<DomainSuccessResult>();
            var context = GetContext();
            // Each id gets its own repository call, in input order, and stays paired with its
            // result even when that result is null.
            var resolved = await ResolveCollectionAsync(collection);
            /// locks can be resolved only for not null
            var process = resolved.Where(i => i.Value != null).Select(i => i.Value).ToArray();
            notFound.AddRange(resolved.Where(i => i.Value == null)
                .Select(i => new DomainNotFoundResult(i.Key)));
            var repo = repository;
            var lockInfo = await repo.ResolveLockInfoCollectionAsync(process);
            // A structure counts as already locked when any returned lock's entity equals its id.
            var alreadyLocked = process.Where(p => lockInfo.Locks.Any(l => l.Entity == p.Id)).ToArray();
            if (alreadyLocked.Any())
                succeed.AddRange(alreadyLocked.Select(l => new DomainSuccessResult(l)));
            process = process.Where(i => !alreadyLocked.Any(p => p == i)).ToArray();
            /// resolving locks for root pbs, to be promoted
            var locks = await provider.GetService<IResolveLocksToPromoteService>()
                .ResolveFromAsync(process);
            // These deletions happen before any new lock is stored, so they stay in place if a
            // later create fails.
            foreach (var @lock in locks)
                await EntityLock.DeleteAsync(@lock, async l => { await repository.DeleteAsync(l); });
            // Related aggregates are resolved once for the whole remaining batch, then split per
            // structure by its id.
            var aggregates = await provider.GetService<IResolveRelatedPBSAggregatesService>().ResolveAsync(process);
            foreach (var pbs in process)
            {
                var userInfo = LockUserInfo.Factory.Create(context.User);
                var lockObject =
                    LockObject.Factory.CreateRoot(pbs.Id, Data.Lock.LockAggregateType.PBS);
                var @lock = EntityLock.Factory.Create(EntityId.NextId(), pbs.Proposal, new ZoneTimestamp(context.Zone), userInfo, lockObject);
                foreach (var j in aggregates.GetLocksFrom(pbs.Id))
                    @lock.Lock(j.Key, j.Value);
                // Only an edit collection exception becomes a failed result carrying its message;
                // any other exception from the create ends the whole call.
                try
                {
                    await repository.CreateAsync(@lock);
                    succeed.Add(new DomainSuccessResult(@lock));
                }
                catch (Domain.EditManager.EditCollectionException e)
                {
                    failed.Add(new DomainFailResult(pbs.Id, e.Message));
                }
            }
            return new BatchDomainResult()
            {
                Success = succeed,
                Failed = failed,
                NotFound = notFound
            };
        }

        private async Task<IEnumerable<KeyValuePair<EntityId, ProposalBreakdownStructure>>> ResolveCollectionAsync(EntityId[] collection)
        {
            var result = new List<KeyValuePair<EntityId, ProposalBreakdownStructure>>();
            var repository = provider.GetService<IProposalBreakdownStructureRepository>();
            foreach (var id in collection)
            {
                var pbs = await repository.FindByAsync(id);
                result.Add(new KeyValuePair<EntityId, ProposalBreakdownStructure>(id, pbs));
            }
            return result;
        }

        private DomainContext GetContext() => provider.GetService<SharedKernel.Dispatcher.IDomainDispatcher>()
            .Context.GetDomainContext();
    }
}
